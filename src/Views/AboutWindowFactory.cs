/*
 * Builds the about dialog, filling it with localized texts, the version, the runtime description,
 * the third-party component list and the current licence status. It also hands the dialog
 * callbacks for entering a licence, deactivating it and opening links. Each Create call makes a
 * new licence config in the main window's language, and the enter and deactivate callbacks capture
 * that same config. T looks texts up in the application resources, falling back to the English
 * defaults, and F formats them with the current culture. After a licence is entered the status is
 * read again, while a successful deactivation closes the whole application.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using License.Client;
using License.Client.Verifier;
using net.melvavan.UI.Desktop.Dialogs;
using cydetra.qr.ViewModels;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using BitmapImage = System.Windows.Media.Imaging.BitmapImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using UriKind = System.UriKind;
using Window = System.Windows.Window;

namespace cydetra.qr.Views;

public static class AboutWindowFactory
{
    /// <summary>
    /// Kept equal to the trial length passed to the startup gate, so the days-left figure here
    /// matches what that gate enforces.
    /// </summary>
    private const int TrialDays = 7;

    public static CydetraAboutWindow Create()
    {
        var licenseConfig = CreateLicenseConfig();
        // WebsiteText and WebsiteUrl read the same key, so translating that key also changes the
        // link that gets opened.
        return new CydetraAboutWindow(new CydetraAboutWindowOptions
        {
            WindowTitle = T("Dlg_AboutTitle", "About..."),
            ApplicationName = T("AppTitle", "cydetra.qr"),
            VersionText = F("Lbl_Version", "Version {0}", App.CurrentVersion),
            Description = T("Lbl_AppDescription", "A professional QR code generator for Windows"),
            LicenseSectionTitle = T("Lbl_LicenseInformation", "License information"),
            CopyrightText = F("Lbl_Copyright", "© {0} Alex Sample", DateTime.Now.Year),
            CompanyText = T("Lbl_Company", "melvavan.net"),
            WebsiteText = T("Lbl_Website", "https://www.melvavan.example"),
            WebsiteUrl = T("Lbl_Website", "https://www.melvavan.example"),
            RuntimeText = RuntimeInformation.FrameworkDescription,
            ThirdPartySectionTitle = T("Lbl_ThirdPartyLibraries", "Third-party libraries"),
            ThirdPartyLicenseFormat = "License: {0}",
            OkButtonText = T("Btn_Ok", "OK"),
            DeactivateLicenseButtonText = T("Btn_Deaktivate", "Deactivate license"),
            EnterLicenseButtonText = T("Btn_EnterLicense", "Enter license"),
            BuyLicenseButtonText = T("Btn_BuyLicense", "Buy license"),
            Icon = new BitmapImage(new Uri("pack://application:,,,/cydetra.qr;component/Assets/AppLogo.png")),
            LicenseStatus = CreateLicenseStatus(licenseConfig),
            ThirdPartyComponents = new[]
            {
                new CydetraAboutThirdPartyComponent("PdfSharp", "6.2.4", "MIT", "https://www.nuget.org/packages/PdfSharp/6.2.4/license"),
                new CydetraAboutThirdPartyComponent("QRCoder", "1.7.0", "MIT", "https://github.com/codebude/QRCoder/blob/master/LICENSE.txt"),
                new CydetraAboutThirdPartyComponent("Microsoft.Extensions.DependencyInjection", "10.0.1", "MIT", "https://licenses.nuget.org/MIT"),
                new CydetraAboutThirdPartyComponent("CommunityToolkit.Mvvm", "8.4.0", "MIT", "https://github.com/CommunityToolkit/dotnet/blob/main/License.md"),
                new CydetraAboutThirdPartyComponent("SixLabors.ImageSharp", "2.1.13", "Apache-2.0", "https://github.com/SixLabors/ImageSharp/blob/main/LICENSE"),
            },
            EnterLicenseAsync = owner => EnterLicenseAsync(owner, licenseConfig),
            DeactivateLicenseAsync = owner => DeactivateLicenseAsync(owner, licenseConfig),
            OpenUriAsync = OpenUriAsync,
            ErrorHandler = (owner, exception) => ShowError(owner, exception.Message),
        });
    }

    private static LicenseManagerConfig CreateLicenseConfig()
    {
        return new LicenseManagerConfig(
            appKey: "YOUR_APP_KEY",
            apiKey: "YOUR_API_KEY",
            productName: "melvavan.net",
            languageCode: ResolveLicenseLanguage(),
            licenseServerUrl: "https://operations.melvavan.example");
    }

    /// <summary>
    /// Uses "de" when there is no main window yet or its DataContext is not the main view model.
    /// </summary>
    private static string ResolveLicenseLanguage()
    {
        return (Application.Current?.MainWindow?.DataContext as MainViewModel)?.Settings.LanguageCode ?? "de";
    }

    /// <summary>
    /// The licensed view needs a stored licence and a true validity check; anything else falls
    /// through to the trial view. A MaxActivations of -1 is shown as "∞", and otherwise 2 of 3
    /// reads "Activations: 2 / 3". On the trial side, only DaysLeft 1 picks the singular key, so 3
    /// gives "3 days remaining" and 0 gives "0 days remaining".
    /// </summary>
    private static CydetraAboutLicenseStatus CreateLicenseStatus(LicenseManagerConfig config)
    {
        var license = LicenseManager.LoadLicense(config);
        if (license is not null && LicenseManager.valid(config))
        {
            return new CydetraAboutLicenseStatus(
                true,
                T("Lbl_LicenseStatus_Licensed", "Status: Licensed version"),
                null,
                F("Lbl_LicensedFor", "Licensed for: {0} {1}", license.FirstName, license.LastName),
                F("Lbl_Email_Value", "E-mail: {0}", license.Email),
                F("Lbl_Activations", "Activations: {0} / {1}", license.ActivationCounter, license.MaxActivations == -1 ? "∞" : license.MaxActivations));
        }

        // The trial state is evaluated at the current UTC time, using the same app key and trial
        // length as the gate.
        var trialState = new TrialGuard("YOUR_APP_KEY", TrialDays).GetStateUtc(DateTime.UtcNow);
        return new CydetraAboutLicenseStatus(
            false,
            T("Lbl_LicenseStatus_Trial", "Status: Unregistered trial version"),
            F(trialState.DaysLeft == 1 ? "Header_TrialDayRemaining" : "Header_TrialDaysRemaining", trialState.DaysLeft == 1 ? "{0} day remaining" : "{0} days remaining", trialState.DaysLeft),
            null,
            null,
            null);
    }

    /// <summary>
    /// Returns null when the dialog is cancelled, the licence is rejected or any step throws, and
    /// the dialog then keeps its old status. On success it returns a status freshly built from the
    /// saved licence.
    /// </summary>
    private static async Task<CydetraAboutLicenseStatus?> EnterLicenseAsync(Window owner, LicenseManagerConfig config)
    {
        try
        {
            var dialog = new LicenseDialog(config.LanguageCode) { Owner = owner };
            // A null dialog result counts as cancelled.
            if (!dialog.ShowDialog().GetValueOrDefault() || !dialog.Result.IsSubmitted)
            {
                return null;
            }

            var license = new LicenseInfo
            {
                Email = dialog.Result.Email?.Trim() ?? string.Empty,
                LicenseKey = dialog.Result.LicenseKey?.Trim() ?? string.Empty,
            };

            var verifier = new LicenseVerifier(config.AppKey);
            // The verifier call, including its online check, returns its result without awaiting.
            // It runs on a pool thread so the UI thread stays responsive while it works.
            var verifyResult = await Task.Run(() => verifier.VerifyLicense(
                license.LicenseKey,
                license.Email,
                checkOnline: true,
                serverUrl: config.LicenseServerUrl,
                apiKey: config.ApiKey));

            // The verifier's own message is preferred, and the localized text is only used when it
            // gives none.
            if (verifyResult is null || !verifyResult.IsValid)
            {
                MessageBox.Show(owner, verifyResult?.Message ?? T("Msg_InvalidLicense_Message", "The entered license is invalid."), T("Msg_InvalidLicense_Title", "Invalid license"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
            }

            license.IsValidOnline = verifyResult.IsValidOnline;
            license.IsActivated = verifyResult.IsActivated;
            license.ActivationCounter = verifyResult.ActivationCounter;
            license.MaxActivations = verifyResult.MaxActivations;
            // A failed name lookup does not stop activation. The names are left empty, so the
            // "Licensed for" line shows blanks.
            try
            {
                using var onlineVerifier = new LicenseOnlineVerifier(config.LicenseServerUrl, config.ApiKey);
                var userInfo = await onlineVerifier.GetUserInfoAsync(license.LicenseKey);
                license.FirstName = userInfo?.FirstName?.Trim() ?? string.Empty;
                license.LastName = userInfo?.LastName?.Trim() ?? string.Empty;
            }
            catch
            {
                license.FirstName = string.Empty;
                license.LastName = string.Empty;
            }

            // The licence is saved first, then the main window is refreshed and the status
            // rebuilt, so both reflect the new licence.
            LicenseManager.SaveLicense(config, license);
            if (Application.Current?.MainWindow is MainWindow mainWindow)
            {
                mainWindow.RefreshLicenseStatus();
            }
            MessageBox.Show(owner, T("Msg_LicenseActivated_Success", "The license was activated successfully."), T("Msg_LicenseActivated_SuccessTitle", "License activated"), MessageBoxButton.OK, MessageBoxImage.Information);
            return CreateLicenseStatus(config);
        }
        catch (Exception exception)
        {
            // This catch covers the whole flow, dialog included, and reports the error inside the
            // localized activation-failed message.
            ShowError(owner, F("Msg_LicenseError", "License activation failed: {0}", exception.Message));
            return null;
        }
    }

    /// <summary>
    /// Runs synchronously and wraps its answer in a completed task. It returns false when no
    /// licence is stored or the user does not confirm. A successful online deactivation shuts the
    /// application down immediately.
    /// </summary>
    private static Task<bool> DeactivateLicenseAsync(Window owner, LicenseManagerConfig config)
    {
        var license = LicenseManager.LoadLicense(config);
        if (license is null)
        {
            return Task.FromResult(false);
        }

        var result = MessageBox.Show(
            owner,
            T("Msg_DeactivateLicense_Warning", "Do you really want to deactivate this license?"),
            T("Msg_DeactivateLicense_Title", "Deactivate license"),
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning);

        if (result != MessageBoxResult.Yes)
        {
            return Task.FromResult(false);
        }

        var success = LicenseManager.DeactivateOnline(config, license.LicenseKey);
        if (success)
        {
            Application.Current?.Shutdown();
        }

        return Task.FromResult(success);
    }

    private static Task OpenUriAsync(Window owner, string uri)
    {
        try
        {
            // UseShellExecute must be true on .NET for a URL to open in its default handler. Any
            // failure is shown to the user and never rethrown.
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
        catch (Exception exception)
        {
            ShowError(owner, exception.Message);
        }

        return Task.CompletedTask;
    }

    private static void ShowError(Window owner, string details)
    {
        MessageBox.Show(
            owner,
            F("Msg_AboutError_Message", "The operation could not be completed. {0}", details),
            T("Msg_AboutError_Title", T("Msg_Error", "Error")),
            MessageBoxButton.OK,
            MessageBoxImage.Error);
    }

    private static string T(string key, string fallback)
    {
        // A missing key, or a resource that is not a string, yields the fallback.
        return Application.Current?.TryFindResource(key) as string ?? fallback;
    }

    private static string F(string key, string fallback, params object[] arguments)
    {
        // The format string may come from a translation. A placeholder index beyond the supplied
        // arguments makes string.Format throw a FormatException.
        return string.Format(CultureInfo.CurrentCulture, T(key, fallback), arguments);
    }
}
