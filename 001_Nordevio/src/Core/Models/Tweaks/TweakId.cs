namespace App.Multimedia
{
    public enum TweakId
    {
        FullscreenOptimizations,
        MouseAcceleration,
        TimerResolution,
        GamesTaskPriority,
        SystemResponsiveness,
        PowerThrottling,
        GameCapture,
        PerformancePlan,
        DynamicTick,
        PrimaryService,
        SecondaryService,
        PowerScheme,
        ReduceInputLag = FullscreenOptimizations,
        ReduceKeyboardInputTime = MouseAcceleration,
        DisablePerformanceCounters = TimerResolution,
        MaximumGamePerformance = GamesTaskPriority,
        MinimumBackgroundPriority = SystemResponsiveness,
        DisableNetworkPowerSaving = PowerThrottling,
        DisableGameBarRecording = GameCapture,
        KeepAllCoresActive = PerformancePlan,
        DisableNtfsLastAccess = DynamicTick,
        DisableSysMain = PrimaryService,
        DisableWindowsSearch = SecondaryService,
        UltimatePerformanceMode = PowerScheme
    }
}
