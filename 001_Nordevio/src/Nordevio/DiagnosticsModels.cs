namespace ApiModels
{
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
