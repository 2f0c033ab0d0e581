/*
 * What a JSON export holds: the encoded payload and the settings it was rendered with. QrService
 * writes it with ExportAsJson and reads it back with ImportFromJson.
 */
namespace cydetra.qr.Models;

/// <summary>
/// Contents of an exported JSON settings file. The required members must all be present for a
/// text to count as an export.
/// </summary>
public sealed class QrExportData
{
    /// <summary>
    /// The text encoded in the code.
    /// </summary>
    public required string Payload { get; init; }

    /// <summary>
    /// Error correction level: "L", "M", "Q" or "H".
    /// </summary>
    public required string ErrorCorrectionLevel { get; init; }

    /// <summary>
    /// Edge length of one module in pixels.
    /// </summary>
    public required int PixelsPerModule { get; init; }

    /// <summary>
    /// Colour of the dark modules.
    /// </summary>
    public required string ForegroundColor { get; init; }

    /// <summary>
    /// Colour of the light modules.
    /// </summary>
    public required string BackgroundColor { get; init; }

    /// <summary>
    /// Logo options, or null when the export has none.
    /// </summary>
    public LogoSettings? LogoSettings { get; init; }
}
