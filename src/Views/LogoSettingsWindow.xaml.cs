/*
 * Shows a logo settings dialog whose OK and Cancel buttons close it with a true or false dialog
 * result.
 */
using System.Windows;
using net.melvavan.UI.Desktop.Controls;

namespace cydetra.qr.Views;

public partial class LogoSettingsWindow : CydetraDlgWindow
{
    public LogoSettingsWindow()
    {
        this.InitializeComponent();
        // Reuses the window title as the header text.
        this.HeaderCaption = this.Title;
    }
    private void Ok_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = true;
        this.Close();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = false;
        this.Close();
    }
}
