/*
 * The WPF part of QrService: the vector preview. It draws QRCoder's module matrix, quiet zone
 * included, as one geometry over a background square and returns a frozen DrawingImage.
 */
using System.Windows;
using System.Windows.Media;

namespace cydetra.qr.Services;

public partial class QrService
{
    /// <summary>
    /// Returns a frozen vector image of the code for the preview, one unit of pixelsPerModule per
    /// module.
    /// </summary>
    public DrawingImage GenerateXaml(string payload, string eccLevel, int pixelsPerModule, string foregroundHex, string backgroundHex)
    {
        using var data = CreateData(payload, eccLevel);
        var matrix = data.ModuleMatrix;
        var modules = new StreamGeometry();
        using (var context = modules.Open())
        {
            for (int y = 0; y < matrix.Count; y++)
            {
                for (int x = 0; x < matrix[y].Count; x++)
                {
                    if (matrix[y][x])
                    {
                        context.BeginFigure(new Point(x * pixelsPerModule, y * pixelsPerModule), true, true);
                        context.PolyLineTo([new Point((x + 1) * pixelsPerModule, y * pixelsPerModule), new Point((x + 1) * pixelsPerModule, (y + 1) * pixelsPerModule), new Point(x * pixelsPerModule, (y + 1) * pixelsPerModule)], false, false);
                    }
                }
            }
        }

        double side = matrix.Count * pixelsPerModule;
        var drawing = new DrawingGroup();
        drawing.Children.Add(new GeometryDrawing(new SolidColorBrush((Color)ColorConverter.ConvertFromString(backgroundHex)), null, new RectangleGeometry(new Rect(0, 0, side, side))));
        drawing.Children.Add(new GeometryDrawing(new SolidColorBrush((Color)ColorConverter.ConvertFromString(foregroundHex)), null, modules));
        var image = new DrawingImage(drawing);
        image.Freeze();
        return image;
    }
}
