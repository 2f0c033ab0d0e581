/*
 * Stand-in for the maker's licence client library (License.Client), which no registry serves.
 * LicenseDialog is a window built in code that asks for an e-mail address and a licence key; OK
 * closes it with a submitted Result, Cancel or closing leaves Result unsubmitted.
 */
using System.Windows;
using System.Windows.Controls;

namespace License.Client;

/// <summary>
/// Dialog asking for the e-mail address and licence key.
/// </summary>
public class LicenseDialog : Window
{
    /// <summary>
    /// Creates the dialog; <paramref name="languageCode"/> is accepted, the texts are English.
    /// </summary>
    public LicenseDialog(string languageCode)
    {
        Title = "Enter license";
        Width = 360;
        SizeToContent = SizeToContent.Height;
        ResizeMode = ResizeMode.NoResize;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var email = new TextBox { Margin = new Thickness(0, 2, 0, 8) };
        var key = new TextBox { Margin = new Thickness(0, 2, 0, 8) };
        var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 0, 8, 0) };
        ok.Click += (_, _) =>
        {
            Result = new LicenseDialogResult(true, email.Text, key.Text);
            DialogResult = true;
        };
        var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        buttons.Children.Add(ok);
        buttons.Children.Add(new Button { Content = "Cancel", IsCancel = true, MinWidth = 80 });

        var panel = new StackPanel { Margin = new Thickness(12) };
        panel.Children.Add(new TextBlock { Text = "E-mail" });
        panel.Children.Add(email);
        panel.Children.Add(new TextBlock { Text = "License key" });
        panel.Children.Add(key);
        panel.Children.Add(buttons);
        Content = panel;
    }

    /// <summary>
    /// What the user entered; IsSubmitted stays false until OK is pressed.
    /// </summary>
    public LicenseDialogResult Result { get; private set; } = new(false, null, null);
}

/// <summary>
/// Outcome of the <see cref="LicenseDialog"/>.
/// </summary>
/// <param name="IsSubmitted">True when the user pressed OK.</param>
/// <param name="Email">The e-mail address entered.</param>
/// <param name="LicenseKey">The licence key entered.</param>
public sealed record LicenseDialogResult(bool IsSubmitted, string? Email, string? LicenseKey);
