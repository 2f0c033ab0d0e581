/*
 * Runs the main window, which shows licence or trial status in the header and title and opens
 * settings, the export menu, colour pickers, the about dialog and web pages. UpdateLicInfo runs at
 * construction and through RefreshLicenseStatus. It checks for a licence using config and
 * otherwise shows the remaining trial days. Texts come from application resources by key, each
 * with a built-in fallback. Colour picking edits the view model's Settings through callbacks, and
 * closing this window shuts the application down.
 */
using cydetra.qr.ViewModels;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using License.Client;
using net.melvavan.UI.Desktop.Controls;

namespace cydetra.qr.Views;

public partial class MainWindow : CydetraWindow
{
    /// <summary>
    /// Length of the trial period in days, passed to TrialGuard when no valid licence is found.
    /// </summary>
    private const int TrialDays = 7;
    private const string LogoUrl = "https://www.vendor.example";
    private const string LegalUrl = "https://www.vendor.example/legal/eula/";
    /// <summary>
    /// Holds the one open colour picker, so a second click reuses it instead of opening another.
    /// </summary>
    private ColorPickerWindow? _colorPickerWindow;

    /// <summary>
    /// Shared by LoadLicense and valid, so both read the same product's licence data.
    /// </summary>
    public LicenseManagerConfig config = new LicenseManagerConfig(
      productKey: "RSKQR",
      trialStampName: $"RSKQR",
      dataSubdirName: "vendor.example",
      defaultLang: "de",
      actionBaseUrl: "https://operations.vendor.example"
      );

    /// <summary>
    /// Lets other code redraw the header and title after the licence state may have changed.
    /// </summary>
    internal void RefreshLicenseStatus()
    {
        UpdateLicInfo();
    }

    public MainWindow()
    {
        this.InitializeComponent();
        UpdateLicInfo();
        this.Loaded += this.MainWindow_Loaded;
        this.Closed += this.MainWindow_Closed;
    }
    private void MainWindow_Closed(object? sender, EventArgs e)
    {
        // Ends the whole application when the main window closes, including any non-modal windows
        // that are still open.
        System.Windows.Application.Current.Shutdown();
    }
    private void MainWindow_Loaded(object? sender, RoutedEventArgs e)
    {
        // Erst nach Loaded registrieren, damit die ShortcutCommands von der View-Model bereitstehen
        if (this.DataContext is MainViewModel viewModel)
        {
            viewModel.RegisterMenuShortcuts(this);
        }
    }

    private void UpdateLicInfo()
    {
        // The licensed display needs both a loaded licence and a passing validity check; otherwise
        // the trial branch runs.
        var info = LicenseManager.LoadLicense(this.config);
        var app = System.Windows.Application.Current;

        if (info != null && LicenseManager.valid(this.config))
        {
            // Lizenz vorhanden → Anzeige "Licensed for: ..."
            this.TrialHeaderStatus.Visibility = Visibility.Collapsed;

            // The placeholders {0}, {1} and {2} are first name, last name and e-mail, so a
            // translated resource must keep that order.
            var licHeaderTemplate =
                (app?.TryFindResource("Header_LicensedFor") as string)
                ?? "Licensed for: {0} {1} (E-mail: {2})";

            this.HeaderCaption =
                string.Format(licHeaderTemplate, info.FirstName, info.LastName, info.Email);


            // Titelzeile: Licensed...
            var licTitleTemplate =
                (app?.TryFindResource("Title_Licensed") as string)
                ?? "cydetra.qr - Licensed Version (licensed for: {0} {1})";

            this.Title = string.Format(licTitleTemplate, info.FirstName, info.LastName);
            return;
        }

        // Trial state is computed against the current UTC time.
        var state = new TrialGuard("RSKQR", TrialDays, null).GetStateUtc(DateTime.UtcNow);
        var daysLeft = state.DaysLeft;

        // Testzeitraum-Text
        var trialKey = daysLeft == 1
            ? "Header_TrialDayRemaining"
            : "Header_TrialDaysRemaining";

        // A daysLeft of 1 picks the singular key and any other count the plural; for example, 3
        // with no resource gives "Noch 3 Tage".
        var formatTemplate =
            (app?.TryFindResource(trialKey) as string)
            ?? (daysLeft == 1 ? "Noch {0} Tag" : "Noch {0} Tage");

        this.TrialDaysTextBlock.Text = string.Format(formatTemplate, daysLeft);
        this.TrialHeaderStatus.Visibility = Visibility.Visible;

        // Desktop-Header-Text
        this.HeaderCaption =
            (app?.TryFindResource("Header_TrialVersion") as string)
            ?? "Unregistered trial version.";

        // Titelzeile: Trial
        this.Title =
            (app?.TryFindResource("Title_Trial") as string)
            ?? "cydetra.qr - Trial Version";
    }


    private void Exit_Click(object sender, RoutedEventArgs e)
    {
        // Texte aus Ressourcen holen (Fallback per C#-String)
        var titleText =
            System.Windows.Application.Current?.TryFindResource("Msg_ConfirmExit_Title") as string
            ?? "Exit";

        var messageText =
            System.Windows.Application.Current?.TryFindResource("Msg_ConfirmExit_Text") as string
            ?? "Do you really want to exit the application?";

        var result = System.Windows.MessageBox.Show(
            messageText,
            titleText,
            MessageBoxButton.YesNo,
            MessageBoxImage.Question
        );

        // Only an explicit Yes shuts down; No, or closing the box, keeps the app running.
        if (result == MessageBoxResult.Yes)
            System.Windows.Application.Current.Shutdown();
    }

    private void OpenSettings_Click(object sender, RoutedEventArgs e)
    {
        var win = new SettingsWindow { Owner = this };
        win.ShowDialog();
    }

    private void OpenExport_Click(object sender, RoutedEventArgs e)
    {
        // Opens the sender's own context menu just below it on a normal click; senders without a
        // menu are ignored.
        if (sender is FrameworkElement fe && fe.ContextMenu != null)
        {
            fe.ContextMenu.PlacementTarget = fe;
            fe.ContextMenu.Placement = PlacementMode.Bottom;
            fe.ContextMenu.IsOpen = true;
        }
    }

    private void Logo_Click(object sender, MouseButtonEventArgs e)
    {
        OpenUrl(LogoUrl);
    }

    private void LogoButton_Click(object sender, RoutedEventArgs e)
    {
        OpenUrl(LogoUrl);
    }

    private void PickForegroundColor_Click(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is MainViewModel viewModel)
        {
            // The callback writes the picked hex back into the same settings field that was read
            // as the starting colour.
            this.OpenColorPicker(viewModel, viewModel.Settings.ForegroundHex, color => viewModel.Settings.ForegroundHex = color);
        }
    }

    private void PickBackgroundColor_Click(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is MainViewModel viewModel)
        {
            this.OpenColorPicker(viewModel, viewModel.Settings.BackgroundHex, color => viewModel.Settings.BackgroundHex = color);
        }
    }

    private void OpenColorPicker(MainViewModel viewModel, string currentColor, Action<string> applyColor)
    {
        // If the picker is already showing, it is brought forward and the new target is ignored,
        // so the first caller's callback stays in use.
        if (this._colorPickerWindow is { IsVisible: true })
        {
            this._colorPickerWindow.Activate();
            return;
        }

        this._colorPickerWindow = new ColorPickerWindow(viewModel, currentColor, applyColor)
        {
            Owner = this
        };

        // Clearing the field on close lets the next click create a fresh picker.
        this._colorPickerWindow.Closed += (_, _) => this._colorPickerWindow = null;
        this._colorPickerWindow.Show();
    }

    private static void OpenUrl(string url)
    {
        try
        {
            // UseShellExecute true makes the shell open the URL in the default browser. Without
            // it, .NET tries to run the URL as a program and fails.
            System.Diagnostics.Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
        }
        catch
        {
            // Any failure to start the browser ends in a localized error box instead of an
            // exception.
            var app = System.Windows.Application.Current;

            var messageText =
                app?.TryFindResource("Msg_UrlOpenError") as string
                ?? "The page could not be opened.";   // Fallback

            var captionText =
                app?.TryFindResource("Msg_Error") as string
                ?? "Error";

            System.Windows.MessageBox.Show(
                messageText,      // jetzt übersetzt
                captionText,      // jetzt übersetzt
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }

    private void OpenAbout_Click(object sender, RoutedEventArgs e)
    {
        var win = AboutWindowFactory.Create();
        win.Owner = this;
        win.ShowDialog();
    }

    /// <summary>
    /// Public and static, so code without a MainWindow instance can open the legal page.
    /// </summary>
    public static void OpenLegalUrl()
    {
        OpenUrl(LegalUrl);
    }
}
