/*
 * Holds the main window's shared state and wires it up in the constructor. The constructor stores
 * the auth and startup arguments, builds the XAML tree and applies the current language. It then
 * attaches handlers to window events, timers and external services, and binds the list boxes to
 * observable collections. The rest of the file handles the login form, the language toggle,
 * opening links and copying to the clipboard, when the diagnostics dialog may run, and the VLAN
 * ban list and busy-step display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Models;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Always hides the ban panel. It then shows the lobby panel when a request is queued, and
        /// the browse panel otherwise.
        /// </summary>
        private void UpdateVlanPanelVisibility(object? sender, RoutedEventArgs e)
        {
            VlanBanPanel.Visibility = Visibility.Collapsed;
            if (queuedRequest != null)
            {
                VlanLobbyPanel.Visibility = Visibility.Visible;
                return;
            }

            VlanBrowsePanel.Visibility = Visibility.Visible;
        }

        private void OnBanSearchTextChanged(object? sender, TextChangedEventArgs e)
        {
            // Text changes that happen before the window has loaded are ignored, so the list is
            // not rebuilt during initialization.
            if (base.IsLoaded)
            {
                RefreshVlanBanList();
            }
        }

        /// <summary>
        /// Rebuilds the whole ban list each time it runs. Entries are filtered by a
        /// case-insensitive username substring, with a null username treated as empty. An empty
        /// search matches every entry, because every string contains the empty string.
        /// </summary>
        private void RefreshVlanBanList()
        {
            if (VlanBanList == null)
            {
                return;
            }

            string searchText = VlanBanSearchBox.Text.Trim();
            List<BanListEntry> list = BanEntries.Where(entry => (entry.Username ?? string.Empty).Contains(searchText, StringComparison.OrdinalIgnoreCase)).ToList();
            // The empty-state text is shown exactly when the filter leaves no entries.
            VlanBanEmptyText.Visibility = ((list.Count == 0) ? Visibility.Visible : Visibility.Collapsed);
            VlanBanList.Children.Clear();
            foreach (BanListEntry item in list)
            {
                Grid element = new Grid
                {
                    Height = 48.0
                };
                Grid grid = element;
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1.0, GridUnitType.Star)
                });
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = GridLength.Auto
                });
                StackPanel stackPanel = new StackPanel
                {
                    VerticalAlignment = VerticalAlignment.Center
                };
                StackPanel stackPanel2 = stackPanel;
                stackPanel2.Children.Add(new TextBlock
                {
                    Text = item.Username,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = Brushes.White,
                    FlowDirection = FlowDirection.LeftToRight,
                    HorizontalAlignment = HorizontalAlignment.Left
                });
                UIElementCollection children = stackPanel2.Children;
                TextBlock element2 = new TextBlock
                {
                    Text = item.CreatedAt.ToLocalTime().ToString(StringTable.BanDateFormat()),
                    FontSize = 10.5,
                    Margin = new Thickness(0.0, 2.0, 0.0, 0.0),
                    Foreground = (Brush)FindResource(StringTable.TextAt8657()),
                    FlowDirection = FlowDirection.LeftToRight,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                children.Add(element2);
                grid.Children.Add(stackPanel2);
                // Tag carries the entry's UserId, so the shared OnRemoveBanClick handler can tell
                // which row was clicked.
                Button button = new Button
                {
                    Content = Localizer.TranslateText(StringTable.UnbanText()),
                    Tag = item.UserId,
                    VerticalAlignment = VerticalAlignment.Center,
                    Style = (Style)VlanPage.FindResource(StringTable.BanButtonStyleKey())
                };
                button.Click += new RoutedEventHandler(this.OnRemoveBanClick);
                Grid.SetColumn(button, 1);
                grid.Children.Add(button);
                VlanBanList.Children.Add(new Border
                {
                    BorderBrush = (Brush)FindResource(StringTable.TextAt8526()),
                    BorderThickness = new Thickness(0.0, 1.0, 0.0, 0.0),
                    Child = grid
                });
            }
        }

        /// <summary>
        /// Shows three progress steps. Steps before the current stage get a check mark, the current
        /// step a filled dot, and later steps a hollow dot. Example: stage "session" is index 1,
        /// giving ✓, ●, ○. An unknown stage gives index -1, so every step is hollow and muted.
        /// </summary>
        private void BuildBusySteps(string stage, bool isReconnect)
        {
            string[] keys = { "access", "session", StringTable.Fk() };
            // Only the middle label depends on isReconnect. Each label goes through Localizer
            // before it is shown.
            string[] texts = { "Checking access", isReconnect ? "Reconnecting to the lobby" : "Opening the lobby session", "Starting the LAN tunnel" };
            var current = Array.IndexOf(keys, stage);
            VlanBusySteps.Children.Clear();
            for (var i = 0; i < keys.Length; i++)
            {
                VlanBusySteps.Children.Add(new TextBlock
                {
                    Text = (i < current ? "✓ " : i == current ? "● " : "○ ") + Localizer.TranslateText(texts[i]),
                    Foreground = i <= current ? ThemeBrushes.Text : ThemeBrushes.Muted,
                    Margin = new Thickness(0.0, 2.0, 0.0, 2.0)
                });
            }
        }

        private void OnCopyAddressClick(object? sender, RoutedEventArgs e)
        {
            // Does nothing unless both a queued request and an active download exist and the
            // sender has a string Tag.
            if (queuedRequest == null || activeDownload == null || !(sender is FrameworkElement element) || !(element.Tag is string tag))
            {
                return;
            }
            try
            {
                Clipboard.SetText((tag == StringTable.LobbyCodeTag()) ? queuedRequest.Code : activeDownload.Address.Split('/', StringSplitOptions.None)[0]);
            }
            catch
            {
            }
        }

        private IReadOnlyList<string> ActiveFilters = Array.Empty<string>();
        private readonly Queue<bool> PendingFlags = new();
        private string CurrentTitle = StringTable.DefaultTitle();
        private readonly ObservableCollection<RouteEntry> ServerItems = new();
        private string StatusLabel = StringTable.TextAt12414();
        /// <summary>
        /// Each timer is created with a fixed interval. The constructor attaches Tick handlers to
        /// several of them but starts only ClockTimer.
        /// </summary>
        private readonly DispatcherTimer ConnectionPollTimer = new()
        {
            Interval = TimeSpan.FromSeconds(3)
        };
        private readonly DispatcherTimer HealthCheckTimer = new()
        {
            Interval = TimeSpan.FromSeconds(30)
        };
        private string DefaultRegion = StringTable.DefaultRegionText();
        private List<global::App.Models.ServerRegion> SessionList = new();
        private List<string> RecentNames = new();
        /// <summary>
        /// These dictionaries ignore case when comparing string keys.
        /// </summary>
        private readonly Dictionary<string, SavedSelection> ServerRecordsByName = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> RetryCountsByKey = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, DateTime> LastSeenByKey = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, (long, long, DateTime)> TrafficSnapshotsByKey = new(StringComparer.OrdinalIgnoreCase);
        private DateTime LastRefreshTime = DateTime.MinValue;
        private readonly List<ListCollectionView> collectionViews = new();
        private int SelectedTabIndex = -1;
        private readonly Dictionary<string, DateTime> LastAppliedByKey = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> AttemptCountByKey = new(StringComparer.OrdinalIgnoreCase);
        private string PrimaryToken = StringTable.EmptyTextAt9382();
        private string SecondaryToken = StringTable.EmptyTextAt9382();
        /// <summary>
        /// Looked up by exit id in BuildRelayList to find the node behind the capacity badge.
        /// </summary>
        private readonly Dictionary<string, ExitNode> ConnectionsByKey = new(StringComparer.OrdinalIgnoreCase);
        private string BuildChannel = StringTable.TextAt13120();
        private int ActiveIndex = -1;
        private int UpdateBatchSize = 1;
        private readonly Dictionary<string, FrameworkElement> ElementsByKey = new();
        private int TimeoutSeconds = 60;
        private List<LobbySummary> ConfigEntries = new();
        private string SearchText = string.Empty;
        private string[] SelectedNames = Array.Empty<string>();
        private List<BanListEntry> BanEntries = new();
        private readonly ApiClient2 ApiClient = new();
        private readonly ObservableCollection<string> LogLines = new();
        private readonly ObservableCollection<Application2> AppEntries = new();
        private readonly ObservableCollection<RouteEntry> ServerEntries = new();
        private readonly ObservableCollection<RouteEntry> DownloadServerEntries = new();
        /// <summary>
        /// The list GetServerImage searches when it matches exit countries.
        /// </summary>
        private readonly List<RouteEntry> ServerSnapshot = new();
        private readonly List<GameInfo> DownloadSnapshot = new();
        private readonly ObservableCollection<GameInfo> DownloadEntries = new();
        private readonly ObservableCollection<Application2> InstalledApps = new();
        private string CachedVersion = StringTable.TextAt12414();
        private string CachedChannel = StringTable.TextAt12414();
        private AppSettings settings = new();
        /// <summary>
        /// Each SemaphoreSlim(1, 1) lets only one holder in at a time.
        /// </summary>
        private readonly SemaphoreSlim ConnectGate = new(1, 1);
        private readonly SemaphoreSlim RefreshGate = new(1, 1);
        private readonly DispatcherTimer DiagnosticsTimer = new()
        {
            Interval = TimeSpan.FromSeconds(30)
        };
        private readonly DispatcherTimer ClockTimer = new()
        {
            Interval = TimeSpan.FromSeconds(1)
        };
        private readonly Queue<double> CpuSamples = new();
        private readonly Queue<double> MemorySamples = new();
        private readonly Queue<double> NetworkSamples = new();
        private readonly SessionScorer TrafficMonitor = new();
        private string ProfileName = StringTable.EmptyTextAt9382();
        private string ProfileEmail = StringTable.EmptyTextAt9382();
        private DateTime ReferralExpiry = DateTime.MinValue;
        private DateTimeOffset NotificationCutoff = DateTimeOffset.MinValue;
        private readonly ObservableCollection<Notification> NotificationList = new();
        private readonly ObservableCollection<AccessRequest> GameRequestList = new();
        private readonly DispatcherTimer NotificationTimer = new()
        {
            Interval = TimeSpan.FromSeconds(60)
        };
        private readonly DispatcherTimer GameRequestTimer = new()
        {
            Interval = TimeSpan.FromSeconds(60)
        };
        private readonly DispatcherTimer VlanPollTimer = new()
        {
            Interval = TimeSpan.FromSeconds(60)
        };
        private AccessStatus VlanSessionState = new();
        private readonly List<ProcessGroup> PendingActions = new();
        private DateTimeOffset LastSyncOffset = DateTimeOffset.MinValue;
        private readonly Queue<DateTime> RecentClickTimes = new();
        private string[] ExcludedNames = Array.Empty<string>();
        private string[] IncludedNames = Array.Empty<string>();
        private readonly List<global::App.Multimedia.ProbeResult> ServiceEvents = new();
        private readonly Dictionary<string, ProbeResult2> ServiceStatusByKey = new(StringComparer.OrdinalIgnoreCase);
        private string UpdateUrl = StringTable.DefaultUpdateUrl();
        private readonly DispatcherTimer StatusTickTimer = new()
        {
            Interval = TimeSpan.FromSeconds(1)
        };
        private readonly Queue<double> LatencySamples = new();
        private readonly Queue<double> JitterSamples = new();
        private readonly Queue<double> LossSamples = new();
        private readonly Queue<double> ThroughputSamples = new();
        private readonly Queue<DateTime> EventTimestamps = new();
        private readonly List<string> ErrorMessages = new();
        private int RetryLimit = 1;
        private int ReconnectDelaySeconds = 60;
        private string RegionLabel = StringTable.RegionLabelText();
        private string ProtocolLabel = StringTable.ProtocolLabelText();
        private string PortLabel = StringTable.PortLabelText();
        private string AddressLabel = StringTable.TextAt11468();
        private string DnsLabel = StringTable.DnsLabelText();
        private string MtuLabel = StringTable.MtuLabelText();
        private bool ShowNotifications = true;
        private bool ShowGameRequests = true;
        private bool AutoConnect = true;
        private bool AutoReconnect = true;
        private DateTimeOffset SessionStartedAt = DateTimeOffset.MinValue;
        private DateTimeOffset SessionEndedAt = DateTimeOffset.MinValue;
        private DateTime LastDiagnosticsRun = DateTime.MinValue;
        private List<(IReadOnlyCollection<string>, IReadOnlyCollection<string>)> RouteGroups = new();
        private readonly ObservableCollection<ServerListItem> ServerRegions = new();
        private bool ShowAdvanced = true;
        private string PendingUsername = string.Empty;
        private string PendingCredential = string.Empty;
        private readonly SemaphoreSlim SaveGate = new(1, 1);
        private bool IsFirstRun = true;
        private readonly List<CheckBox> FilterCheckBoxes = new();
        private List<AnalyzerCheckBox> PendingRequests = new();
        private string DefaultAppName = StringTable.DefaultAppNameText();
        private TimeSpan ElapsedTime = TimeSpan.Zero;
        private List<LinkedAccount> TunnelList = new();
        /// <summary>
        /// Targets are held through weak references, so this list does not keep elements alive.
        /// </summary>
        private readonly List<(WeakReference<DependencyObject>, DependencyProperty, object, string)> WeakBindings = new();
        /// <summary>
        /// ConditionalWeakTable entries go away once their DependencyObject key is collected.
        /// </summary>
        private readonly ConditionalWeakTable<DependencyObject, object> AttachedValues = new();
        private List<WowCharacter> LinkRecords = new();
        private DateTime LastLoginTime = DateTime.MinValue;
        private DateTime LastSaveTime = DateTime.MinValue;
        private DateTime LastCheckTime = DateTime.MinValue;
        private readonly Queue<DateTime> RequestTimestamps = new();
        private readonly Dictionary<string, DateTime> CooldownByKey = new();
        private AuthResponse? vlanApi;
        private bool isElevated;
        private bool isFirstRun;
        private bool isVlanOwner;
        private bool settingsLoaded;
        private string? shopCategory;
        private UserProfile? rewardsApi;
        private string? networkLabel;
        private bool isConnected;
        private bool isConnectButtonActive;
        private int connectProgress;
        private bool dashboardPending;
        private bool isQuestsLoaded;
        private bool isBalanceLoaded;
        private bool isBanListOpen;
        private bool isCoinsRefreshing;
        private bool isSubmitting;
        private bool isSearchResultsVisible;
        private bool isShopOpen;
        private bool isVlanBusy;
        private bool isVlanConnected;
        private bool isLobbyBusy;
        private bool isMonitoringPaused;
        private bool isChartReady;
        private bool isRiotLinked;
        private DispatcherTimer? reconnectTimer;
        private ServerItem? currentResult;
        private LobbyConnection? activeDownload;
        /// <summary>
        /// Both come from rewardsApi. EffectiveDisplayName gives an empty string instead of null
        /// when no profile is loaded.
        /// </summary>
        private string? _discordUsername => rewardsApi?.Username;
        private string EffectiveDisplayName => rewardsApi?.Username ?? string.Empty;

        public MainWindow(AuthResponse? authResponse = null, bool elevated = false, bool firstRun = false)
        {
            // The arguments are stored before InitializeComponent, so they are already set when
            // any later setup reads them.
            vlanApi = authResponse;
            isElevated = elevated;
            isFirstRun = firstRun;
            InitializeComponent();
            InsertOverlay();
            // The handler is subscribed and also called once directly, so the current language is
            // applied now and again on every later change.
            Localizer.Changed += ApplyLanguage;
            ApplyLanguage();
            PersianTextFixer.HookWindow(this);
            FileLogger.LogWarning(StringTable.LogSource(), StringTable.WindowCreatedMessage(), null, null);
            RpcHooks.EventCallback = TrackAnalyticsEventAsync;
            StatusTickTimer.Tick += StatusTickTimer_Tick;
            // A non-null auth response makes the dashboard shell visible instead of the login
            // shell.
            if (vlanApi != null)
            {
                AuthShell.Visibility = Visibility.Collapsed;
                DashboardShell.Visibility = Visibility.Visible;
            }
            base.IsVisibleChanged += OnSettingsPropertyChanged;
            // Two Loaded handlers are attached. OnRefreshClicked is subscribed here and
            // MainWindow_Loaded further down, and they run in that order.
            base.Loaded += OnRefreshClicked;
            DiagnosticsTimer.Tick += HandleWindowClosed;
            ClockTimer.Tick += OnConnectedStatusUpdate;
            HealthCheckTimer.Tick += Timer_Tick;
            ClockTimer.Start();
            SidebarUserCard.ToolTip = new ToolTip
            {
                Content = StringTable.SidebarUserCardToolTip(),
                Style = (Style)FindResource(StringTable.ToolTipStyleKey())
            };
            UpdateSidebarStatusDot();
            ShowHomePage();
            UpdateConnectButton();
            ApplySidebarLayout();
            // Bound to observable collections, so later additions and removals show up in the
            // lists. InstalledApps is shared by two list boxes.
            AppsListBox.ItemsSource = InstalledApps;
            ServersListBox.ItemsSource = ServerEntries;
            ServerRegionListBox.ItemsSource = ServerRegions;
            RefreshServerView();
            SetPickerContent(DownloadPicker, DownloadPickerTop, DownloadPickerList);
            SetPickerContent(ConsolePicker, ConsolePickerTop, ConsolePickerList);
            DownloadPicker.SelectionChanged += OnCardRefresh;
            ConsolePicker.SelectionChanged += OnConnectionLost;
            DownloadServersListBox.ItemsSource = DownloadServerEntries;
            DownloadAppsListBox.ItemsSource = InstalledApps;
            NotificationListItems.ItemsSource = NotificationList;
            GameAppRequestsListItems.ItemsSource = GameRequestList;
            NotificationTimer.Tick += OnServerRefreshTick;
            GameRequestTimer.Tick += OnSidebarUpdated;
            VlanPollTimer.Tick += OnDisplayUpdated;
            base.Loaded += MainWindow_Loaded;
            base.Closing += HandleWindowClosing;
            base.Closed += MainWindow_Closed;
            ImageCache.StartCleanup();
            // BatchApplied is sent through the dispatcher, so UpdateConnectedGameImages runs on
            // the UI thread.
            ImageCache.BatchApplied += key => Dispatcher.BeginInvoke(new Action(() => UpdateConnectedGameImages(key)));
            AppDomain.CurrentDomain.ProcessExit += OnWindowClosed;
            // DNS status setup starts on the thread pool and is not awaited, so construction goes
            // on at once.
            Task.Run(DnsStatus.InitializeAsync);
            TunnelManager.TunnelProcessExited += OnTunnelExited;
            CreateTrayIcon();
        }

        private void ApplyLanguage()
        {
            // The button is labelled with the language it will switch to, not the one in use.
            LanguageButton.Content = Localizer.IsPersian ? "English" : "فارسی";
            ApplyLayoutDirection();
            ApplyLanguageLayout();
        }

        private async void OnLanguageClick(object sender, RoutedEventArgs e)
        {
            // Flips the stored language, applies it through Localizer (whose Changed event reruns
            // ApplyLanguage), and only then saves the settings.
            settings.Language = Localizer.IsPersian ? StringTable.TextAt10919() : StringTable.TextAt10917();
            Localizer.ChangeLanguage(settings.Language);
            await SettingsStore.SaveAsync(settings);
        }

        private void AuthSwitchToRegister_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl(StringTable.RegisterUrl());
        }

        private void ForgotPassword_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl(StringTable.ForgotPasswordUrl());
        }

        /// <summary>
        /// Shell execution opens the URL with the system's default handler. If starting it throws,
        /// a message box is shown instead.
        /// </summary>
        private static void OpenUrl(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch
            {
                MessageBox.Show(StringTable.OpenLinkFailedMessage(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void LoginTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            LoginPlaceholder.Visibility = string.IsNullOrWhiteSpace(LoginTextBox.Text) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void LoginPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // isVlanBusy is set while one password field writes into the other. That stops the
            // other field's change handler from copying the value back again.
            if (isVlanBusy)
            {
                return;
            }

            LoginPasswordPlaceholder.Visibility = string.IsNullOrEmpty(LoginPasswordBox.Password) ? Visibility.Visible : Visibility.Collapsed;
            // While isVlanConnected is true, the two fields are kept the same on every change.
            if (isVlanConnected)
            {
                isVlanBusy = true;
                LoginPasswordVisibleTextBox.Text = LoginPasswordBox.Password;
                isVlanBusy = false;
            }
        }

        private void LoginPasswordVisibleTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isVlanBusy)
            {
                return;
            }

            // The mirror of the handler above, copying the visible text box into the PasswordBox.
            LoginPasswordPlaceholder.Visibility = string.IsNullOrEmpty(LoginPasswordVisibleTextBox.Text) ? Visibility.Visible : Visibility.Collapsed;
            if (isVlanConnected)
            {
                isVlanBusy = true;
                LoginPasswordBox.Password = LoginPasswordVisibleTextBox.Text;
                isVlanBusy = false;
            }
        }

        /// <summary>
        /// isVlanConnected toggles between the masked and the visible field. The current value is
        /// copied into whichever field becomes visible, and that field gets focus. The caret is
        /// moved to the end of the visible text.
        /// </summary>
        private void ToggleLoginPasswordButton_Click(object sender, RoutedEventArgs e)
        {
            isVlanConnected = !isVlanConnected;
            if (isVlanConnected)
            {
                LoginPasswordVisibleTextBox.Text = LoginPasswordBox.Password;
                LoginPasswordVisibleTextBox.Visibility = Visibility.Visible;
                LoginPasswordBox.Visibility = Visibility.Collapsed;
                LoginPasswordVisibleTextBox.Focus();
                LoginPasswordVisibleTextBox.CaretIndex = LoginPasswordVisibleTextBox.Text.Length;
                return;
            }

            LoginPasswordBox.Password = LoginPasswordVisibleTextBox.Text;
            LoginPasswordBox.Visibility = Visibility.Visible;
            LoginPasswordVisibleTextBox.Visibility = Visibility.Collapsed;
            LoginPasswordBox.Focus();
        }

        private void ScheduleDiagnosticsCheck()
        {
            // ApplicationIdle priority delays the check until the dispatcher has finished
            // higher-priority work.
            base.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(TryAutoRunDiagnostics));
        }

        private void TryAutoRunDiagnostics()
        {
            // Runs only when the window is loaded, visible and on the dashboard, quests are
            // loaded, no dialog is open, and activityDetails is set.
            if (dashboardPending || !isQuestsLoaded || !base.IsLoaded || !base.IsVisible || DashboardShell.Visibility != Visibility.Visible || string.IsNullOrWhiteSpace(activityDetails))
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(settings.DiagnosticsCompletedVersion))
            {
                MaybeShowEngineChoice();
                return;
            }

            // ShowDialog is modal, so this line returns only after the dialog closes. The engine
            // choice is offered only if that run set DiagnosticsCompletedVersion.
            ShowDiagnosticsDialog(true);
            if (!string.IsNullOrWhiteSpace(settings.DiagnosticsCompletedVersion))
            {
                MaybeShowEngineChoice();
            }
        }

        private void ShowDiagnosticsDialog(bool autoRun)
        {
            if (dashboardPending || string.IsNullOrWhiteSpace(activityDetails))
            {
                return;
            }

            // dashboardPending stops a second dialog from opening while one is showing. It is
            // cleared in finally, even if the dialog throws.
            dashboardPending = true;
            try
            {
                // The engine snapshot and the online check are passed as delegates, so the dialog
                // reads current values whenever it calls them.
                new DiagnosticsWindow(new DiagnosticsContext(ApiClient, activityDetails, settings, new Func<IReadOnlyList<RouteEntry>>(GetEngineSnapshot), new Func<bool>(IsOnline)), autoRun)
                {
                    Owner = this
                }.ShowDialog();
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown.
                FileLogger.LogEventInformation(StringTable.LogSource(), StringTable.DiagnosticsDialogFailedMessage(), ex, null, null);
            }
            finally
            {
                dashboardPending = false;
            }
        }

        private void DiagnosticsButton_Click(object sender, RoutedEventArgs e)
        {
            ShowDiagnosticsDialog(false);
        }

        private void ServerStatusButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(StringTable.ServerStatusUrl())
                {
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                // A failure to start the process is logged with the exception message only.
                FileLogger.LogError(StringTable.ServerStatusLogSource(), StringTable.ServerStatusOpenFailedMessage(), ex.Message, null);
            }
        }

        private void CopyReferralLinkButton_Click(object sender, RoutedEventArgs e)
        {
            // A null appRequests or a blank link gives the missing-link message. A clipboard
            // failure sets a separate failure text.
            string? link = appRequests?.Link;
            if (string.IsNullOrWhiteSpace(link))
            {
                ProfileReferralStatusText.Text = StringTable.ReferralLinkMissingMessage();
                return;
            }

            try
            {
                Clipboard.SetText(link);
                ProfileReferralStatusText.Text = StringTable.ReferralLinkCopiedMessage();
            }
            catch
            {
                ProfileReferralStatusText.Text = StringTable.ReferralLinkCopyFailedMessage();
            }
        }
    }
}
