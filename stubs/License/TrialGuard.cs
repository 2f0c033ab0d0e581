/*
 * Stand-in for the maker's licence client library (License.Client), which no registry serves.
 * TrialGuard's first call writes the start time (UTC, "o" format) to a stamp file named after the
 * trial; later calls count whole days from it. A stamp that can't be read or written, or lies
 * more than an hour in the future, counts as an expired trial; it is never deleted or rewritten.
 */
using System.Globalization;
using System.IO;

namespace License.Client;

/// <summary>
/// Trial period counted from a stamp file written on first use.
/// </summary>
public class TrialGuard
{
    private readonly string _stampPath;
    private readonly int _trialDays;

    /// <summary>
    /// Creates a guard for the trial <paramref name="name"/> of <paramref name="trialDays"/> days,
    /// stamped in <paramref name="folder"/> (default: "License.Client" under the application data).
    /// </summary>
    public TrialGuard(string name, int trialDays, string? folder = null)
    {
        _trialDays = trialDays;
        _stampPath = LicenseStore.PathFor(name, ".trial", folder);
    }

    /// <summary>
    /// Returns the trial state at <paramref name="nowUtc"/>, writing the stamp first if there is none.
    /// </summary>
    public TrialState GetStateUtc(DateTime nowUtc)
    {
        try
        {
            nowUtc = nowUtc.ToUniversalTime();
            if (!File.Exists(_stampPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_stampPath)!);
                File.WriteAllText(_stampPath, nowUtc.ToString("o", CultureInfo.InvariantCulture));
            }

            var startUtc = DateTime.Parse(File.ReadAllText(_stampPath).Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime();
            var elapsed = nowUtc - startUtc;
            var daysLeft = elapsed < TimeSpan.FromHours(-1) ? 0 : _trialDays - Math.Max(0, (int)elapsed.TotalDays);
            return new TrialState(Math.Max(0, daysLeft));
        }
        catch (Exception)
        {
            return new TrialState(0);
        }
    }
}

/// <summary>
/// State of a trial at one moment.
/// </summary>
/// <param name="DaysLeft">Whole trial days left; 0 once the trial is over.</param>
public sealed record TrialState(int DaysLeft);

/// <summary>
/// Where licence records and trial stamps are kept.
/// </summary>
internal static class LicenseStore
{
    public static string Folder { get; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "License.Client");

    // Characters that are not allowed in file names become "_".
    public static string PathFor(string name, string extension, string? folder = null)
    {
        var invalid = Path.GetInvalidFileNameChars();
        return Path.Combine(folder ?? Folder, string.Concat(name.Select(c => invalid.Contains(c) ? '_' : c)) + extension);
    }
}
