namespace Nordevio.Client;

/// <summary>Where the program's parts hand an analytics event (name, metadata) to the signed-in window, which sends it when the user allows it.</summary>
public static class RpcHooks
{
    public static Func<string, object, Task>? EventCallback { get; set; }
}
