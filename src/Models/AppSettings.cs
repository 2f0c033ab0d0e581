/*
 * The user's settings that SettingsService keeps in settings.json: language, colours, error
 * correction level, module size and the colours saved in the colour picker. It raises change
 * notifications, so the settings window can bind it and the view model redraws on colour changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace cydetra.qr.Models;

/// <summary>
/// Persisted application settings.
/// </summary>
public partial class AppSettings : ObservableObject
{
    /// <summary>
    /// Code of the language dictionary to load: "de", "en" or "fr".
    /// </summary>
    [ObservableProperty]
    private string languageCode = "de";

    /// <summary>
    /// Colour of the dark modules, as #RRGGBB or #AARRGGBB.
    /// </summary>
    [ObservableProperty]
    private string foregroundHex = "#000000";

    /// <summary>
    /// Colour of the light modules and the quiet zone, as #RRGGBB or #AARRGGBB.
    /// </summary>
    [ObservableProperty]
    private string backgroundHex = "#FFFFFF";

    /// <summary>
    /// Error correction level: "L", "M", "Q" or "H".
    /// </summary>
    [ObservableProperty]
    private string eccLevel = "M";

    /// <summary>
    /// Edge length of one module in pixels for raster output.
    /// </summary>
    [ObservableProperty]
    private int pixelsPerModule = 10;

    /// <summary>
    /// Colours the user added in the colour picker, as hex strings.
    /// </summary>
    [ObservableProperty]
    private List<string> customColors = [];
}
