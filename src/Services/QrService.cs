/*
 * Renders a payload as a QR code in every format the program offers: PNG (with an optional logo
 * in the centre), SVG, a one-page PDF, WebP, TIFF and ICO, and writes or reads the JSON export of
 * the render settings. Colours come as #RRGGBB or #AARRGGBB and every output keeps their alpha.
 * The vector preview for the window lives in QrService.Xaml.cs, the only part that needs WPF.
 */
using System.IO;
using System.Text.Json;
using cydetra.qr.Models;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QRCoder;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Formats.Tiff;
using SixLabors.ImageSharp.Formats.Webp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace cydetra.qr.Services;

/// <summary>
/// QR code rendering, export and import.
/// </summary>
public partial class QrService
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    /// <summary>
    /// Full colour with alpha: without it ImageSharp would keep QRCoder's two-colour palette and
    /// lose the logo's colours.
    /// </summary>
    private static readonly PngEncoder RgbaPng = new() { ColorType = PngColorType.RgbWithAlpha };

    /// <summary>
    /// The logo used when no custom logo file exists, copied beside the program.
    /// </summary>
    private static readonly string BundledLogoPath = Path.Combine(AppContext.BaseDirectory, "Assets", "logo.png");

    /// <summary>
    /// Encodes the payload at the given error correction letter ("L", "M", "Q" or "H").
    /// </summary>
    private static QRCodeData CreateData(string payload, string eccLevel)
    {
        using var generator = new QRCodeGenerator();
        return generator.CreateQrCode(payload, Enum.Parse<QRCodeGenerator.ECCLevel>(eccLevel));
    }

    /// <summary>
    /// Reads #RRGGBB or #AARRGGBB into red, green, blue and alpha bytes.
    /// </summary>
    private static byte[] ToRgba(string hex)
    {
        var bytes = Convert.FromHexString(hex.TrimStart('#'));
        return bytes.Length == 4 ? [bytes[1], bytes[2], bytes[3], bytes[0]] : [bytes[0], bytes[1], bytes[2], 255];
    }

    /// <summary>
    /// Writes a colour in the order SVG reads: #RRGGBB, or #RRGGBBAA when translucent.
    /// </summary>
    private static string ToRgbaHex(string hex)
    {
        var rgba = ToRgba(hex);
        return "#" + Convert.ToHexString(rgba, 0, rgba[3] == 255 ? 3 : 4);
    }

    /// <summary>
    /// The custom logo file when it exists, else the bundled logo.
    /// </summary>
    private static byte[] ReadLogo(LogoSettings logo)
    {
        return File.ReadAllBytes(File.Exists(logo.LogoPath) ? logo.LogoPath : BundledLogoPath);
    }

    /// <summary>
    /// Returns a PNG of the code. With UseLogo the logo is drawn in the centre, LogoSizePercent of
    /// the code's width, on a background-coloured square IconBorderWidth pixels wider on each side.
    /// </summary>
    public byte[] GeneratePngBytes(string payload, string eccLevel, int pixelsPerModule, string foregroundHex, string backgroundHex, LogoSettings logo)
    {
        using var data = CreateData(payload, eccLevel);
        var png = new PngByteQRCode(data).GetGraphic(pixelsPerModule, ToRgba(foregroundHex), ToRgba(backgroundHex));
        if (!logo.UseLogo)
        {
            return png;
        }

        using var image = Image.Load<Rgba32>(png);
        using var icon = Image.Load<Rgba32>(ReadLogo(logo));
        int size = Math.Max(1, image.Width * logo.LogoSizePercent / 100);
        icon.Mutate(x => x.Resize(new ResizeOptions { Size = new Size(size, size), Mode = ResizeMode.Max }));
        int border = logo.IconBorderWidth;
        var background = ToRgba(backgroundHex);
        using var square = new Image<Rgba32>(icon.Width + 2 * border, icon.Height + 2 * border, new Rgba32(background[0], background[1], background[2], background[3]));
        square.Mutate(x => x.DrawImage(icon, new Point(border, border), 1f));
        image.Mutate(x => x.DrawImage(square, new Point((image.Width - square.Width) / 2, (image.Height - square.Height) / 2), 1f));
        return Encode(image, RgbaPng);
    }

    /// <summary>
    /// Returns the code as SVG text, with the logo embedded in the centre when UseLogo is on.
    /// </summary>
    public string GenerateSvg(string payload, string eccLevel, int pixelsPerModule, string foregroundHex, string backgroundHex, LogoSettings logo)
    {
        using var data = CreateData(payload, eccLevel);
        var svgLogo = logo.UseLogo ? new SvgQRCode.SvgLogo(ReadLogo(logo), logo.LogoSizePercent) : null;
        return new SvgQRCode(data).GetGraphic(pixelsPerModule, ToRgbaHex(foregroundHex), ToRgbaHex(backgroundHex), logo: svgLogo);
    }

    /// <summary>
    /// Returns a one-page PDF holding the PNG rendering centred on the page, sizeMm millimetres wide.
    /// </summary>
    public byte[] GeneratePdf(string payload, string eccLevel, int pixelsPerModule, string foregroundHex, string backgroundHex, LogoSettings logo, int sizeMm)
    {
        using var png = new MemoryStream(GeneratePngBytes(payload, eccLevel, pixelsPerModule, foregroundHex, backgroundHex, logo));
        using var document = new PdfDocument();
        var page = document.AddPage();
        using (var graphics = XGraphics.FromPdfPage(page))
        using (var image = XImage.FromStream(png))
        {
            // Smoothing would blur the module edges when a viewer scales the page.
            image.Interpolate = false;
            double side = XUnit.FromMillimeter(sizeMm).Point;
            graphics.DrawImage(image, (page.Width.Point - side) / 2, (page.Height.Point - side) / 2, side, side);
        }

        using var output = new MemoryStream();
        document.Save(output);
        return output.ToArray();
    }

    /// <summary>
    /// Returns the PNG rendering re-encoded as lossless WebP.
    /// </summary>
    public byte[] GenerateWebP(string payload, string eccLevel, int pixelsPerModule, string foregroundHex, string backgroundHex, LogoSettings logo)
    {
        using var image = Image.Load<Rgba32>(GeneratePngBytes(payload, eccLevel, pixelsPerModule, foregroundHex, backgroundHex, logo));
        return Encode(image, new WebpEncoder { FileFormat = WebpFileFormatType.Lossless });
    }

    /// <summary>
    /// Returns the PNG rendering re-encoded as TIFF.
    /// </summary>
    public byte[] GenerateTiff(string payload, string eccLevel, int pixelsPerModule, string foregroundHex, string backgroundHex, LogoSettings logo)
    {
        using var image = Image.Load<Rgba32>(GeneratePngBytes(payload, eccLevel, pixelsPerModule, foregroundHex, backgroundHex, logo));
        return Encode(image, new TiffEncoder());
    }

    /// <summary>
    /// Returns an .ico file holding one PNG image of the code, scaled to at most 256×256 pixels
    /// with nearest-neighbour sampling so the modules stay sharp.
    /// </summary>
    public byte[] GenerateIco(string payload, string eccLevel, int pixelsPerModule, string foregroundHex, string backgroundHex, LogoSettings logo)
    {
        using var image = Image.Load<Rgba32>(GeneratePngBytes(payload, eccLevel, pixelsPerModule, foregroundHex, backgroundHex, logo));
        if (image.Width > 256 || image.Height > 256)
        {
            image.Mutate(x => x.Resize(new ResizeOptions { Size = new Size(256, 256), Mode = ResizeMode.Max, Sampler = KnownResamplers.NearestNeighbor }));
        }

        var png = Encode(image, RgbaPng);
        using var output = new MemoryStream();
        using (var writer = new BinaryWriter(output))
        {
            // ICONDIR: reserved, type 1 (icon), one image.
            writer.Write((short)0);
            writer.Write((short)1);
            writer.Write((short)1);
            // ICONDIRENTRY: width and height (0 stands for 256), no palette, reserved, one plane,
            // 32 bits per pixel, the PNG's length and its offset after these 22 bytes.
            writer.Write((byte)image.Width);
            writer.Write((byte)image.Height);
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((short)1);
            writer.Write((short)32);
            writer.Write(png.Length);
            writer.Write(22);
            writer.Write(png);
        }

        return output.ToArray();
    }

    /// <summary>
    /// Returns the payload and its render settings as indented JSON.
    /// </summary>
    public string ExportAsJson(string payload, string eccLevel, int pixelsPerModule, string foregroundHex, string backgroundHex, LogoSettings logo)
    {
        return JsonSerializer.Serialize(new QrExportData
        {
            Payload = payload,
            ErrorCorrectionLevel = eccLevel,
            PixelsPerModule = pixelsPerModule,
            ForegroundColor = foregroundHex,
            BackgroundColor = backgroundHex,
            LogoSettings = logo
        }, JsonOptions);
    }

    /// <summary>
    /// Reads a JSON export, or returns null when the text is no such export.
    /// </summary>
    public QrExportData? ImportFromJson(string json)
    {
        try
        {
            return JsonSerializer.Deserialize<QrExportData>(json);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the image's bytes in the encoder's format.
    /// </summary>
    private static byte[] Encode(Image image, IImageEncoder encoder)
    {
        using var stream = new MemoryStream();
        image.Save(stream, encoder);
        return stream.ToArray();
    }
}
