/*
 * Stand-in for the maker's licence client library (License.Client), which no registry serves.
 * LicenseManager saves and loads the licence record as JSON under the user's application data and
 * runs the start-up gate. There is no licence server here, so no licence is ever valid and online
 * deactivation always fails: the program runs only while trial days are left.
 */
using System.IO;
using System.Text.Json;
using System.Windows;

namespace License.Client;

/// <summary>
/// Licence storage, validity check and the licence-or-trial gate.
/// </summary>
public static class LicenseManager
{
    /// <summary>
    /// The licence saved by <see cref="SaveLicense"/> for the config's app key, or null when there
    /// is none or it can't be read.
    /// </summary>
    public static LicenseInfo? LoadLicense(LicenseManagerConfig config)
    {
        try
        {
            var path = LicenseStore.PathFor(config.AppKey, ".license.json");
            return File.Exists(path) ? JsonSerializer.Deserialize<LicenseInfo>(File.ReadAllText(path)) : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Saves <paramref name="info"/> as JSON for the config's app key; write errors are thrown.
    /// </summary>
    public static void SaveLicense(LicenseManagerConfig config, LicenseInfo info)
    {
        Directory.CreateDirectory(LicenseStore.Folder);
        File.WriteAllText(LicenseStore.PathFor(config.AppKey, ".license.json"), JsonSerializer.Serialize(info));
    }

    /// <summary>
    /// Whether the licence is valid. Always false: there is no licence server to confirm one.
    /// </summary>
    public static bool valid(LicenseManagerConfig config)
    {
        return false;
    }

    /// <summary>
    /// Deactivates a licence on the server. Always false: there is no licence server here.
    /// </summary>
    public static bool DeactivateOnline(LicenseManagerConfig config, string licenseKey)
    {
        return false;
    }

    /// <summary>
    /// True while a licence is valid or days are left on the trial named after the config's app
    /// key; once the trial is over it says so in a message box and returns false.
    /// </summary>
    public static bool EnsureLicensedOrTrial(LicenseManagerConfig config, int trialDays)
    {
        if (valid(config) || new TrialGuard(config.AppKey, trialDays).GetStateUtc(DateTime.UtcNow).DaysLeft > 0)
        {
            return true;
        }

        MessageBox.Show("The trial period has ended.", "Trial ended", MessageBoxButton.OK, MessageBoxImage.Warning);
        return false;
    }
}
