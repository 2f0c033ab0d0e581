/*
 * Boots the WPF application. It first registers the settings service, the QR service and the main
 * view model as singletons and loads the settings. On first run it asks for a language, then loads
 * the language and theme resource dictionaries and runs the licence-or-trial gate. Only after that
 * gate passes does it show the main window and start an update check in the background. Any
 * failure before the window appears shows an error box and shuts down. While the app runs,
 * unhandled exceptions are written to one text file in the temp folder and shown to the user. On
 * exit the view model's settings are saved again.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using License.Client;
using Microsoft.Extensions.DependencyInjection;
using cydetra.qr.Services;
using cydetra.qr.ViewModels;
using cydetra.qr.Views;
using cydetra.Update;

namespace cydetra.qr;

public partial class App : Application
{
    /// <summary>
    /// Stays null until OnStartup builds the provider, so OnExit checks it before use. It is static
    /// so other code can resolve the same singleton instances.
    /// </summary>
    public static IServiceProvider? Services { get; private set; } = null;
    private const string ManifestUrl = "https://update.melvavan.example/cydetra.qr/update.json";
    /// <summary>
    /// Computed once, by the static initializer. It is passed to the update check and shown by the
    /// about window.
    /// </summary>
    public static string CurrentVersion { get; } = GetCurrentVersion();

    private static string GetCurrentVersion()
    {
        var assembly = typeof(App).Assembly;
        var informationalVersion = assembly
            .GetCustomAttribute<AssemblyInformationalVersionAttribute>()
            ?.InformationalVersion;

        if(!string.IsNullOrWhiteSpace(informationalVersion))
        {
            var plusIndex = informationalVersion.IndexOf('+');
            return plusIndex < 0 ? informationalVersion : informationalVersion.Substring(0, plusIndex);
        }

        return assembly.GetName().Version?.ToString(3) ?? "0.0.0";
    }

    public App()
    {
        // Exceptions on any thread reach this handler, while the dispatcher handler below only
        // sees those raised on the UI thread.
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        DispatcherUnhandledException += App_DispatcherUnhandledException;
    }

    private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        var error = $"UNHANDLED DISPATCHER EXCEPTION:\n\n{e.Exception.Message}\n\nStack Trace:\n{e.Exception.StackTrace}\n\n" +
                    $"Inner Exception: {e.Exception.InnerException?.Message ?? "None"}\n\n" +
                    $"Inner Stack: {e.Exception.InnerException?.StackTrace ?? "None"}";
        var logPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cydetra_qr_error.txt");
        // Both handlers write to the same file name, so only the most recent exception is kept.
        System.IO.File.WriteAllText(logPath, error);

        MessageBox.Show(error + "\n\n\nError saved to:\n" + logPath, "Unhandled Exception", MessageBoxButton.OK, MessageBoxImage.Error);
        // Marking the exception handled stops WPF's default crash path. The app is then ended in
        // an orderly way through Shutdown instead of running on in an unknown state.
        e.Handled = true;
        Shutdown();
    }

    private void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is not always an Exception, which is why every field below has a
        // fallback text.
        var ex = e.ExceptionObject as Exception;
        var error = $"UNHANDLED DOMAIN EXCEPTION:\n\n{ex?.Message ?? "Unknown"}\n\nStack Trace:\n{ex?.StackTrace ?? "N/A"}\n\n" +
                    $"Inner Exception: {ex?.InnerException?.Message ?? "None"}\n\n" +
                    $"Inner Stack: {ex?.InnerException?.StackTrace ?? "None"}";
        var logPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cydetra_qr_error.txt");
        System.IO.File.WriteAllText(logPath, error);
        
        MessageBox.Show(error + "\n\n\nError saved to:\n" + logPath, "Fatal Domain Exception", MessageBoxButton.OK, MessageBoxImage.Error);
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        try
        {
            base.OnStartup(e);

            var serviceCollection = new ServiceCollection();
            serviceCollection.AddSingleton<SettingsService>();
            serviceCollection.AddSingleton<QrService>();
            serviceCollection.AddSingleton<MainViewModel>();
            // The provider must exist before any GetRequiredService call. Because the services are
            // singletons, OnExit later gets the same settings and view model instances.
            Services = serviceCollection.BuildServiceProvider();

            var settingsService = Services.GetRequiredService<SettingsService>();
            var settings = settingsService.Load();

            // The loaded settings object is edited and saved in place, so the language code chosen
            // here is also the one used for the licence config below.
            if (settingsService.IsFirstRun())
            {
                try 
                {
                    var dialog = new LanguageSelectionWindow();
                    if (dialog.ShowDialog() == true)
                    {
                        settings.LanguageCode = dialog.SelectedLanguageCode;
                        settingsService.Save(settings);
                    }
                    else
                    {
                        // Cancelling or closing the dialog still stores a language, "de", just as
                        // a picked code would be stored.
                        settings.LanguageCode = "de";
                        settingsService.Save(settings);
                    }
                }
                catch (Exception langEx)
                {
                    MessageBox.Show($"Error in language selection: {langEx.Message}\n\nStack: {langEx.StackTrace}", "Language Selection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    Shutdown();
                    return;
                }
            }

            // Both dictionaries have to be in place before any TryFindResource lookup below and
            // before windows are built, or their keys would fall back to defaults.
            ApplyLanguage(settings.LanguageCode);
            ApplyTheme();

            // --- CENTRAL LICENSE-MANAGER SETUP ---
            LicenseManagerConfig? licenseConfig = null;
            try 
            {
                licenseConfig = new LicenseManagerConfig(
                    appKey: "YOUR_APP_KEY",
                    apiKey: "YOUR_API_KEY",
                    productName: "melvavan.net",
                    languageCode: settings.LanguageCode,
                    licenseServerUrl: "https://operations.melvavan.example");

                // A false result ends the app before any main window exists. The 7 trial days
                // match TrialDays in the about window factory.
                if (!LicenseManager.EnsureLicensedOrTrial(licenseConfig, trialDays: 7))
                {
                    Shutdown();
                    return;
                }
            }
            catch (Exception licEx)
            {
                MessageBox.Show($"License check error: {licEx.Message}\n\nStack: {licEx.StackTrace}", "License Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return;
            }

            var viewModel = Services.GetRequiredService<MainViewModel>();
            // Initialize runs before the view model becomes the window's DataContext, so bindings
            // start out with initialized state.
            viewModel.Initialize();

            var mainWindow = new MainWindow
            {
                DataContext = viewModel
            };
            // The failure paths above return, so the config reaching this point is always set. The
            // main window gets the same instance the gate used.
            if(licenseConfig != null) 
            {
                mainWindow.config = licenseConfig;
            }

            // Setting MainWindow lets other code reach this window through
            // Application.Current.MainWindow, for example for the licence language and the status
            // refresh.
            MainWindow = mainWindow;
            mainWindow.Show();

            // These texts are read after ApplyLanguage, so they are localized. English fallbacks
            // cover keys that are missing.
            var updateMessage = Current?.TryFindResource("Update_Message") as string
                ?? "A new version is available. Do you want to open the update page?";
            var updateTitle = Current?.TryFindResource("Update_Title") as string
                ?? "Update Found";
            var yesButton = Current?.TryFindResource("Update_YesButton") as string
                ?? "Open now";
            var noButton = Current?.TryFindResource("Update_NoButton") as string
                ?? "Later";

            var updateOptions = new UpdateCheckOptions
            {
                PromptMessage = updateMessage,
                PromptTitle = updateTitle,
                UseCustomDialog = true,
                YesButtonText = yesButton,
                NoButtonText = noButton
            };

            // The task is discarded, so startup does not wait on the network check and nothing
            // here observes its result or exceptions.
            _ = SimpleUpdateChecker.CheckForUpdateAndPromptAsync(
                ManifestUrl,
                CurrentVersion,
                updateOptions);
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                $"CRITICAL ERROR during application startup:\n\n{ex.Message}\n\nStack Trace:\n{ex.StackTrace}\n\n" +
                $"Inner Exception: {ex.InnerException?.Message ?? "None"}",
                "Fatal Application Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
                
            Shutdown();
        }
    }

    /// <summary>
    /// The save is wrapped in an empty catch so that a failure while saving never blocks shutdown.
    /// It only runs when startup got far enough to build the services and the settings exist.
    /// </summary>
    protected override void OnExit(ExitEventArgs e)
    {
        base.OnExit(e);
        try
        {
            if (Services != null)
            {
                var settingsService = Services.GetService<SettingsService>();
                var viewModel = Services.GetService<MainViewModel>();
                if (settingsService != null && viewModel != null && viewModel.Settings != null)
                {
                    settingsService.Save(viewModel.Settings);
                }
            }
        }
        catch { }
    }

    /// <summary>
    /// Removes every merged dictionary whose source path contains "Resources/Lang/" and then
    /// appends Strings.{code}.xaml. Appending it last gives its keys priority over earlier
    /// dictionaries. Setting Source loads the file at once, so a code with no file throws, and the
    /// catch then repeats the removal and loads the "de" file.
    /// </summary>
    public static void ApplyLanguage(string langCode)
    {
        try
        {
            var application = Current;
            if (application?.Resources == null)
            {
                return;
            }

            // The loop runs backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = application.Resources.MergedDictionaries.Count - 1; i >= 0; i--)
            {
                var dict = application.Resources.MergedDictionaries[i];
                if (dict?.Source != null && !string.IsNullOrEmpty(dict.Source.OriginalString) && dict.Source.OriginalString.Contains("Resources/Lang/"))
                {
                    application.Resources.MergedDictionaries.RemoveAt(i);
                }
            }

            var uri = new Uri($"Resources/Lang/Strings.{langCode}.xaml", UriKind.Relative);
            application.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = uri });
        }
        catch
        {
            try
            {
                var application = Current;
                if (application?.Resources == null)
                {
                    return;
                }

                for (int i = application.Resources.MergedDictionaries.Count - 1; i >= 0; i--)
                {
                    var dict = application.Resources.MergedDictionaries[i];
                    if (dict?.Source != null && !string.IsNullOrEmpty(dict.Source.OriginalString) && dict.Source.OriginalString.Contains("Resources/Lang/"))
                    {
                        application.Resources.MergedDictionaries.RemoveAt(i);
                    }
                }
                var defaultUri = new Uri("Resources/Lang/Strings.de.xaml", UriKind.Relative);
                application.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = defaultUri });
            }
            catch { }
        }
    }

    /// <summary>
    /// Always loads the light theme after removing any theme dictionary. It is inserted at index 0
    /// so later dictionaries, including the language strings, win on duplicate keys. All errors are
    /// ignored.
    /// </summary>
    public static void ApplyTheme()
    {
        try
        {
            var application = Current;
            if (application?.Resources == null)
            {
                return;
            }

            for (int i = application.Resources.MergedDictionaries.Count - 1; i >= 0; i--)
            {
                var dict = application.Resources.MergedDictionaries[i];
                if (dict?.Source != null && !string.IsNullOrEmpty(dict.Source.OriginalString) && dict.Source.OriginalString.Contains("Resources/Themes/"))
                {
                    application.Resources.MergedDictionaries.RemoveAt(i);
                }
            }

            var uri = new Uri("Resources/Themes/Theme.Light.xaml", UriKind.Relative);
            application.Resources.MergedDictionaries.Insert(0, new ResourceDictionary { Source = uri });
        }
        catch { }
    }
}
