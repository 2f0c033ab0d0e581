/*
 * Drives the main QR window. It keeps one set of bindable fields per content type, checks the
 * fields of the selected type, turns them into a payload string and has QrService render either a
 * vector preview or PNG, SVG, PDF, WebP, TIFF, ICO or JSON output. Every input change re-queries
 * GenerateCommand's CanExecute, which runs validation again and publishes its message through
 * ValidationError. AppSettings and LogoSettings are the shared state that every render reads, and
 * changes to either redraw the preview. Initialize must run before RegisterMenuShortcuts, because
 * building the menu is what records the shortcuts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using net.melvavan.UI.Desktop.Controls; // CydetraMenu* types

using static QRCoder.PayloadGenerator;

using cydetra.qr.Models;
using cydetra.qr.Services;
using cydetra.qr.Views;

namespace cydetra.qr.ViewModels;

/// <summary>
/// Main view model for the QR Code Generator application.
/// Handles content type selection, validation, generation, preview, import/export and notifications.
/// </summary>
public partial class MainViewModel : ObservableObject
{
    #region section: fields, properties and constructors

        /// <summary>
        /// Number of seconds a status message stays visible before StatusTimer_Tick hides it.
        /// ShowStatus converts it with TimeSpan.FromSeconds, so 2.5 means two and a half seconds.
        /// </summary>
        private const double TimerInterval = 2.5;

        /// <summary>
        /// Every render goes through this service: the preview drawing, the image bytes, SVG, PDF
        /// and the JSON export and import.
        /// </summary>
        private readonly QrService _qr;
        /// <summary>
        /// Loads AppSettings once in the constructor. ApplyAndSaveSettings, SaveSettings and
        /// ApplyLanguage each write it back.
        /// </summary>
        private readonly SettingsService _settingsSvc;
        /// <summary>
        /// CreateMenuItem fills this list while InitializeMenu runs, and RegisterMenuShortcuts
        /// turns it into window KeyBindings. It stays empty until the menu has been built.
        /// </summary>
        private readonly List<(ICommand Command, Key Key, ModifierKeys Modifiers)> _menuShortcuts = [];

        /// <summary>
        /// Decides which fields TryValidate checks and which payload BuildPayload produces, and its
        /// change hook re-queries GenerateCommand. It starts on Url, and the default UrlInput
        /// already passes the URL rule, so the first preview can be drawn straight away.
        /// </summary>
        [ObservableProperty]
        private ContentType selectedContentType = ContentType.Url;

        // Input fields for different content types
        [ObservableProperty]
        private string textInput = "";

        [ObservableProperty]
        private string wifiSsid = "";

        [ObservableProperty]
        private string wifiPassword = "";

        [ObservableProperty]
        private string wifiAuth = "WPA";

        [ObservableProperty]
        private bool wifiHidden;

        [ObservableProperty]
        private string emailTo = "";

        [ObservableProperty]
        private string emailSubject = "";

        [ObservableProperty]
        private string emailBody = "";

        [ObservableProperty]
        private string smsNumber = "";

        [ObservableProperty]
        private string smsMessage = "";

        /// <summary>
        /// Latitude and longitude are kept as text and handed to the geolocation payload as typed.
        /// Validation only requires both to be non-blank; neither is parsed as a number.
        /// </summary>
        [ObservableProperty]
        private string geoLat = "";

        [ObservableProperty]
        private string geoLon = "";

        /// <summary>
        /// All vCard fields feed ContactData in BuildPayload. Only first name, last name,
        /// organisation, phone and email take part in validation, so the rest, such as address
        /// parts, birthday, website and note, may stay empty.
        /// </summary>
        [ObservableProperty]
        private string vcardFirstName = "";

        [ObservableProperty]
        private string vcardLastName = "";

        [ObservableProperty]
        private string vcardNickname = "";

        [ObservableProperty]
        private string vcardOrg = "";

        [ObservableProperty]
        private string vcardOrgTitle = "";

        [ObservableProperty]
        private string vcardPhone = "";

        [ObservableProperty]
        private string vcardMobilePhone = "";

        [ObservableProperty]
        private string vcardWorkPhone = "";

        [ObservableProperty]
        private string vcardEmail = "";

        /// <summary>
        /// Null means no birthday. The value is passed to ContactData unchanged.
        /// </summary>
        [ObservableProperty]
        private DateTime? vcardBirthday;

        [ObservableProperty]
        private string vcardWebsite = "";

        [ObservableProperty]
        private string vcardStreet = "";

        [ObservableProperty]
        private string vcardHouseNumber = "";

        [ObservableProperty]
        private string vcardCity = "";

        [ObservableProperty]
        private string vcardZipCode = "";

        [ObservableProperty]
        private string vcardStateRegion = "";

        [ObservableProperty]
        private string vcardCountry = "";

        [ObservableProperty]
        private string vcardNote = "";

        [ObservableProperty]
        private string phoneNumber = "";

        /// <summary>
        /// Holds an absolute https address from the start. With the initial Url content type, the
        /// constructor's first validation therefore succeeds and Initialize can draw a preview at
        /// once.
        /// </summary>
        [ObservableProperty]
        private string urlInput = "https://www.qr-studio.example";

        [ObservableProperty]
        private string whatsAppNumber = "";

        [ObservableProperty]
        private string whatsAppMessage = "";

        /// <summary>
        /// Checked by the same http/https rule as UrlInput. The title is optional and never
        /// validated.
        /// </summary>
        [ObservableProperty]
        private string bookmarkUrl = "";

        [ObservableProperty]
        private string bookmarkTitle = "";

        [ObservableProperty]
        private string calendarSubject = "";

        [ObservableProperty]
        private string calendarDescription = "";

        [ObservableProperty]
        private string calendarLocation = "";

        /// <summary>
        /// The calendar defaults are read from the clock once, when the view model is built: the
        /// event starts now and ends one hour later. Both times are also written as HH:mm text for
        /// the time fields.
        /// </summary>
        [ObservableProperty]
        private DateTime? calendarStart = DateTime.Now;

        [ObservableProperty]
        private DateTime? calendarEnd = DateTime.Now.AddHours(1);

        /// <summary>
        /// Kept as free text and parsed by TryParseHm and ApplyTime. For example, 09:05 becomes 9
        /// hours 5 minutes added to midnight of the chosen date.
        /// </summary>
        [ObservableProperty]
        private string calendarStartTimeText = DateTime.Now.ToString("HH:mm");

        [ObservableProperty]
        private string calendarEndTimeText = DateTime.Now.AddHours(1).ToString("HH:mm");

        /// <summary>
        /// When true, the time texts are ignored: validation compares dates only, and ApplyTime
        /// returns midnight of each date.
        /// </summary>
        [ObservableProperty]
        private bool calendarAllDayEvent = false;

        /// <summary>
        /// Vector preview set by Generate. It is rendered without the logo settings, so the
        /// preview's logo is offered separately through LogoPreviewImage and the logo pass-through
        /// properties.
        /// </summary>
        [ObservableProperty]
        private DrawingImage qrPreview;

        /// <summary>
        /// Frozen bitmap of the custom or bundled logo, or null when neither could be loaded. Only
        /// UpdateLogoPreview assigns it.
        /// </summary>
        [ObservableProperty]
        private BitmapImage logoPreviewImage;

        /// <summary>
        /// CanGenerate writes this on every CanExecute query, and an empty string means the current
        /// input is valid. OnValidationErrorChanged keeps HasValidationError in step with it.
        /// </summary>
        [ObservableProperty]
        private string validationError = "";

        [ObservableProperty]
        private bool hasValidationError;

        /// <summary>
        /// ShowStatus sets StatusMessage and StatusVisible together, and StatusTimer_Tick and
        /// DismissStatus clear them together.
        /// </summary>
        [ObservableProperty]
        private string statusMessage = "";

        [ObservableProperty]
        private bool statusVisible;

        /// <summary>
        /// Timer for the message currently shown, or null once that message has expired or been
        /// dismissed. ShowStatus stops and replaces it, so only the newest message's countdown can
        /// hide the text.
        /// </summary>
        private DispatcherTimer _statusTimer;

        /// <summary>
        /// Loaded in the constructor and read by every render and export. Changing its colours
        /// redraws the preview when the input is valid.
        /// </summary>
        public AppSettings Settings { get; }
        /// <summary>
        /// Filled once by InitializeMenu with the File, Settings and Help menus, in that order.
        /// </summary>
        public ObservableCollection<CydetraMenuItem> TopMenu { get; } = [];

        // Logo settings
        public LogoSettings LogoSettings { get; } = new LogoSettings();

        // Check if logo should be visible in preview (delegated to LogoSettings)
        public bool IsLogoVisibleInPreview => LogoSettings.UseLogo;

        // Get effective logo size percent (always from LogoSettings)
        public int EffectiveLogoSizePercent => LogoSettings.LogoSizePercent;

        // Get effective icon border width (always from LogoSettings)
        public int EffectiveIconBorderWidth => LogoSettings.IconBorderWidth;

        // Lists
        public string[] EccLevels => ["L", "M", "Q", "H"];
        /// <summary>
        /// Expression-bodied, so every read returns a new array. The chosen code ends up in
        /// Settings.LanguageCode and App.ApplyLanguage.
        /// </summary>
        public string[] Languages => ["de", "en", "fr"];

        #nullable disable

            /// <summary>
            /// The container supplies both services. Settings is loaded before the handlers below
            /// are attached, so the values set while loading never trigger a regeneration.
            /// </summary>
            public MainViewModel(QrService qr, SettingsService settingsSvc)
            {
                _qr = qr;
                _settingsSvc = settingsSvc;

                Settings = _settingsSvc.Load();

                // Subscribe to settings changes to update preview when colors change
                Settings.PropertyChanged += (s, e) =>
                {
                    // The try/catch stops any failure in validation or rendering from leaving the
                    // settings object's PropertyChanged event. Unlike the logo handler below, this
                    // one redraws only when the input is valid, so a colour change never produces
                    // a status message for an incomplete form.
                    try
                    {
                        // When foreground or background colors change in settings, update QR preview
                        if (e.PropertyName == nameof(AppSettings.ForegroundHex) ||
                            e.PropertyName == nameof(AppSettings.BackgroundHex))
                        {
                            if (CanGenerate()) Generate();
                        }
                    }
                    catch { }
                };

                // Subscribe to logo settings changes to update preview when logo properties change
                LogoSettings.PropertyChanged += (s, e) =>
                {
                    // The try/catch keeps rendering errors inside the event. Generate runs here
                    // even when the input is invalid; in that case it only shows the validation
                    // message and leaves the previous preview in place.
                    try
                    {
                        // When logo-related properties change, update preview
                        if (e.PropertyName == nameof(LogoSettings.UseLogo) ||
                            e.PropertyName == nameof(LogoSettings.LogoSizePercent) ||
                            e.PropertyName == nameof(LogoSettings.IconBorderWidth))
                        {
                            // These pass-through properties read LogoSettings, which does not
                            // raise notifications for this view model. They are re-raised before
                            // the redraw so bindings pick up the new logo values.
                            OnPropertyChanged(nameof(IsLogoVisibleInPreview));
                            OnPropertyChanged(nameof(EffectiveLogoSizePercent));
                            OnPropertyChanged(nameof(EffectiveIconBorderWidth));
                            Generate();
                        }
                        else if (e.PropertyName == nameof(LogoSettings.LogoPath))
                        {
                            // A new path means the logo bitmap has to be reloaded before the
                            // redraw. A null path, or a path to a missing file, falls back to the
                            // bundled logo.
                            UpdateLogoPreview();
                            OnPropertyChanged(nameof(IsLogoVisibleInPreview));
                            OnPropertyChanged(nameof(EffectiveLogoSizePercent));
                            OnPropertyChanged(nameof(EffectiveIconBorderWidth));
                            Generate();
                        }
                    }
                    catch { }
                };

                // initial validation so buttons reflect state
                CanGenerate();
            }

        #endregion // fields, properties and constructors

        #region section: public methods

            /// <summary>
            /// Called once the window is ready. It draws the first preview, then builds the menu,
            /// which fills _menuShortcuts for RegisterMenuShortcuts, then loads the logo preview.
            /// Each extra call would append another set of menus and recorded shortcuts.
            /// </summary>
            public void Initialize()
            {
                // Generate initial preview once UI is ready so window shows immediately
                Generate();

                InitializeMenu();

                // Initialize logo preview
                UpdateLogoPreview();
            }

            /// <summary>
            /// Helper method to get the logo settings.
            /// </summary>
            private LogoSettings GetEffectiveLogoSettings()
            {
                // Every export and every ECC decision reads the logo options through this method,
                // so they all use the single LogoSettings instance that the logo settings window
                // edits through its DataContext.
                return LogoSettings;
            }

            /// <summary>
            /// Initializes the programmatic top-level menu with commands.
            /// </summary>
            private void InitializeMenu()
            {
                // Menu headers come from application resources so they follow the current
                // language. If Application.Current is null or a key is missing, the German
                // fallback text is used. The strings are copied once, so existing headers keep the
                // language that was active when the menu was built.
                string fileHeader = Application.Current?.TryFindResource("Menu_File") as string ?? "Datei";
                string generateHeader = Application.Current?.TryFindResource("Btn_Generate") as string ?? "Generieren";
                string logoSettingsHeader = Application.Current?.TryFindResource("Btn_LogoSettings") as string ?? "Logo-Einstellungen";
                string exportPngHeader = Application.Current?.TryFindResource("Btn_SavePng") as string ?? "Als PNG exportieren";
                string exportSvgHeader = Application.Current?.TryFindResource("Btn_SaveSvg") as string ?? "Als SVG exportieren";
                string exportPdfHeader = Application.Current?.TryFindResource("Btn_SavePdf") as string ?? "Als PDF exportieren";
                string exportWebPHeader = Application.Current?.TryFindResource("Btn_SaveWebP") as string ?? "Als WebP exportieren";
                string exportTiffHeader = Application.Current?.TryFindResource("Btn_SaveTiff") as string ?? "Als TIFF exportieren";
                string exportIcoHeader = Application.Current?.TryFindResource("Btn_SaveIco") as string ?? "Als ICO exportieren";
                string copyClipboardHeader = Application.Current?.TryFindResource("Btn_CopyClipboard") as string ?? "In die Zwischenablage kopieren";
                string exitHeader = Application.Current?.TryFindResource("Btn_Exit") as string ?? "Beenden";

                CydetraMenuItem fileMenu = CreateMenuItem(fileHeader);
                // Each entry that has a key registers a window shortcut. Gesture text such as
                // "Strg+G" is for display only; the real binding comes from the key and modifier
                // arguments.
                fileMenu.Items.Add(CreateMenuItem(generateHeader, GenerateCommand, "Strg+G", Key.G, ModifierKeys.Control));
                fileMenu.Items.Add(CreateMenuItem(logoSettingsHeader, OpenLogoSettingsCommand, "Strg+L", Key.L, ModifierKeys.Control));
                fileMenu.Items.Add(new CydetraMenuSeparator());
                fileMenu.Items.Add(CreateMenuItem(exportPngHeader, SavePngCommand, "Strg+Shift+P", Key.P, ModifierKeys.Control | ModifierKeys.Shift));
                fileMenu.Items.Add(CreateMenuItem(exportSvgHeader, SaveSvgCommand, "Strg+Shift+S", Key.S, ModifierKeys.Control | ModifierKeys.Shift));
                fileMenu.Items.Add(CreateMenuItem(exportPdfHeader, SavePdfCommand, "Strg+Shift+D", Key.D, ModifierKeys.Control | ModifierKeys.Shift));
                fileMenu.Items.Add(CreateMenuItem(exportWebPHeader, SaveWebPCommand, "Strg+Shift+W", Key.W, ModifierKeys.Control | ModifierKeys.Shift));
                fileMenu.Items.Add(CreateMenuItem(exportTiffHeader, SaveTiffCommand, "Strg+Shift+T", Key.T, ModifierKeys.Control | ModifierKeys.Shift));
                fileMenu.Items.Add(CreateMenuItem(exportIcoHeader, SaveIcoCommand, "Strg+Shift+I", Key.I, ModifierKeys.Control | ModifierKeys.Shift));
                fileMenu.Items.Add(new CydetraMenuSeparator());
                fileMenu.Items.Add(CreateMenuItem(copyClipboardHeader, CopyToClipboardCommand, "Strg+C", Key.C, ModifierKeys.Control));
                fileMenu.Items.Add(new CydetraMenuSeparator());
                // Exit asks for confirmation first. Alt+F4 is recorded as a KeyBinding for this
                // command, and the dialog's fallback texts are English rather than German.
                fileMenu.Items.Add(CreateMenuItem(exitHeader, new RelayCommand(() =>
                    {
                        Application app = Application.Current;

                        // Confirmation button texts from resources
                        string title = app?.TryFindResource("Msg_ConfirmExit_Title") as string ?? "Exit";
                        string msg = app?.TryFindResource("Msg_ConfirmExit_Text") as string ?? "Do you really want to exit the application?";

                        var confirm = MessageBox.Show(msg,
                                                      title,
                                                      MessageBoxButton.YesNo,
                                                      MessageBoxImage.Question);
                        // Only a Yes answer shuts the application down; No leaves it running.
                        if (confirm == MessageBoxResult.Yes) Application.Current.Shutdown();
                    }),
                    "Alt+F4",
                    Key.F4,
                    ModifierKeys.Alt));

                // The Settings menu holds JSON import and export of the generation settings, plus
                // the general settings window.
                string settingsHeader = Application.Current?.TryFindResource("Menu_Settings") as string ?? "Einstellungen";
                string importJsonHeader = Application.Current?.TryFindResource("Btn_ImportJson") as string ?? "Einstellungen aus JSON importieren";
                string exportJsonHeader = Application.Current?.TryFindResource("Btn_ExportJson") as string ?? "Einstellungen als JSON exportieren";
                string settingsBtnHeader = Application.Current?.TryFindResource("Btn_Settings") as string ?? "Einstellungen";

                CydetraMenuItem settingsMenu = CreateMenuItem(settingsHeader);
                settingsMenu.Items.Add(CreateMenuItem(importJsonHeader, ImportJsonCommand, "Strg+O", Key.O, ModifierKeys.Control));
                settingsMenu.Items.Add(CreateMenuItem(exportJsonHeader, ExportJsonCommand, "Strg+E", Key.E, ModifierKeys.Control));
                settingsMenu.Items.Add(new CydetraMenuSeparator());
                settingsMenu.Items.Add(CreateMenuItem(settingsBtnHeader, new RelayCommand(() =>
                {
                    // Modal, and owned by the main window, so the window stays in front of its
                    // owner while open.
                    var win = new SettingsWindow();
                    win.Owner = Application.Current.MainWindow;
                    win.ShowDialog();
                }), "Strg+,", Key.OemComma, ModifierKeys.Control));

                string helpHeader = Application.Current?.TryFindResource("Menu_Help") as string ?? "Hilfe";
                string aboutHeader = Application.Current?.TryFindResource("Btn_About") as string ?? "Über ...";
                string legalHeader = Application.Current?.TryFindResource("Btn_Legal") as string ?? "Legal";

                CydetraMenuItem helpMenu = CreateMenuItem(helpHeader);
                // The Legal entry has no key, so CreateMenuItem records no shortcut for it and it
                // is reachable only through the menu.
                helpMenu.Items.Add(CreateMenuItem(legalHeader, new RelayCommand(() => MainWindow.OpenLegalUrl())));
                helpMenu.Items.Add(new CydetraMenuSeparator());
                // F1 is passed without modifiers, so CreateMenuItem records it as
                // ModifierKeys.None.
                helpMenu.Items.Add(CreateMenuItem(aboutHeader, new RelayCommand(() =>
                {
                    var win = AboutWindowFactory.Create();
                    win.Owner = Application.Current.MainWindow;
                    win.ShowDialog();
                }), "F1", Key.F1));

                // The menus appear in the order they are added: File, Settings, Help.
                TopMenu.Add(fileMenu);
                TopMenu.Add(settingsMenu);
                TopMenu.Add(helpMenu);
            }

            /// <summary>
            /// Builds one menu entry. When both a command and a key are given, it also records the
            /// shortcut for RegisterMenuShortcuts. Calls with only a header create the top-level
            /// menus, which have no command. A missing modifier is stored as ModifierKeys.None; F1
            /// on its own is an example.
            /// </summary>
            private CydetraMenuItem CreateMenuItem(string header, ICommand command = null, string inputGestureText = null, Key? key = null, ModifierKeys? modifierKeys = null)
            {
                // Register keyboard shortcuts if provided
                if (command != null && key.HasValue)
                {
                    _menuShortcuts.Add((command, key.Value, modifierKeys ?? ModifierKeys.None));
                }

                return new CydetraMenuItem
                {
                    Header = header,
                    Command = command,
                    InputGestureText = inputGestureText
                };
            }

            /// <summary>
            /// Registers keyboard shortcuts for menu commands on the specified window.
            /// Should be called after the window is initialized.
            /// </summary>
            public void RegisterMenuShortcuts(Window window)
            {
                // Adds one KeyBinding per recorded shortcut. Before Initialize has built the menu
                // the list is empty and nothing is bound, and a second call binds every key again.
                foreach (var (command, key, modifiers) in _menuShortcuts)
                {
                    window.InputBindings.Add(new KeyBinding(command, key, modifiers));
                }
            }

            /// <summary>
            /// Applies current settings to the UI and saves them to file.
            /// Does not close the window.
            /// </summary>
            public void ApplyAndSaveSettings()
            {
                // The order is: save, switch language resources, re-query CanExecute, then redraw.
                // The saved file therefore holds the values now in effect. Generate checks the
                // input itself, so an invalid form gives a status message rather than a preview.
                _settingsSvc.Save(Settings);
                App.ApplyLanguage(Settings.LanguageCode);
                // ensure command states reflect applied settings immediately
                GenerateCommand.NotifyCanExecuteChanged();
                // regenerate preview if input valid
                Generate();
            }

            /// <summary>
            /// Saves current settings to file without applying changes or closing.
            /// </summary>
            public void SaveSettings()
            {
                // Writes the settings only: no language switch, no command re-query and no redraw.
                _settingsSvc.Save(Settings);
            }

        #endregion // public methods

        #region section: command impls

            /// <summary>
            /// CanGenerate gates the command, but the property handlers, Initialize and
            /// ApplyAndSaveSettings call Generate directly, so it has to run validation again
            /// itself.
            /// </summary>
            [RelayCommand(CanExecute = "CanGenerate")]
            public void Generate()
            {
                // Invalid input leaves the previous preview as it is and shows the reason as a
                // status message. The generic fallback text appears only if validation fails
                // without supplying a message.
                if (!TryValidate(out string error))
                {
                    string msg = error ?? (Application.Current?.TryFindResource("Msg_InvalidInput") as string ?? "Invalid input");
                    ShowStatus(msg);
                    return;
                }

                // The preview uses the effective ECC level. Turning the logo on can therefore
                // raise the level to Q here, even though no logo is passed to the preview render.
                var previewPayload = BuildPayload();
                string effectiveEcc = GetEffectiveEccLevel();

                QrPreview = _qr.GenerateXaml(previewPayload,
                                             effectiveEcc,
                                             Settings.PixelsPerModule,
                                             Settings.ForegroundHex,
                                             Settings.BackgroundHex);

                // Notify UI about logo setting changes
                OnPropertyChanged(nameof(IsLogoVisibleInPreview));
                OnPropertyChanged(nameof(EffectiveLogoSizePercent));
                OnPropertyChanged(nameof(EffectiveIconBorderWidth));
            }

            /// <summary>
            /// A logo covers part of the symbol, so while UseLogo is on the levels L and M are
            /// raised to Q, and Q and H are kept. For example, EccLevel M with UseLogo true gives
            /// Q, while L with UseLogo false stays L. Settings.EccLevel itself is never changed.
            /// </summary>
            private string GetEffectiveEccLevel()
            {
                var logoSettings = GetEffectiveLogoSettings();
                if (logoSettings.UseLogo && (Settings.EccLevel == "L" || Settings.EccLevel == "M")) return "Q";
                return Settings.EccLevel;
            }

            /// <summary>
            /// This is GenerateCommand's CanExecute handler. Besides returning the result, it
            /// stores the message in ValidationError, or an empty string when the input is valid,
            /// so every CanExecute re-query also refreshes the error the UI shows.
            /// </summary>
            private bool CanGenerate()
            {
                bool ok = TryValidate(out var err);
                ValidationError = err ?? string.Empty;
                return ok;
            }

            /// <summary>
            /// Checks only the fields of the selected content type and stops at the first rule that
            /// fails. It returns that rule's localized message, or the German fallback when the
            /// resource is missing. Content types the switch does not list are always valid, and
            /// errorMessage stays null on success.
            /// </summary>
            private bool TryValidate(out string errorMessage)
            {
                errorMessage = null;

                // localized validation messages
                var app = Application.Current;

                // Phone rule: after trimming, an optional leading plus followed by at least three
                // characters, each a digit, whitespace, hyphen or parenthesis. For example, "+12
                // (34) 567" passes, while "12" and "12a45" fail.
                bool IsValidPhone(string s)
                {
                    if (string.IsNullOrWhiteSpace(s)) return false;
                    // Very lenient: optional leading '+' and 3+ digits/punctuation
                    return Regex.IsMatch(s.Trim(), @"^\+?[0-9\s\-\(\)]{3,}$");
                }

                // URL rule: after trimming, the text must parse as an absolute URI whose scheme is
                // http or https. A bare host name with no scheme fails, and so does an absolute
                // ftp address.
                bool IsValidUrl(string s)
                {
                    if (string.IsNullOrWhiteSpace(s)) return false;
                    return Uri.TryCreate(s.Trim(), UriKind.Absolute, out Uri u) && (u.Scheme == Uri.UriSchemeHttp || u.Scheme == Uri.UriSchemeHttps);
                }

                switch (SelectedContentType)
                {
                    // Plain text, SSID and e-mail recipient are checked only for being non-blank;
                    // their content is not checked any further.
                    case ContentType.TextUrl:
                        if (string.IsNullOrWhiteSpace(TextInput)) { errorMessage = app?.TryFindResource("Msg_InvalidText") as string ?? "Ungültige Eingabe"; return false; }
                        break;

                    case ContentType.Wifi:
                        if (string.IsNullOrWhiteSpace(WifiSsid)) { errorMessage = app?.TryFindResource("Msg_InvalidWifiSsid") as string ?? "Ungültige SSID"; return false; }
                        break;

                    case ContentType.Email:
                        if (string.IsNullOrWhiteSpace(EmailTo)) { errorMessage = app?.TryFindResource("Msg_InvalidEmail") as string ?? "Ungültige E-Mail-Adresse"; return false; }
                        break;
                    case ContentType.Sms:
                        // SMS, phone number and WhatsApp share IsValidPhone. The SMS message may
                        // be empty.
                        if (!IsValidPhone(SmsNumber)) { errorMessage = app?.TryFindResource("Msg_InvalidPhone") as string ?? "Ungültige Telefonnummer"; return false; }
                        break;
                    case ContentType.Geo:
                        if (string.IsNullOrWhiteSpace(GeoLat) || string.IsNullOrWhiteSpace(GeoLon)) { errorMessage = app?.TryFindResource("Msg_InvalidGeo") as string ?? "Ungültige Geokoordinaten"; return false; }
                        break;
                    case ContentType.VCard:
                        // Require at least one of first name, last name, organization, phone or email
                        if (string.IsNullOrWhiteSpace(VcardFirstName) && string.IsNullOrWhiteSpace(VcardLastName) && string.IsNullOrWhiteSpace(VcardOrg) && string.IsNullOrWhiteSpace(VcardPhone) && string.IsNullOrWhiteSpace(VcardEmail))
                        { errorMessage = app?.TryFindResource("Msg_InvalidVCard") as string ?? "Ungültige vCard-Daten"; return false; }
                        break;
                    case ContentType.PhoneNumber:
                        if (!IsValidPhone(PhoneNumber)) { errorMessage = app?.TryFindResource("Msg_InvalidPhone") as string ?? "Ungültige Telefonnummer"; return false; }
                        break;
                    case ContentType.Url:
                        if (!IsValidUrl(UrlInput)) { errorMessage = app?.TryFindResource("Msg_InvalidUrl") as string ?? "Ungültige URL"; return false; }
                        break;

                    // The number is checked before the message, so when both are wrong only the
                    // number error is reported.
                    case ContentType.WhatsAppMessage:
                        if (!IsValidPhone(WhatsAppNumber)) { errorMessage = app?.TryFindResource("Msg_InvalidWhatsApp") as string ?? "Ungültige WhatsApp-Nummer"; return false; }
                        if (string.IsNullOrWhiteSpace(WhatsAppMessage)) { errorMessage = app?.TryFindResource("Msg_InvalidWhatsAppMessage") as string ?? "WhatsApp-Nachricht darf nicht leer sein"; return false; }
                        break;

                    case ContentType.Bookmark:
                        if (!IsValidUrl(BookmarkUrl)) { errorMessage = app?.TryFindResource("Msg_InvalidBookmark") as string ?? "Ungültige Lesezeichen-URL"; return false; }
                        break;

                    // Calendar checks run in this order: subject, then both dates present, then
                    // the range. Start equal to end is allowed. For example, the same day with
                    // 10:00 and 09:30 puts the start after the end and fails.
                    case ContentType.CalendarEvent:
                        if (string.IsNullOrWhiteSpace(CalendarSubject)) { errorMessage = app?.TryFindResource("Msg_InvalidCalendarSubject") as string ?? "Kalender‑Eintrag benötigt ein Subject"; return false; }
                        if (!CalendarStart.HasValue || !CalendarEnd.HasValue) { errorMessage = app?.TryFindResource("Msg_InvalidCalendarDates") as string ?? "Start- und Enddatum erforderlich"; return false; }
                        if (!CalendarAllDayEvent)
                        {
                            // Both time texts must parse. TimeSpan.TryParse accepts more than
                            // HH:mm; a bare number such as "2", for example, is read as two days.
                            if (!TryParseHm(CalendarStartTimeText, out var startTime) || !TryParseHm(CalendarEndTimeText, out var endTime))
                            { errorMessage = app?.TryFindResource("Msg_InvalidCalendarTimes") as string ?? "Start- und Endzeit erforderlich"; return false; }
                            // Only the date part of each picker is kept, so the time of day comes
                            // from the text field alone, exactly as ApplyTime builds it for the
                            // payload.
                            var startDateTime = CalendarStart.Value.Date + startTime;
                            var endDateTime = CalendarEnd.Value.Date + endTime;
                            if (startDateTime > endDateTime) { errorMessage = app?.TryFindResource("Msg_InvalidCalendarRange") as string ?? "Start darf nicht nach Ende liegen"; return false; }
                        }
                        else
                        {
                            // All-day events compare dates only, so a start and end on the same
                            // day pass whatever the time texts contain.
                            if (CalendarStart.Value.Date > CalendarEnd.Value.Date)
                            { errorMessage = app?.TryFindResource("Msg_InvalidCalendarRange") as string ?? "Start darf nicht nach Ende liegen"; return false; }
                        }
                        break;
                }

                return true;
            }

            /// <summary>
            /// Shared time-text parser. Blank text fails; otherwise the trimmed text goes to
            /// TimeSpan.TryParse, and ts stays zero when parsing fails.
            /// </summary>
            internal static bool TryParseHm(string txt, out TimeSpan ts)
            {
                ts = default;
                if (string.IsNullOrWhiteSpace(txt)) return false;
                return TimeSpan.TryParse(txt.Trim(), out ts);
            }

            /// <summary>
            /// Builds the timestamp passed to the calendar payload. An all-day event, blank time
            /// text or text that cannot be parsed gives midnight of the date; otherwise the result
            /// is the date plus the parsed time. For example, "14:30" gives that date at 14:30, and
            /// "abc" gives that date at 00:00. The time of day on the incoming value is always
            /// dropped.
            /// </summary>
            internal static DateTime ApplyTime(DateTime date, string timeText, bool allDay)
            {
                if (allDay) return date.Date;
                if (string.IsNullOrWhiteSpace(timeText)) return date.Date;
                if (TimeSpan.TryParse(timeText.Trim(), out var ts)) return date.Date + ts;
                return date.Date;
            }

            /// <summary>
            /// Maps the selected content type to a QRCoder payload generator object, whose ToString
            /// yields the text to encode; plain text is used as typed. Validation is left to
            /// TryValidate, and content types with no case of their own fall back to the plain text
            /// input.
            /// </summary>
            private string BuildPayload()
            {
                // vCard data is produced as VCard3 with the default address order, and the
                // ContactData arguments are positional, so they must stay in constructor order.
                // The calendar dates fall back to the current time only when null, and after
                // successful validation neither is null.
                return SelectedContentType switch
                {
                    ContentType.TextUrl => TextInput,
                    ContentType.Wifi => new WiFi(WifiSsid, WifiPassword, Enum.Parse<WiFi.Authentication>(WifiAuth), WifiHidden).ToString(),
                    ContentType.Email => new Mail(EmailTo, EmailSubject, EmailBody).ToString(),
                    ContentType.Sms => new SMS(SmsNumber, SmsMessage).ToString(),
                    ContentType.Geo => new Geolocation(GeoLat, GeoLon, Geolocation.GeolocationEncoding.GEO).ToString(),
                    ContentType.VCard => new ContactData(ContactData.ContactOutputType.VCard3,
                                                             VcardFirstName,
                                                             VcardLastName,
                                                             VcardNickname,
                                                             VcardPhone,
                                                             VcardMobilePhone,
                                                             VcardWorkPhone,
                                                             VcardEmail,
                                                             VcardBirthday,
                                                             VcardWebsite,
                                                             VcardStreet,
                                                             VcardHouseNumber,
                                                             VcardCity,
                                                             VcardZipCode,
                                                             VcardCountry,
                                                             VcardNote,
                                                             VcardStateRegion,
                                                             ContactData.AddressOrder.Default,
                                                             VcardOrg,
                                                             VcardOrgTitle).ToString(),
                    ContentType.PhoneNumber => new PhoneNumber(PhoneNumber).ToString(),
                    ContentType.Url => new Url(UrlInput).ToString(),
                    ContentType.WhatsAppMessage => new WhatsAppMessage(WhatsAppNumber, WhatsAppMessage).ToString(),
                    ContentType.Bookmark => new Bookmark(BookmarkUrl, BookmarkTitle).ToString(),
                    ContentType.CalendarEvent => new CalendarEvent(CalendarSubject,
                                                                       CalendarDescription,
                                                                       CalendarLocation,
                                                                       ApplyTime(CalendarStart ?? DateTime.Now, CalendarStartTimeText, CalendarAllDayEvent),
                                                                       ApplyTime(CalendarEnd ?? DateTime.Now, CalendarEndTimeText, CalendarAllDayEvent),
                                                                       CalendarAllDayEvent,
                                                                       CalendarEvent.EventEncoding.Universal).ToString(),
                    _ => TextInput,
                };
            }

            /// <summary>
            /// All exports follow one pattern: ask for a target file, then build the payload,
            /// effective ECC level and logo settings afresh, so the file reflects the current
            /// fields rather than the last drawn preview. Cancelling the dialog writes nothing.
            /// Unlike the preview render, these calls receive the logo settings.
            /// </summary>
            [RelayCommand]
            public void SavePng()
            {
                var sfd = new Microsoft.Win32.SaveFileDialog { Filter = "PNG|*.png", FileName = "qrcode.png" };

                if (sfd.ShowDialog() == true)
                {
                    string payload = BuildPayload();
                    byte[] png = _qr.GeneratePngBytes(payload,
                                                      GetEffectiveEccLevel(),
                                                      Settings.PixelsPerModule,
                                                      Settings.ForegroundHex,
                                                      Settings.BackgroundHex,
                                                      GetEffectiveLogoSettings());

                    // File.WriteAllBytes replaces any existing file at the chosen path.
                    File.WriteAllBytes(sfd.FileName, png);
                }
            }

            [RelayCommand]
            public void SaveSvg()
            {
                var sfd = new Microsoft.Win32.SaveFileDialog { Filter = "SVG|*.svg", FileName = "qrcode.svg" };

                if (sfd.ShowDialog() == true)
                {
                    string payload = BuildPayload();
                    string svg = _qr.GenerateSvg(payload,
                                             GetEffectiveEccLevel(),
                                             Settings.PixelsPerModule,
                                             Settings.ForegroundHex,
                                             Settings.BackgroundHex,
                                             GetEffectiveLogoSettings());

                    // QrService returns the SVG as text, so it is written with File.WriteAllText.
                    File.WriteAllText(sfd.FileName, svg);
                }
            }

            [RelayCommand]
            public void SavePdf()
            {
                var sfd = new Microsoft.Win32.SaveFileDialog { Filter = "PDF|*.pdf", FileName = "qrcode.pdf" };

                if (sfd.ShowDialog() == true)
                {
                    string payload = BuildPayload();
                    byte[] pdf = _qr.GeneratePdf(payload,
                                             GetEffectiveEccLevel(),
                                             Settings.PixelsPerModule,
                                             Settings.ForegroundHex,
                                             Settings.BackgroundHex,
                                             GetEffectiveLogoSettings(),
                                             100);

                    File.WriteAllBytes(sfd.FileName, pdf);
                }
            }

            [RelayCommand]
            public void SaveWebP()
            {
                var sfd = new Microsoft.Win32.SaveFileDialog { Filter = "WebP|*.webp", FileName = "qrcode.webp" };

                if (sfd.ShowDialog() == true)
                {
                    string payload = BuildPayload();
                    var webp = _qr.GenerateWebP(payload,
                                                GetEffectiveEccLevel(),
                                                Settings.PixelsPerModule,
                                                Settings.ForegroundHex,
                                                Settings.BackgroundHex,
                                                GetEffectiveLogoSettings());

                    File.WriteAllBytes(sfd.FileName, webp);
                }
            }

            [RelayCommand]
            public void SaveTiff()
            {
                // The filter accepts both .tif and .tiff; the suggested file name uses .tif.
                var sfd = new Microsoft.Win32.SaveFileDialog { Filter = "TIFF|*.tif;*.tiff", FileName = "qrcode.tif" };

                if (sfd.ShowDialog() == true)
                {
                    string payload = BuildPayload();
                    var tif = _qr.GenerateTiff(payload,
                                               GetEffectiveEccLevel(),
                                               Settings.PixelsPerModule,
                                               Settings.ForegroundHex,
                                               Settings.BackgroundHex,
                                               GetEffectiveLogoSettings());

                    File.WriteAllBytes(sfd.FileName, tif);
                }
            }
            [RelayCommand]
            public void SaveIco()
            {
                var sfd = new Microsoft.Win32.SaveFileDialog { Filter = "ICO|*.ico", FileName = "qrcode.ico" };

                if (sfd.ShowDialog() == true)
                {
                    string payload = BuildPayload();
                    byte[] ico = _qr.GenerateIco(payload,
                                                 GetEffectiveEccLevel(),
                                                 Settings.PixelsPerModule,
                                                 Settings.ForegroundHex,
                                                 Settings.BackgroundHex,
                                                 GetEffectiveLogoSettings());

                    File.WriteAllBytes(sfd.FileName, ico);
                }
            }

            [RelayCommand]
            public void ExportJson()
            {
                // Saves generation settings, not a picture: QrService serializes the payload,
                // effective ECC level, module size, colours and logo settings. The level written
                // is the effective one, so a file saved with the logo on and level M records Q.
                var sfd = new Microsoft.Win32.SaveFileDialog { Filter = "JSON|*.json", FileName = "qrcode-settings.json" };

                if (sfd.ShowDialog() == true)
                {
                    string payload = BuildPayload();
                    string json = _qr.ExportAsJson(payload,
                                               GetEffectiveEccLevel(),
                                               Settings.PixelsPerModule,
                                               Settings.ForegroundHex,
                                               Settings.BackgroundHex,
                                               GetEffectiveLogoSettings());

                    File.WriteAllText(sfd.FileName, json);
                }
            }

            [RelayCommand]
            public void ImportJson()
            {
                // Reads a file written by ExportJson. Assigning the imported colours and logo
                // values fires the constructor's handlers, so intermediate redraws may run before
                // the content type switches; the final ApplyAndSaveSettings call redraws with the
                // imported payload. Any later success message replaces a status message from those
                // redraws.
                Application app = Application.Current;
                string dlgTitle = app?.TryFindResource("Dlg_ImportJsonTitle") as string ?? "Import JSON Settings";

                var ofd = new Microsoft.Win32.OpenFileDialog { Filter = "JSON|*.json", Title = dlgTitle };

                if (ofd.ShowDialog() == true)
                {
                    try
                    {
                        var json = File.ReadAllText(ofd.FileName);
                        // A null result means the content could not be used. Any exception while
                        // reading or applying the values lands in the catch below, which shows the
                        // same failure message.
                        var data = _qr.ImportFromJson(json);

                        if (data is null)
                        {
                            string msg = app?.TryFindResource("Msg_ImportFailed") as string ?? "Import fehlgeschlagen";
                            ShowStatus(msg);
                            return;
                        }

                        // Apply imported settings to UI/settings
                        Settings.EccLevel = data.ErrorCorrectionLevel;
                        // Module size and colours are taken as imported. Each colour assignment
                        // fires the settings handler, which redraws when the current input is
                        // valid.
                        Settings.PixelsPerModule = data.PixelsPerModule;
                        Settings.ForegroundHex = data.ForegroundColor;
                        Settings.BackgroundHex = data.BackgroundColor;

                        if (data.LogoSettings is not null)
                        {
                            // Update the view model's LogoSettings instance
                            LogoSettings.UseLogo = data.LogoSettings.UseLogo;
                            // Setting LogoPath reloads the logo preview through the LogoSettings
                            // handler, and each of the other three values triggers a redraw as
                            // well.
                            LogoSettings.LogoPath = data.LogoSettings.LogoPath;
                            LogoSettings.LogoSizePercent = data.LogoSettings.LogoSizePercent;
                            LogoSettings.IconBorderWidth = data.LogoSettings.IconBorderWidth;
                        }

                        // Set generated payload as TextUrl input so preview/generation uses it
                        TextInput = data.Payload;
                        // The imported payload is already encoded text, so it is shown as plain
                        // text input instead of being split back into separate fields. TextInput
                        // is set first, so the content type change re-queries CanExecute with the
                        // text already in place.
                        SelectedContentType = ContentType.TextUrl;

                        // Persist settings and apply
                        ApplyAndSaveSettings();
                        string successMsg = app?.TryFindResource("Msg_ImportSuccess") as string ?? "Einstellungen erfolgreich importiert";
                        ShowStatus(successMsg);
                    }
                    catch
                    {
                        string msg = app?.TryFindResource("Msg_ImportFailed") as string ?? "Import fehlgeschlagen";
                        ShowStatus(msg);
                    }
                }
            }

            /// <summary>
            /// Switches the language from the UI: it stores the code, saves the settings and
            /// applies the resources. The preview is not redrawn, and menu headers built earlier
            /// keep their text.
            /// </summary>
            [RelayCommand]
            public void ApplyLanguage(string lang)
            {
                Settings.LanguageCode = lang;
                _settingsSvc.Save(Settings);
                App.ApplyLanguage(lang);
            }

            [RelayCommand]
            public void CopyToClipboard()
            {
                // Renders PNG bytes from the same inputs as SavePng and puts them on the clipboard
                // as a bitmap. OnLoad decodes the whole image during EndInit, so the MemoryStream
                // can be disposed straight afterwards, and Freeze makes the bitmap immutable. Any
                // failure, including clipboard access, shows the failure message instead.
                try
                {
                    string payload = BuildPayload();
                    byte[] png = _qr.GeneratePngBytes(payload,
                                                      GetEffectiveEccLevel(),
                                                      Settings.PixelsPerModule,
                                                      Settings.ForegroundHex,
                                                      Settings.BackgroundHex,
                                                      GetEffectiveLogoSettings());
                    using (var ms = new MemoryStream(png))
                    {
                        var bmp = new BitmapImage();
                        bmp.BeginInit();
                        bmp.CacheOption = BitmapCacheOption.OnLoad;
                        bmp.StreamSource = ms;
                        bmp.EndInit();
                        bmp.Freeze();
                        Clipboard.SetImage(bmp);

                        string msg = Application.Current?.TryFindResource("Msg_CopiedToClipboard") as string ?? "Copied to clipboard";
                        ShowStatus(msg);
                    }
                }
                catch
                {
                    string msg = Application.Current?.TryFindResource("Msg_CopyFailed") as string ?? "Copy failed";
                    ShowStatus(msg);
                }
            }

            /// <summary>
            /// Shows a message for TimerInterval seconds. A second call while a message is showing
            /// replaces the text and restarts the full countdown, because the previous timer is
            /// stopped and a new one is created.
            /// </summary>
            private void ShowStatus(string message)
            {
                StatusMessage = message;
                StatusVisible = true;

                _statusTimer?.Stop();
                _statusTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(TimerInterval) };
                _statusTimer.Tick += StatusTimer_Tick;
                _statusTimer.Start();
            }

            /// <summary>
            /// Runs once: the timer stops itself and is released, then the message is hidden and
            /// cleared.
            /// </summary>
            private void StatusTimer_Tick(object sender, EventArgs e)
            {
                _statusTimer?.Stop();
                _statusTimer = null;
                StatusVisible = false;
                StatusMessage = string.Empty;
            }

            /// <summary>
            /// Does the same clearing as the timer tick, for a manual close. When nothing is shown
            /// it only resets values that are already empty.
            /// </summary>
            [RelayCommand]
            public void DismissStatus()
            {
                _statusTimer?.Stop();
                _statusTimer = null;
                StatusVisible = false;
                StatusMessage = string.Empty;
            }

            [RelayCommand]
            public void OpenLogoSettings()
            {
                // The window receives this view model as DataContext, so its bindings reach the
                // same LogoSettings and commands such as PickLogo and UseDefaultLogo. The call
                // blocks until the window closes.
                var win = new LogoSettingsWindow { Owner = Application.Current.MainWindow, DataContext = this };
                win.ShowDialog();
            }

            /// <summary>
            /// LogoPath changes only after a confirmed choice, which triggers the logo preview
            /// reload and a redraw. The filter limits the choice to PNG, JPEG and BMP files.
            /// </summary>
            [RelayCommand]
            public void PickLogo()
            {
                string dialogTitle = Application.Current?.TryFindResource("Dlg_PickLogoTitle") as string ?? "Select Logo";
                var ofd = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Image Files|*.png;*.jpg;*.jpeg;*.bmp",
                    Title = dialogTitle
                };

                if (ofd.ShowDialog() == true)
                {
                    LogoSettings.LogoPath = ofd.FileName;
                }
            }

            /// <summary>
            /// Clearing the path makes UpdateLogoPreview fall back to the logo packed into the
            /// application's resources.
            /// </summary>
            [RelayCommand]
            public void UseDefaultLogo()
            {
                LogoSettings.LogoPath = null;
            }

            /// <summary>
            /// Aktualisiert die Logo-Vorschau mit dem aktuellen Logo-Pfad oder dem Default-Logo.
            /// </summary>
            private void UpdateLogoPreview()
            {
                // Loads the custom logo when the path names an existing file; otherwise it loads
                // the logo.png resource packed into the application, and it sets LogoPreviewImage
                // to null when both fail. OnLoad reads the image fully at EndInit, so the file is
                // not held open, and Freeze makes the bitmap immutable. A custom file that cannot
                // be decoded falls through to the bundled logo.
                try
                {
                    var effectiveLogoPath = GetEffectiveLogoSettings().LogoPath;

                    // First try custom logo path if specified
                    if (!string.IsNullOrWhiteSpace(effectiveLogoPath) && File.Exists(effectiveLogoPath))
                    {
                        try
                        {
                            var bmp = new BitmapImage();
                            bmp.BeginInit();
                            bmp.CacheOption = BitmapCacheOption.OnLoad;
                            bmp.UriSource = new Uri(effectiveLogoPath, UriKind.Absolute);
                            bmp.EndInit();
                            bmp.Freeze();
                            LogoPreviewImage = bmp;
                            return;
                        }
                        catch { /* fall through to default */ }
                    }

                    // Fall back to default logo from embedded resources
                    try
                    {
                        // Pack URI pointing to Assets/logo.png, compiled into this application as
                        // a resource.
                        var uri = new Uri("pack://application:,,,/Assets/logo.png", UriKind.Absolute);
                        var bmp = new BitmapImage();
                        bmp.BeginInit();
                        bmp.CacheOption = BitmapCacheOption.OnLoad;
                        bmp.UriSource = uri;
                        bmp.EndInit();
                        bmp.Freeze();
                        LogoPreviewImage = bmp;
                    }
                    catch
                    {
                        LogoPreviewImage = null;
                    }
                }
                catch
                {
                    LogoPreviewImage = null;
                }
            }

        #endregion // command impls

        #region section: partial methods

            // Hook into SelectedContentType change to refresh generate command availability
            partial void OnSelectedContentTypeChanged(ContentType value) => GenerateCommand?.NotifyCanExecuteChanged();

            // Trigger validation updates when fields change
            partial void OnTextInputChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            /// <summary>
            /// Each field change re-queries GenerateCommand's CanExecute, which reruns CanGenerate
            /// and refreshes ValidationError. Some hooks, such as those for the Wi-Fi password or
            /// e-mail subject, watch fields no rule checks, so for them the re-query only confirms
            /// the existing state.
            /// </summary>
            partial void OnWifiSsidChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnWifiPasswordChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnWifiAuthChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnWifiHiddenChanged(bool value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnEmailToChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnEmailSubjectChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnEmailBodyChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnSmsNumberChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnSmsMessageChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnGeoLatChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnGeoLonChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnVcardFirstNameChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnVcardLastNameChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnVcardNicknameChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnVcardOrgChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnVcardPhoneChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnVcardEmailChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnPhoneNumberChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnUrlInputChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();

            partial void OnWhatsAppNumberChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnWhatsAppMessageChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnBookmarkUrlChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnBookmarkTitleChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnCalendarSubjectChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnCalendarDescriptionChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnCalendarLocationChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            /// <summary>
            /// Date and time changes check the calendar range again straight away, so setting the
            /// start after the end immediately marks GenerateCommand as not executable.
            /// </summary>
            partial void OnCalendarStartChanged(DateTime? value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnCalendarEndChanged(DateTime? value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnCalendarStartTimeTextChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnCalendarEndTimeTextChanged(string value) => GenerateCommand?.NotifyCanExecuteChanged();
            partial void OnCalendarAllDayEventChanged(bool value) => GenerateCommand?.NotifyCanExecuteChanged();

            /// <summary>
            /// Derives HasValidationError from the message, so whitespace-only text counts as no
            /// error. CanGenerate writes the message itself.
            /// </summary>
            partial void OnValidationErrorChanged(string value)
            {
                HasValidationError = !string.IsNullOrWhiteSpace(value);
            }

        #endregion // partial methods
    }
