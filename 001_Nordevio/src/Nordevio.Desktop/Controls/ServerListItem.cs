using System.Windows;
using App.Applications;

namespace Tunnel;

public sealed class ServerListItem
{
    private readonly string _key = string.Empty;
    private readonly string _title = string.Empty;
    private readonly string _subtitle = string.Empty;
    private readonly string _pingText = string.Empty;
    private readonly Visibility _chevronVisibility = Visibility.Collapsed;
    private readonly RouteEntry? _flag;

    public string Key { get => _key; init => _key = value; }
    public string Title { get => _title; init => _title = value; }
    public string Subtitle { get => _subtitle; init => _subtitle = value; }
    public string PingText { get => _pingText; init => _pingText = value; }
    public Visibility ChevronVisibility { get => _chevronVisibility; init => _chevronVisibility = value; }
    public RouteEntry? Flag { get => _flag; init => _flag = value; }
    public Visibility FlagVisibility => Flag != null ? Visibility.Visible : Visibility.Collapsed;
}
