/*
 * Holds the client's user preferences as public get/set properties with starting values and no
 * logic of its own. Each value comes from its property initializer when an instance is
 * constructed, and anything holding the instance can overwrite it. Nothing in this class checks
 * ranges or raises change notifications.
 */
using System;
using System.Collections.Generic;

namespace ApiClient
{
    public sealed class AppSettings
    {
        public bool StartWithWindows { get; set; }
        public bool MinimizeToTray { get; set; } = true;
        public bool RememberApplications { get; set; } = true;
        public bool AutoReconnect { get; set; } = true;
        public bool KillSwitch { get; set; }
        public bool BlockIpv6WhileConnected { get; set; }
        public bool SiteRoutingEnabled { get; set; }
        /// <summary>
        /// RoutingProtocol and TunnelMethod both start from the same StringTable.oy() call, as
        /// ConsoleCaptureEngine and PlexaCaptureDriver both start from TextAt12349().
        /// </summary>
        public string RoutingProtocol { get; set; } = Resources.StringTable.oy();
        public string TunnelMethod { get; set; } = Resources.StringTable.oy();
        public bool PulseEnabled { get; set; } = true;
        public string ConsoleCaptureEngine { get; set; } = Resources.StringTable.TextAt12349();
        public string ConnectionEngine { get; set; } = Resources.StringTable.TextAt10256();
        public bool PlexaPaused { get; set; }
        public bool PlexaTourSeen { get; set; }
        public bool EngineChoiceSeen { get; set; }
        /// <summary>
        /// Each list initializer runs per construction, so two AppSettings instances never start
        /// out sharing one list. A list is null only if a caller assigns null.
        /// </summary>
        public List<string> PlexaToursSeen { get; set; } = new();
        public bool PlexaTunnelDns { get; set; } = true;
        public string PlexaCaptureDriver { get; set; } = Resources.StringTable.TextAt12349();
        public bool AutoSwitchEnabled { get; set; } = true;
        public string AutoSwitchMode { get; set; } = Resources.StringTable.oZ();
        public bool AutoSwitchOnPacketLoss { get; set; } = true;
        /// <summary>
        /// This is a percentage, so 20.0 means twenty percent rather than 0.20. The setter does not
        /// clamp, so values below 0 or above 100 are stored as given.
        /// </summary>
        public double AutoSwitchLossPercent { get; set; } = 20.0;
        public bool Ipv6GuardLegacyMigrationApplied { get; set; }
        public bool AutoMtuOptimization { get; set; }
        public bool AutoMtuLegacyMigrationApplied { get; set; }
        public bool AutoAddLinkedApps { get; set; } = true;
        public bool DiscordStatus { get; set; } = true;
        public string DiscordApplicationId { get; set; } = string.Empty;
        public string DiscordLargeImageKey { get; set; } = Resources.StringTable.ns();
        public bool BasicAnalytics { get; set; } = true;
        public bool AutoRamCleanOnConnect { get; set; }
        public List<string> RamCleanerAllowList { get; set; } = new();
        public bool PcBoostRecommendedEnabled { get; set; }
        public bool DisableSysMain { get; set; }
        public bool DisableWindowsSearch { get; set; }
        public bool ReduceInputLag { get; set; }
        public bool ReduceKeyboardInputTime { get; set; }
        public bool DisablePerformanceCounters { get; set; }
        public bool MaximumGamePerformance { get; set; }
        public bool MinimumBackgroundPriority { get; set; }
        public bool DisableNetworkPowerSaving { get; set; }
        public bool DisableGameBarRecording { get; set; }
        public bool KeepAllCoresActive { get; set; }
        public bool DisableNtfsLastAccess { get; set; }
        public bool UltimatePerformanceMode { get; set; }
        public bool RamCleanerAutomationEnabled { get; set; }
        public string RamCleanerTrigger { get; set; } = Resources.StringTable.ata();
        /// <summary>
        /// A plain int with no bounds check, so zero or negative hour counts are accepted here.
        /// </summary>
        public int RamCleanerIntervalHours { get; set; } = 12;
        public string Language { get; set; } = string.Empty;
        public string Theme { get; set; } = Resources.StringTable.oz();
        /// <summary>
        /// ThemePalette.AccentHex is read when each instance is constructed. A later change to that
        /// value does not alter instances that already exist.
        /// </summary>
        public string AccentColor { get; set; } = Nordevio.Client.ThemePalette.AccentHex;
        public bool CheckForUpdates { get; set; } = true;
        public bool AnonymousUsageData { get; set; }
        public List<string> SelectedApplications { get; set; } = new();
        public string LastSelectedGameId { get; set; } = string.Empty;
        public List<string> AutoAddedAppIds { get; set; } = new();
        public List<string> PinnedGameIds { get; set; } = new();
        public List<string> PinnedAppIds { get; set; } = new();
        public string LastAutoShownNotificationId { get; set; } = string.Empty;
        /// <summary>
        /// Having no initializer, this starts at default(DateTimeOffset), which equals
        /// DateTimeOffset.MinValue and is earlier than any real timestamp.
        /// </summary>
        public DateTimeOffset LastAutoShownNotificationAt { get; set; }
        public string DiagnosticsCompletedVersion { get; set; } = string.Empty;
    }
}
