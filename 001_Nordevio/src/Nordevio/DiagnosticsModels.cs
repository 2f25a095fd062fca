using System.ComponentModel;
using System.Runtime.CompilerServices;
using ApiClient;
using App.Applications;

namespace ApiModels
{
    public sealed record DiagnosticsContext(ApiClient2 Api, string AccessToken, AppSettings Settings, Func<IReadOnlyList<RouteEntry>> GetServers, Func<bool> IsConnected);

    public sealed class DiagnosticCheck : INotifyPropertyChanged
    {
        private CheckState state;
        private string detail = string.Empty;
        private string note = string.Empty;
        private double? progress;
        private bool canFix;
        private bool fixBusy;

        public event PropertyChangedEventHandler? PropertyChanged;

        public string Title { get; init; } = string.Empty;
        public Func<DiagnosticCheck, Task> CheckAsync { get; init; } = static _ => Task.CompletedTask;
        public Func<DiagnosticCheck, Task<bool?>>? FixAsync { get; init; }
        public CheckState State { get => state; set => Set(ref state, value); }
        public string Detail { get => detail; set => Set(ref detail, value); }
        public string Note { get => note; set => Set(ref note, value); }
        public double? Progress { get => progress; set => Set(ref progress, value); }
        public bool CanFix { get => canFix; set => Set(ref canFix, value); }
        public bool FixBusy { get => fixBusy; set => Set(ref fixBusy, value); }

        private void Set<T>(ref T field, T value, [CallerMemberName] string? name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new(name));
        }
    }

    public sealed class ServerStats
    {
        public string Label { get; set; } = string.Empty;
        public int Sent { get; set; }
        public int Received { get; set; }
        public double LossPercent { get; set; }
        public long? AverageMs { get; set; }
    }

    public enum ProbeOutcome
    {
        Reachable,
        Restricted,
        Blocked,
        Degraded,
        TimedOut
    }

    public enum CheckState
    {
        Running,
        Passed,
        Failed,
        Warning,
        Skipped
    }
}
