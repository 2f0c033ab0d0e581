/*
 * Keeps the application settings in a JSON file, settings.json, in the user's application-data
 * folder under cydetra.qr. Load returns defaults when the file is missing or can't be read, and
 * IsFirstRun is true until a settings file has been saved.
 */
using System.IO;
using System.Text.Json;
using cydetra.qr.Models;

namespace cydetra.qr.Services;

/// <summary>
/// Loads and saves <see cref="AppSettings"/>.
/// </summary>
public class SettingsService
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    private readonly string _filePath;

    /// <summary>
    /// The container passes no folder, so the settings live in the user's application data; a
    /// caller may name another folder.
    /// </summary>
    public SettingsService(string? folder = null)
    {
        folder ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "cydetra.qr");
        _filePath = Path.Combine(folder, "settings.json");
    }

    /// <summary>
    /// Reads the saved settings, or returns defaults when there are none or the file can't be read.
    /// </summary>
    public AppSettings Load()
    {
        try
        {
            if (File.Exists(_filePath))
            {
                return JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(_filePath)) ?? new AppSettings();
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
        }

        return new AppSettings();
    }

    /// <summary>
    /// Writes the settings, creating the folder when needed.
    /// </summary>
    public void Save(AppSettings settings)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        File.WriteAllText(_filePath, JsonSerializer.Serialize(settings, JsonOptions));
    }

    /// <summary>
    /// True while no settings file has been saved.
    /// </summary>
    public bool IsFirstRun() => !File.Exists(_filePath);
}
