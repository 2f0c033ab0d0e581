/*
 * Stand-in for the maker's desktop controls library (net.melvavan.UI.Desktop.Controls), which no
 * registry serves. CydetraWindow and CydetraDlgWindow are plain WPF windows that add the
 * HeaderCaption text the program writes its licence or trial caption into; the views show it.
 */
using System.Windows;

namespace net.melvavan.UI.Desktop.Controls;

/// <summary>
/// Main application window with a header caption.
/// </summary>
public class CydetraWindow : Window
{
    /// <summary>
    /// Backing property for <see cref="HeaderCaption"/>.
    /// </summary>
    public static readonly DependencyProperty HeaderCaptionProperty =
        DependencyProperty.Register(nameof(HeaderCaption), typeof(string), typeof(CydetraWindow), new PropertyMetadata(string.Empty));

    /// <summary>
    /// Text shown in the window's header.
    /// </summary>
    public string HeaderCaption
    {
        get => (string)GetValue(HeaderCaptionProperty);
        set => SetValue(HeaderCaptionProperty, value);
    }
}

/// <summary>
/// Dialog window with the same header caption.
/// </summary>
public class CydetraDlgWindow : CydetraWindow
{
}
