/*
 * Tests of QrService: every export a user can choose is read back and compared with the payload,
 * the JSON export round trip, the logo in the centre and the translucent colours.
 */
using cydetra.qr.Models;
using cydetra.qr.Services;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using System.Xml.Linq;
using QRCoder;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using Xunit;

namespace cydetra.qr.Tests;

public class QrServiceTests : IDisposable
{
    private const string Payload = "https://example.org/qr?id=42";

    private readonly QrService _qr = new();
    private readonly DirectoryInfo _folder = Directory.CreateTempSubdirectory();

    public void Dispose() => _folder.Delete(true);

    private static string? Decode(Image<Rgba32> image)
    {
        var pixels = new byte[image.Width * image.Height * 4];
        image.CopyPixelDataTo(pixels);
        var source = new RGBLuminanceSource(pixels, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
        return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)))?.Text;
    }

    [Theory]
    [InlineData("png")]
    [InlineData("webp")]
    [InlineData("tiff")]
    [InlineData("ico")]
    public void RasterExport_DecodesToPayload(string format)
    {
        var logo = new LogoSettings();
        byte[] bytes = format switch
        {
            "png" => _qr.GeneratePngBytes(Payload, "M", 10, "#000000", "#FFFFFF", logo),
            "webp" => _qr.GenerateWebP(Payload, "M", 10, "#000000", "#FFFFFF", logo),
            "tiff" => _qr.GenerateTiff(Payload, "M", 10, "#000000", "#FFFFFF", logo),
            _ => _qr.GenerateIco(Payload, "M", 10, "#000000", "#FFFFFF", logo)[22..],
        };

        using var image = Image.Load<Rgba32>(bytes);
        Assert.Equal(Payload, Decode(image));
    }

    [Fact]
    public void Ico_HoldsOnePngOfAtMost256Pixels()
    {
        var ico = _qr.GenerateIco(Payload, "H", 20, "#000000", "#FFFFFF", new LogoSettings());

        Assert.Equal(new byte[] { 0, 0, 1, 0, 1, 0 }, ico[..6]);
        Assert.Equal(ico.Length - 22, BitConverter.ToInt32(ico, 14));
        using var image = Image.Load<Rgba32>(ico[22..]);
        Assert.Equal(256, image.Width);
        Assert.Equal(0, ico[6]);
        // Nearest-neighbour sampling leaves only the two colours, no grey in between.
        image.ProcessPixelRows(rows =>
        {
            for (int y = 0; y < rows.Height; y++)
            {
                foreach (var pixel in rows.GetRowSpan(y))
                {
                    Assert.True(pixel.R is 0 or 255);
                }
            }
        });
    }

    [Fact]
    public void Pdf_HoldsOnePageWithTheCodeAsImage()
    {
        var pdf = _qr.GeneratePdf(Payload, "M", 10, "#000000", "#FFFFFF", new LogoSettings(), 100);

        using var document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
        Assert.Equal(1, document.PageCount);
        var xObjects = document.Pages[0].Resources.Elements.GetDictionary("/XObject")!;
        var image = (PdfDictionary)((PdfReference)xObjects.Elements.Values.Single()!).Value;
        int width = image.Elements.GetInteger("/Width");
        int height = image.Elements.GetInteger("/Height");
        // QRCoder's two-colour PNG reaches the PDF as a 1-bit image indexed into an RGB palette.
        var palette = ((PdfDictionary)((PdfReference)image.Elements.GetArray("/ColorSpace")!.Elements[3]).Value).Stream.Value;
        Assert.True(image.Stream.TryUncompress());
        var bits = image.Stream.Value;
        using var raster = new Image<Rgba32>(width, height);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                byte level = palette[3 * ((bits[y * ((width + 7) / 8) + x / 8] >> (7 - x % 8)) & 1)];
                raster[x, y] = new Rgba32(level, level, level);
            }
        }

        Assert.Equal(Payload, Decode(raster));
        Assert.False(image.Elements.GetBoolean("/Interpolate"));
        // 100 mm is 283.46 points, centred on the page.
        Assert.Contains("283.46", ContentText(document.Pages[0]));
    }

    private static string ContentText(PdfPage page)
    {
        return string.Concat(page.Contents.Elements.Select(item =>
        {
            var stream = ((PdfDictionary)((PdfReference)item).Value).Stream;
            stream.TryUncompress();
            return System.Text.Encoding.ASCII.GetString(stream.Value);
        }));
    }

    [Fact]
    public void Svg_KeepsModuleSizeTranslucentColourAndLogo()
    {
        var svg = XDocument.Parse(_qr.GenerateSvg(Payload, "M", 4, "#80FF0000", "#FFFFFF", new LogoSettings { UseLogo = true }));

        using var data = new QRCodeGenerator().CreateQrCode(Payload, QRCodeGenerator.ECCLevel.M);
        XNamespace ns = "http://www.w3.org/2000/svg";
        Assert.Equal((data.ModuleMatrix.Count * 4).ToString(), svg.Root!.Attribute("width")!.Value);
        // SVG reads eight hex digits as red, green, blue, alpha.
        Assert.Contains(svg.Root.Elements(ns + "path"), path => path.Attribute("fill")!.Value == "#FF000080");
        Assert.Single(svg.Root.Elements(ns + "image"));
    }

    [Fact]
    public void Png_KeepsTranslucentBackground()
    {
        using var image = Image.Load<Rgba32>(_qr.GeneratePngBytes(Payload, "M", 10, "#000000", "#80FFFFFF", new LogoSettings()));

        Assert.Equal(new Rgba32(255, 255, 255, 0x80), image[0, 0]);
    }

    [Fact]
    public void Png_DrawsCustomLogoInCentreOnBackgroundBorder()
    {
        var logoPath = Path.Combine(_folder.FullName, "red.png");
        using (var red = new Image<Rgba32>(50, 50, new Rgba32(255, 0, 0)))
        {
            red.SaveAsPng(logoPath);
        }

        var logo = new LogoSettings { UseLogo = true, LogoPath = logoPath, LogoSizePercent = 20, IconBorderWidth = 6 };
        using var image = Image.Load<Rgba32>(_qr.GeneratePngBytes(Payload, "H", 10, "#000000", "#FFFF00", logo));

        int centre = image.Width / 2;
        int half = image.Width * 20 / 100 / 2;
        Assert.Equal(new Rgba32(255, 0, 0), image[centre, centre]);
        Assert.Equal(new Rgba32(255, 0, 0), image[centre - half + 1, centre]);
        Assert.Equal(new Rgba32(255, 255, 0), image[centre - half - 3, centre]);
    }

    [Fact]
    public void Png_UsesBundledLogoWhenLogoPathNamesNoFile()
    {
        var logo = new LogoSettings { UseLogo = true, LogoPath = Path.Combine(_folder.FullName, "missing.png") };
        using var image = Image.Load<Rgba32>(_qr.GeneratePngBytes(Payload, "H", 10, "#000000", "#FFFF00", logo));

        // The bundled placeholder is blank white; the border around it takes the background colour.
        int centre = image.Width / 2;
        Assert.Equal(new Rgba32(255, 255, 255), image[centre, centre]);
        Assert.Equal(new Rgba32(255, 255, 0), image[centre - image.Width * logo.LogoSizePercent / 200 - 2, centre]);
    }

    [Fact]
    public void Json_RoundTripsPayloadAndSettings()
    {
        var logo = new LogoSettings { UseLogo = true, LogoPath = "/logos/a.png", LogoSizePercent = 25, IconBorderWidth = 3 };
        var data = _qr.ImportFromJson(_qr.ExportAsJson(Payload, "Q", 12, "#112233", "#80FFFFFF", logo));

        Assert.NotNull(data);
        Assert.Equal((Payload, "Q", 12, "#112233", "#80FFFFFF"), (data.Payload, data.ErrorCorrectionLevel, data.PixelsPerModule, data.ForegroundColor, data.BackgroundColor));
        Assert.Equal((true, "/logos/a.png", 25, 3), (data.LogoSettings!.UseLogo, data.LogoSettings.LogoPath, data.LogoSettings.LogoSizePercent, data.LogoSettings.IconBorderWidth));
    }

    [Theory]
    [InlineData("{\"Name\": \"not an export\"}")]
    [InlineData("plain text")]
    public void Json_ImportOfNoExportGivesNull(string text)
    {
        Assert.Null(_qr.ImportFromJson(text));
    }
}
