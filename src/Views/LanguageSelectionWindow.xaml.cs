/*
 * Lets the user pick a language from radio buttons in the group "Language", each carrying its
 * language code in Tag. Once the window has loaded, the button tagged "de" is pre-checked. OK
 * copies the checked button's tag into SelectedLanguageCode. Both lookups walk the window's visual
 * tree through FindVisualChildren.
 */
using System.Windows;
using System.Windows.Controls;
using net.melvavan.UI.Desktop.Controls;

namespace cydetra.qr.Views;

public partial class LanguageSelectionWindow : CydetraDlgWindow
{
    /// <summary>
    /// Stays "de" unless OK finds a checked button with a string tag.
    /// </summary>
    public string SelectedLanguageCode { get; private set; } = "de";

    public LanguageSelectionWindow()
    {
        this.InitializeComponent();

        // Setze aktuelle Auswahl, sobald der visuelle Baum steht
        this.Loaded += (_, _) =>
        {
            var germanButton = this.FindRadioButton("de");
            if (germanButton != null)
                germanButton.IsChecked = true;
        };
    }

    private void Ok_Click(object sender, RoutedEventArgs e)
    {
        // Finde das ausgewählte RadioButton
        var selectedButton = FindVisualChildren<RadioButton>(this)
            .FirstOrDefault(rb => rb.GroupName == "Language" && rb.IsChecked == true);

        if (selectedButton != null)
        {
            if (selectedButton.Tag is string langCode)
            {
                this.SelectedLanguageCode = langCode;
            }
        }

        // Setting this closes the modal dialog, and ShowDialog returns true even when no button
        // was checked.
        this.DialogResult = true;
    }

    private RadioButton? FindRadioButton(string tag)
    {
        return FindVisualChildren<RadioButton>(this)
            .FirstOrDefault(rb => rb.Tag as string == tag);
    }

    /// <summary>
    /// Searches depth-first: it yields each matching child and then that child's descendants, so
    /// outer buttons come before nested ones. A null input yields nothing.
    /// </summary>
    private static IEnumerable<T> FindVisualChildren<T>(DependencyObject? depObj)
        where T : DependencyObject
    {
        if (depObj != null)
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject? child = System.Windows.Media.VisualTreeHelper.GetChild(depObj, i);
                if (child is T t)
                {
                    yield return t;
                }

                foreach (T childOfChild in FindVisualChildren<T>(child))
                {
                    yield return childOfChild;
                }
            }
        }
    }
}
