using Resources;

namespace Nordevio.Client;

/// <summary>Texts of the download booster and the DNS tab that are read as properties.</summary>
internal static class AppStrings
{
    public static string ApplicationName => StringTable.TextAt624();

    public static string DownloadingCategoryBooster => StringTable.StopTestText();
}
