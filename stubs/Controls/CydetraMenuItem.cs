/*
 * Stand-in for the maker's desktop controls library (net.melvavan.UI.Desktop.Controls): the menu
 * entry and separator types that MainViewModel puts into TopMenu. They are the plain WPF MenuItem
 * and Separator, so a Menu bound to TopMenu shows them as they are.
 */
using System.Windows.Controls;

namespace net.melvavan.UI.Desktop.Controls;

/// <summary>
/// Menu entry with Header, Command, InputGestureText and child Items.
/// </summary>
public class CydetraMenuItem : MenuItem
{
}

/// <summary>
/// Line between menu entries.
/// </summary>
public class CydetraMenuSeparator : Separator
{
}
