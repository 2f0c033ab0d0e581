/*
 * Code-behind for a colour picker dialog that is its own binding source. It keeps one hex string
 * and four 0–255 channel values in step, and passes every valid colour change straight to the
 * caller's callback. One swatch list is a fixed palette; the other is filled from custom colours
 * stored in the main view model's settings, and adding a colour saves those settings immediately.
 * Colours are parsed by WPF's ColorConverter and always written back as #RRGGBB, or as #AARRGGBB
 * when the colour is not fully opaque.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using cydetra.qr.ViewModels;
using net.melvavan.UI.Desktop.Controls;

namespace cydetra.qr.Views;

public partial class ColorPickerWindow : CydetraDlgWindow, INotifyPropertyChanged
{
    private readonly MainViewModel _viewModel;
    private readonly Action<string> _applyColor;
    private int _red;
    private string _selectedColorHex = "#000000";
    private int _alpha = 255;
    private int _green;
    private int _blue;
    /// <summary>
    /// Set while SetChannels copies a parsed colour into the channels. It stops each channel setter
    /// from rebuilding the hex from a half-updated set of values.
    /// </summary>
    private bool _isSynchronizing;

    public ObservableCollection<ColorOption> StandardColors { get; } = new();

    public ObservableCollection<ColorOption> CustomColors { get; } = new();

    public string SelectedColorHex
    {
        get => _selectedColorHex;
        // Text is stored and announced even when it does not parse. Only valid text updates the
        // channels, the brush and the callback, which receives the normalized form: "red" becomes
        // "#FF0000".
        set
        {
            if(_selectedColorHex == value)
            {
                return;
            }

            _selectedColorHex = value;
            OnPropertyChanged();
            if(TryParseColor(value, out var color))
            {
                SetChannels(color);
                OnPropertyChanged(nameof(SelectedBrush));
                _applyColor(ToHex(color));
            }
        }
    }

    public int Red
    {
        get => _red;
        set => SetChannel(ref _red, value);
    }

    public int Alpha
    {
        get => _alpha;
        set => SetChannel(ref _alpha, value);
    }

    public int Green
    {
        get => _green;
        set => SetChannel(ref _green, value);
    }

    public int Blue
    {
        get => _blue;
        set => SetChannel(ref _blue, value);
    }

    /// <summary>
    /// Returns a new brush on every read, and a transparent one for text that does not parse.
    /// </summary>
    public Brush SelectedBrush => TryParseColor(SelectedColorHex, out var color) ? new SolidColorBrush(color) : Brushes.Transparent;

    public ColorPickerWindow(MainViewModel viewModel, string currentColor, Action<string> applyColor)
    {
        _viewModel = viewModel;
        _applyColor = applyColor;
        InitializeComponent();
        HeaderCaption = Title;
        DataContext = this;

        foreach(var color in new[] { "#000000", "#FFFFFF", "#E53935", "#FB8C00", "#FDD835", "#43A047", "#00897B", "#1E88E5", "#3949AB", "#8E24AA", "#D81B60", "#795548" })
        {
            StandardColors.Add(CreateOption(color));
        }

        // Stored entries that fail to parse are skipped, and the rest are normalized before they
        // are shown.
        foreach(var color in _viewModel.Settings.CustomColors ?? Enumerable.Empty<string>())
        {
            if(TryParseColor(color, out var parsed))
            {
                CustomColors.Add(CreateOption(ToHex(parsed)));
            }
        }

        // If the current colour normalizes to "#000000", the setter returns early. The callback is
        // then not called and the channels keep their initial black values.
        SelectedColorHex = TryParseColor(currentColor, out var current) ? ToHex(current) : "#000000";
    }

    /// <summary>
    /// Clamps to the byte range first, so 300 becomes 255 and -5 becomes 0. Outside
    /// synchronization, it then rebuilds the hex, which sends the change on through
    /// SelectedColorHex.
    /// </summary>
    private void SetChannel(ref int field, int value, [CallerMemberName] string? propertyName = null)
    {
        value = Math.Clamp(value, 0, 255);
        if(field == value)
        {
            return;
        }

        field = value;
        OnPropertyChanged(propertyName);
        if(!_isSynchronizing)
        {
            SelectedColorHex = ToHex(Color.FromArgb((byte)Alpha, (byte)Red, (byte)Green, (byte)Blue));
        }
    }

    private void SetChannels(Color color)
    {
        _isSynchronizing = true;
        Alpha = color.A;
        Red = color.R;
        Green = color.G;
        Blue = color.B;
        _isSynchronizing = false;
    }

    private void ColorOption_Click(object sender, RoutedEventArgs e)
    {
        if(sender is System.Windows.FrameworkElement element && element.DataContext is ColorOption option)
        {
            SelectedColorHex = option.Hex;
        }
    }

    private void AddColor_Click(object sender, RoutedEventArgs e)
    {
        if(!TryParseColor(SelectedColorHex, out var color))
        {
            return;
        }

        var hex = ToHex(color);
        // Duplicates are compared without regard to case. The full list is written back and saved
        // even when nothing new was added.
        if(CustomColors.All(option => !string.Equals(option.Hex, hex, StringComparison.OrdinalIgnoreCase)))
        {
            CustomColors.Add(CreateOption(hex));
        }

        _viewModel.Settings.CustomColors = CustomColors.Select(option => option.Hex).ToList();
        _viewModel.SaveSettings();
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private static ColorOption CreateOption(string hex)
    {
        // The parse result is ignored, so an unparseable value gives a black swatch.
        TryParseColor(hex, out var color);
        return new ColorOption(ToHex(color), new SolidColorBrush(color));
    }

    private static bool TryParseColor(string value, out Color color)
    {
        try
        {
            color = (Color)ColorConverter.ConvertFromString(value ?? string.Empty);
            return true;
        }
        catch
        {
            color = Colors.Black;
            return false;
        }
    }

    private static string ToHex(Color color)
    {
        // Drops the alpha byte only when it is 255: A 128, R 255, G 0, B 0 gives "#80FF0000",
        // while the same colour at A 255 gives "#FF0000".
        return color.A == 255 ? $"#{color.R:X2}{color.G:X2}{color.B:X2}" : $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
