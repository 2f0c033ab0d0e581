/*
 * Stand-in for the maker's desktop dialogs library (net.melvavan.UI.Desktop.Dialogs), which no
 * registry serves: the texts, licence status, third-party list and callbacks of the about window.
 */
using System.Windows;
using System.Windows.Media;

namespace net.melvavan.UI.Desktop.Dialogs;

/// <summary>
/// What CydetraAboutWindow shows, and the callbacks its buttons and links run. Null texts are hidden.
/// </summary>
public class CydetraAboutWindowOptions
{
    /// <summary>Title bar text.</summary>
    public string? WindowTitle { get; set; }

    /// <summary>Application name.</summary>
    public string? ApplicationName { get; set; }

    /// <summary>Version line.</summary>
    public string? VersionText { get; set; }

    /// <summary>Short description.</summary>
    public string? Description { get; set; }

    /// <summary>Heading of the licence section.</summary>
    public string? LicenseSectionTitle { get; set; }

    /// <summary>Copyright line.</summary>
    public string? CopyrightText { get; set; }

    /// <summary>Company line.</summary>
    public string? CompanyText { get; set; }

    /// <summary>Text of the website link.</summary>
    public string? WebsiteText { get; set; }

    /// <summary>Address the website link opens.</summary>
    public string? WebsiteUrl { get; set; }

    /// <summary>Runtime line.</summary>
    public string? RuntimeText { get; set; }

    /// <summary>Heading of the third-party list.</summary>
    public string? ThirdPartySectionTitle { get; set; }

    /// <summary>Format of a component's licence link; {0} is the licence name.</summary>
    public string ThirdPartyLicenseFormat { get; set; } = "{0}";

    /// <summary>Text of the OK button.</summary>
    public string? OkButtonText { get; set; }

    /// <summary>Text of the Deactivate button.</summary>
    public string? DeactivateLicenseButtonText { get; set; }

    /// <summary>Text of the Enter-licence button.</summary>
    public string? EnterLicenseButtonText { get; set; }

    /// <summary>Text for buying a licence; unused, as the options carry no shop address.</summary>
    public string? BuyLicenseButtonText { get; set; }

    /// <summary>Window and header icon.</summary>
    public ImageSource? Icon { get; set; }

    /// <summary>Licence status shown when the window opens.</summary>
    public CydetraAboutLicenseStatus? LicenseStatus { get; set; }

    /// <summary>Third-party components to list.</summary>
    public IReadOnlyList<CydetraAboutThirdPartyComponent> ThirdPartyComponents { get; set; } = [];

    /// <summary>Asks for a licence; returns the new status, or null to keep the old one.</summary>
    public Func<Window, Task<CydetraAboutLicenseStatus?>>? EnterLicenseAsync { get; set; }

    /// <summary>Deactivates the licence; returns whether it was deactivated.</summary>
    public Func<Window, Task<bool>>? DeactivateLicenseAsync { get; set; }

    /// <summary>Opens a link.</summary>
    public Func<Window, string, Task>? OpenUriAsync { get; set; }

    /// <summary>Reports an exception thrown by one of the callbacks.</summary>
    public Action<Window, Exception>? ErrorHandler { get; set; }
}

/// <summary>
/// A third-party component row.
/// </summary>
/// <param name="Name">Component name.</param>
/// <param name="Version">Component version.</param>
/// <param name="License">Licence name, for example "MIT".</param>
/// <param name="Url">Address of the licence text.</param>
public sealed record CydetraAboutThirdPartyComponent(string Name, string Version, string License, string Url);

/// <summary>
/// Licence lines of the about window; null lines are hidden.
/// </summary>
/// <param name="IsLicensed">True when licensed; shows the Deactivate button.</param>
/// <param name="StatusText">Status line.</param>
/// <param name="TrialText">Trial days line.</param>
/// <param name="LicensedForText">Licence holder line.</param>
/// <param name="EmailText">E-mail line.</param>
/// <param name="ActivationsText">Activations line.</param>
public sealed record CydetraAboutLicenseStatus(bool IsLicensed, string? StatusText, string? TrialText, string? LicensedForText, string? EmailText, string? ActivationsText);
