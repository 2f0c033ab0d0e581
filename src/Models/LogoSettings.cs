/*
 * Options for the logo drawn in the centre of the code. The logo settings window binds them, the
 * view model redraws when they change and every export receives them.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace cydetra.qr.Models;

/// <summary>
/// Logo options for rendering.
/// </summary>
public partial class LogoSettings : ObservableObject
{
    /// <summary>
    /// Whether the logo is drawn at all.
    /// </summary>
    [ObservableProperty]
    private bool useLogo;

    /// <summary>
    /// Image file of a custom logo; null, or a path to no file, means the bundled Assets/logo.png.
    /// </summary>
    [ObservableProperty]
    private string? logoPath;

    /// <summary>
    /// Width of the logo as a percentage of the code's width.
    /// </summary>
    [ObservableProperty]
    private int logoSizePercent = 20;

    /// <summary>
    /// Width in pixels of the background-coloured border around the logo.
    /// </summary>
    [ObservableProperty]
    private int iconBorderWidth = 4;
}
