/*
 * Stand-in for the maker's licence client library (License.Client), which no registry serves.
 * LicenseManagerConfig carries the keys, language and server address of the licence calls;
 * LicenseInfo is the licence record that LicenseManager saves and loads as JSON.
 */
namespace License.Client;

/// <summary>
/// Settings for the licence calls: which application, which language and which licence server.
/// </summary>
public class LicenseManagerConfig
{
    /// <summary>
    /// Creates a config; <paramref name="productName"/> is accepted and not used.
    /// </summary>
    public LicenseManagerConfig(string appKey, string apiKey, string productName, string languageCode, string licenseServerUrl)
    {
        AppKey = appKey;
        ApiKey = apiKey;
        LanguageCode = languageCode;
        LicenseServerUrl = licenseServerUrl;
    }

    /// <summary>
    /// Creates a config whose <see cref="AppKey"/> is <paramref name="productKey"/>;
    /// <paramref name="trialStampName"/> and <paramref name="dataSubdirName"/> are accepted and not
    /// used. The optional <paramref name="apiKey"/> (empty when left out) also keeps this
    /// signature apart from the other constructor's five strings.
    /// </summary>
    public LicenseManagerConfig(string productKey, string trialStampName, string dataSubdirName, string defaultLang, string actionBaseUrl, string? apiKey = null)
        : this(productKey, apiKey ?? string.Empty, string.Empty, defaultLang, actionBaseUrl)
    {
    }

    /// <summary>Application key; it names the licence file and the trial stamp.</summary>
    public string AppKey { get; }

    /// <summary>Key for the licence server's API.</summary>
    public string ApiKey { get; }

    /// <summary>Language of the licence texts, for example "de" or "en".</summary>
    public string LanguageCode { get; }

    /// <summary>Address of the licence server.</summary>
    public string LicenseServerUrl { get; }
}

/// <summary>
/// A stored licence: holder, key and what the server last said about it.
/// </summary>
public class LicenseInfo
{
    /// <summary>E-mail address the licence was issued to.</summary>
    public string Email { get; set; } = string.Empty;

    /// <summary>The licence key.</summary>
    public string LicenseKey { get; set; } = string.Empty;

    /// <summary>First name of the holder.</summary>
    public string FirstName { get; set; } = string.Empty;

    /// <summary>Last name of the holder.</summary>
    public string LastName { get; set; } = string.Empty;

    /// <summary>Whether the server confirmed the licence.</summary>
    public bool IsValidOnline { get; set; }

    /// <summary>Whether the licence is activated.</summary>
    public bool IsActivated { get; set; }

    /// <summary>Activations used.</summary>
    public int ActivationCounter { get; set; }

    /// <summary>Activations allowed; -1 means no limit.</summary>
    public int MaxActivations { get; set; }
}
