namespace ApiClient;

/// <summary>The program's own Persian messages and their English wording; these win over <see cref="NamePairs"/>.</summary>
internal static class NamePairs2
{
    public static readonly (string, string)[] PrimaryPairs =
    {
        ("Something went wrong. Please try again.", "مشکلی پیش آمد. لطفاً دوباره امتحان کنید."),
    };

    public static readonly (string, string)[] SecondaryPairs =
    {
    };
}
