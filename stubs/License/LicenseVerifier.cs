/*
 * Stand-in for the maker's licence client library (License.Client.Verifier), which no registry
 * serves. There is no licence server here, so it always refuses: VerifyLicense is never valid
 * and says why, and GetUserInfoAsync always fails.
 */
namespace License.Client.Verifier;

/// <summary>
/// Checks licence keys of one application.
/// </summary>
public class LicenseVerifier
{
    /// <summary>
    /// Creates a verifier for the application <paramref name="appKey"/>.
    /// </summary>
    public LicenseVerifier(string appKey)
    {
    }

    /// <summary>
    /// Checks a licence key. Never valid: there is no licence server here, as Message says.
    /// </summary>
    public LicenseVerificationResult VerifyLicense(string licenseKey, string email, bool checkOnline, string serverUrl, string apiKey)
    {
        return new LicenseVerificationResult(false, "The license could not be checked: no license server is available in this build.");
    }
}

/// <summary>
/// Outcome of <see cref="LicenseVerifier.VerifyLicense"/>.
/// </summary>
/// <param name="IsValid">Whether the licence is valid.</param>
/// <param name="Message">Why it was refused.</param>
/// <param name="IsValidOnline">Whether the server confirmed it.</param>
/// <param name="IsActivated">Whether it is activated.</param>
/// <param name="ActivationCounter">Activations used.</param>
/// <param name="MaxActivations">Activations allowed; -1 means no limit.</param>
public sealed record LicenseVerificationResult(bool IsValid, string? Message, bool IsValidOnline = false, bool IsActivated = false, int ActivationCounter = 0, int MaxActivations = 0);

/// <summary>
/// Client of the licence server.
/// </summary>
public sealed class LicenseOnlineVerifier : IDisposable
{
    /// <summary>
    /// Creates a client for the server at <paramref name="serverUrl"/>.
    /// </summary>
    public LicenseOnlineVerifier(string serverUrl, string apiKey)
    {
    }

    /// <summary>
    /// Gets the licence holder's name. Always fails: there is no licence server here.
    /// </summary>
    public Task<LicenseUserInfo> GetUserInfoAsync(string licenseKey)
    {
        return Task.FromException<LicenseUserInfo>(new InvalidOperationException("No license server is available in this build."));
    }

    /// <summary>
    /// Does nothing; the stand-in holds no connection.
    /// </summary>
    public void Dispose()
    {
    }
}

/// <summary>
/// Name of a licence holder.
/// </summary>
/// <param name="FirstName">First name.</param>
/// <param name="LastName">Last name.</param>
public sealed record LicenseUserInfo(string FirstName, string LastName);
