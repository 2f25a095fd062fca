namespace Nordevio.ProbeHelper;

/// <summary>Маршрут PAC для адресов вне списка доменов.</summary>
internal static class PacServer
{
    public static string FallbackRoute() => "DIRECT";
}
