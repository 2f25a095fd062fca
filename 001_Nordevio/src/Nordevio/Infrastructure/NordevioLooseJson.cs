namespace Nordevio.Infrastructure;

public static class NordevioLooseJson
{
    public const string DefaultServerMode = "game";
    public const string DefaultRouteType = "standard";
    public const string DirectRouteType = "direct";
}
