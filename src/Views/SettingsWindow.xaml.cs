/*
 * Edits the main view model's settings in a dialog that shares the main window's DataContext, so
 * bindings change the live Settings object. It records the language on open and restores it on
 * Cancel. On OK it saves through ApplyAndSaveSettings and offers a restart if the language
 * differs. After loading, it wires the two info buttons to their popups and fills each popup's
 * text block from resources, turning newline characters into line breaks.
 */
using System.IO;
using System.Windows;
using cydetra.qr.ViewModels;
using net.melvavan.UI.Desktop.Controls;

namespace cydetra.qr.Views;

public partial class SettingsWindow : CydetraDlgWindow
{
    /// <summary>
    /// Language code at open time; null when no main view model was found.
    /// </summary>
    private string? _originalLanguageCode;

    public SettingsWindow()
    {
        InitializeComponent();
        this.HeaderCaption = this.Title;

        // Without a DataContext on the main window, the dialog has no view model, and OK and
        // Cancel only close it.
        if (System.Windows.Application.Current?.MainWindow?.DataContext != null)
        {
            this.DataContext = System.Windows.Application.Current.MainWindow.DataContext;
            
            // Speichern Sie die ursprüngliche Sprache
            if (this.DataContext is MainViewModel viewModel)
            {
                _originalLanguageCode = viewModel.Settings.LanguageCode;
            }
        }

        // Popups and their text blocks are touched on Loaded, once the window content exists.
        this.Loaded += (s, e) =>
        {
            // Event-Handler für Info-Buttons im Code-Behind hinzufügen
            this.BtnInfoEcc.Click += (sender, args) => this.PopupEcc.IsOpen = true;
            this.BtnInfoPpm.Click += (sender, args) => this.PopupPpm.IsOpen = true;

            // Manuelle Zeilenumbrüche hinzufügen
            this.SetupInfoTextWithLineBreaks();
        };
    }

    private void SetupInfoTextWithLineBreaks()
    {
        // ECC Popup
        var eccTextBlock = this.FindTextBlockInPopup(this.PopupEcc);
        if (eccTextBlock != null)
        {
            var eccText = System.Windows.Application.Current?.TryFindResource("Info_Ecc_Text") as string ?? "";
            this.SetTextWithLineBreaks(eccTextBlock, eccText);
        }

        // PPM Popup
        var ppmTextBlock = this.FindTextBlockInPopup(this.PopupPpm);
        if (ppmTextBlock != null)
        {
            var ppmText = System.Windows.Application.Current?.TryFindResource("Info_PixelsPerModule_Text") as string ?? "";
            this.SetTextWithLineBreaks(ppmTextBlock, ppmText);
        }
    }

    private System.Windows.Controls.TextBlock? FindTextBlockInPopup(System.Windows.Controls.Primitives.Popup popup)
    {
        // Expects a Popup holding a Border holding a StackPanel, with the text block as its second
        // child. Any other layout returns null, and the popup text stays as declared.
        if (popup.Child is System.Windows.Controls.Border border && border.Child is System.Windows.Controls.StackPanel stackPanel)
        {
            // Der Text ist das zweite Element (Index 1)
            if (stackPanel.Children.Count > 1 && stackPanel.Children[1] is System.Windows.Controls.TextBlock textBlock)
            {
                return textBlock;
            }
        }
        return null;
    }

    private void SetTextWithLineBreaks(System.Windows.Controls.TextBlock textBlock, string text)
    {
        // Clearing first keeps repeated calls from appending the text twice.
        textBlock.Inlines.Clear();
        
        // Teile den Text an \n auf
        var lines = text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
        
        // A line break goes before every line except the first. For example, text A, newline, B
        // gives Run "A", LineBreak, Run "B"; empty text gives one empty Run.
        for (int i = 0; i < lines.Length; i++)
        {
            if (i > 0)
            {
                textBlock.Inlines.Add(new System.Windows.Documents.LineBreak());
            }
            textBlock.Inlines.Add(new System.Windows.Documents.Run(lines[i]));
        }
    }

    private void Ok_Click(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is MainViewModel viewModel)
        {
            // Prüfe, ob die Sprache geändert wurde
            bool languageChanged = viewModel.Settings.LanguageCode != _originalLanguageCode;
            
            // The language comparison is taken before saving, and saving happens before the
            // restart offer, so a restart never skips ApplyAndSaveSettings.
            viewModel.ApplyAndSaveSettings();

            // Zeige Neustart-Dialog, falls Sprache geändert wurde
            if (languageChanged)
            {
                ShowRestartDialog();
            }
        }
        this.DialogResult = true;
        this.Close();
    }

    /// <summary>
    /// Only LanguageCode is put back. Closing without setting DialogResult makes ShowDialog return
    /// false.
    /// </summary>
    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        // Stelle ursprüngliche Sprache wieder her
        if (this.DataContext is MainViewModel viewModel && !string.IsNullOrWhiteSpace(_originalLanguageCode))
        {
            // Skipped when no language was recorded, so a null or blank original never overwrites
            // the setting.
            viewModel.Settings.LanguageCode = _originalLanguageCode;
        }
        
        this.Close();
    }

    private void ShowRestartDialog()
    {
        var app = System.Windows.Application.Current;
        var titleText = app?.TryFindResource("Msg_LanguageChangeRestart_Title") as string
            ?? "Restart required";
        var messageText = app?.TryFindResource("Msg_LanguageChangeRestart_Message") as string
            ?? "The language has been changed. The application must be restarted for the changes to take effect.\n\nDo you want to restart the application now?";

        var result = System.Windows.MessageBox.Show(
            messageText,
            titleText,
            System.Windows.MessageBoxButton.YesNo,
            System.Windows.MessageBoxImage.Question
        );

        // Only Yes restarts; No keeps the running instance with the saved settings.
        if (result == System.Windows.MessageBoxResult.Yes)
        {
            RestartApplication();
        }
    }

    private void RestartApplication()
    {
        // Starts the new instance before shutting down this one; any exception still shuts down,
        // without a restart.
        try
        {
            // Finde die aktuelle Anwendungsdatei
            string? exePath = System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName;
            
            // If the executable path is missing or the file is gone, nothing happens and the app
            // keeps running.
            if (!string.IsNullOrEmpty(exePath) && File.Exists(exePath))
            {
                // Starte die Anwendung neu
                System.Diagnostics.Process.Start(exePath);
                // Beende die aktuelle Anwendung
                System.Windows.Application.Current.Shutdown();
            }
        }
        catch
        {
            // Fallback: Beende nur die Anwendung falls Neustart fehlschlägt
            System.Windows.Application.Current.Shutdown();
        }
    }
}
