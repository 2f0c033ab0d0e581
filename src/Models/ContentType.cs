/*
 * The kinds of content the main window can turn into a QR code. MainViewModel validates the fields
 * of the selected kind and builds its payload from them.
 */
namespace cydetra.qr.Models;

/// <summary>
/// Content type chosen in the main window.
/// </summary>
public enum ContentType
{
    Url,
    TextUrl,
    Wifi,
    Email,
    Sms,
    Geo,
    VCard,
    PhoneNumber,
    WhatsAppMessage,
    Bookmark,
    CalendarEvent
}
