/*
 * Pairs a colour's hex text with a WPF brush for display.
 */
using System.Windows.Media;

namespace cydetra.qr.Views;

public sealed record ColorOption(string Hex, Brush Brush);
