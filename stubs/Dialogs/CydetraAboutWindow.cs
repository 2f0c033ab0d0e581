/*
 * Stand-in for the maker's desktop dialogs library (net.melvavan.UI.Desktop.Dialogs), which no
 * registry serves. CydetraAboutWindow is built in code from CydetraAboutWindowOptions; its links
 * and licence buttons run the options' callbacks, whose exceptions go to ErrorHandler.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace net.melvavan.UI.Desktop.Dialogs;

/// <summary>
/// About dialog with program, licence and third-party information.
/// </summary>
public class CydetraAboutWindow : Window
{
    private readonly CydetraAboutWindowOptions _options;
    private readonly StackPanel _licenseLines = new();
    private readonly Button _enterButton;
    private readonly Button _deactivateButton;

    /// <summary>
    /// Builds the window from <paramref name="options"/>.
    /// </summary>
    public CydetraAboutWindow(CydetraAboutWindowOptions options)
    {
        _options = options;
        Title = options.WindowTitle ?? string.Empty;
        Icon = options.Icon;
        Width = 480;
        SizeToContent = SizeToContent.Height;
        ResizeMode = ResizeMode.NoResize;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var panel = new StackPanel { Margin = new Thickness(16) };
        var header = new DockPanel { Margin = new Thickness(0, 0, 0, 8) };
        if (options.Icon is not null)
        {
            header.Children.Add(new Image { Source = options.Icon, Width = 48, Height = 48, Margin = new Thickness(0, 0, 12, 0) });
        }
        var names = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        AddLine(names, options.ApplicationName).FontSize = 18;
        AddLine(names, options.VersionText);
        header.Children.Add(names);
        panel.Children.Add(header);

        AddLine(panel, options.Description);
        AddLine(panel, options.CopyrightText);
        AddLine(panel, options.CompanyText);
        if (!string.IsNullOrEmpty(options.WebsiteUrl))
        {
            panel.Children.Add(new TextBlock(Link(options.WebsiteText ?? options.WebsiteUrl, options.WebsiteUrl)));
        }
        AddLine(panel, options.RuntimeText);

        AddLine(panel, options.LicenseSectionTitle, bold: true);
        panel.Children.Add(_licenseLines);
        _enterButton = NewButton(options.EnterLicenseButtonText, () => RunCallback(async () =>
        {
            if (_options.EnterLicenseAsync is not null && await _options.EnterLicenseAsync(this) is { } status)
            {
                ShowStatus(status);
            }
        }));
        _enterButton.Visibility = options.EnterLicenseAsync is null ? Visibility.Collapsed : Visibility.Visible;
        _deactivateButton = NewButton(options.DeactivateLicenseButtonText, () => RunCallback(() => _options.DeactivateLicenseAsync?.Invoke(this) ?? Task.CompletedTask));
        var licenseButtons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 6, 0, 0) };
        licenseButtons.Children.Add(_enterButton);
        licenseButtons.Children.Add(_deactivateButton);
        panel.Children.Add(licenseButtons);
        ShowStatus(options.LicenseStatus);

        if (options.ThirdPartyComponents.Count > 0)
        {
            AddLine(panel, options.ThirdPartySectionTitle, bold: true);
            foreach (var component in options.ThirdPartyComponents)
            {
                var row = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 2, 0, 0) };
                row.Inlines.Add(new Run($"{component.Name} {component.Version} – "));
                row.Inlines.Add(Link(string.Format(CultureInfo.CurrentCulture, options.ThirdPartyLicenseFormat, component.License), component.Url));
                panel.Children.Add(row);
            }
        }

        var ok = NewButton(options.OkButtonText, () => Close());
        ok.IsDefault = ok.IsCancel = true;
        ok.HorizontalAlignment = HorizontalAlignment.Right;
        ok.Margin = new Thickness(0, 16, 0, 0);
        panel.Children.Add(ok);
        Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, MaxHeight = 720 };
    }

    /// <summary>
    /// Runs a callback with the licence buttons disabled and hands any exception to ErrorHandler.
    /// </summary>
    private async void RunCallback(Func<Task> callback)
    {
        _enterButton.IsEnabled = _deactivateButton.IsEnabled = false;
        try
        {
            await callback();
        }
        catch (Exception ex)
        {
            _options.ErrorHandler?.Invoke(this, ex);
        }
        finally
        {
            _enterButton.IsEnabled = _deactivateButton.IsEnabled = true;
        }
    }

    /// <summary>
    /// Shows the status lines that are set, and the Deactivate button while licensed.
    /// </summary>
    private void ShowStatus(CydetraAboutLicenseStatus? status)
    {
        _licenseLines.Children.Clear();
        AddLine(_licenseLines, status?.StatusText);
        AddLine(_licenseLines, status?.TrialText);
        AddLine(_licenseLines, status?.LicensedForText);
        AddLine(_licenseLines, status?.EmailText);
        AddLine(_licenseLines, status?.ActivationsText);
        _deactivateButton.Visibility = status?.IsLicensed == true && _options.DeactivateLicenseAsync is not null
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    private Hyperlink Link(string text, string url)
    {
        var link = new Hyperlink(new Run(text));
        link.Click += (_, _) => RunCallback(() => _options.OpenUriAsync?.Invoke(this, url) ?? Task.CompletedTask);
        return link;
    }

    private static Button NewButton(string? text, Action onClick)
    {
        var button = new Button { Content = text, MinWidth = 90, Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 0, 8, 0) };
        button.Click += (_, _) => onClick();
        return button;
    }

    /// <summary>
    /// Adds a wrapped line to <paramref name="panel"/>; an empty <paramref name="text"/> gives a
    /// hidden line.
    /// </summary>
    private static TextBlock AddLine(Panel panel, string? text, bool bold = false)
    {
        var line = new TextBlock
        {
            Text = text,
            TextWrapping = TextWrapping.Wrap,
            FontWeight = bold ? FontWeights.Bold : FontWeights.Normal,
            Margin = new Thickness(0, bold ? 12 : 2, 0, 0),
            Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible,
        };
        panel.Children.Add(line);
        return line;
    }
}
