using System;

namespace App.Multimedia;

/// <summary>Offline check that this build is still a supported release.</summary>
internal static class ReleaseChecker
{
    private static readonly Version OldestSupported = new(2, 0, 0, 0);

    internal static (bool Supported, string Message) Check(string version)
    {
        if (!Version.TryParse(version, out var parsed)) return (false, "The version number is invalid: " + version);
        return parsed < OldestSupported
            ? (false, $"Version {version} is no longer supported; the oldest supported release is {OldestSupported}.")
            : (true, string.Empty);
    }
}
