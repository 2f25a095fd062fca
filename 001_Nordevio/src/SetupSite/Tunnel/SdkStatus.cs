namespace Tunnel
{
    public sealed class SdkStatus
    {
        public bool Installed { get; set; }

        public bool SdkFound { get; set; }

        public bool AdapterFound { get; set; }

        public string SdkPath { get; set; } = string.Empty;

        public string Version { get; set; } = string.Empty;

        public string Message { get; set; } = string.Empty;
    }
}
