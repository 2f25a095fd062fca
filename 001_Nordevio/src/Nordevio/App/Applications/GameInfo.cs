using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Windows.Media.Imaging;
using ApiModels;
using App.Multimedia;

namespace App.Applications;

public sealed class GameInfo : INotifyPropertyChanged, IRouteModel
{
    public event PropertyChangedEventHandler? PropertyChanged;

    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = string.Empty;

    [JsonPropertyName("slug")]
    public string Slug { get; set; } = string.Empty;

    [JsonPropertyName("processes")]
    public List<string> Processes { get; set; } = new();

    [JsonPropertyName("ipRanges")]
    public List<string> IpRanges { get; set; } = new();

    [JsonPropertyName("pingTargets")]
    public List<ServerInfo>? PingTargets { get; set; }

    [JsonPropertyName("linkedApplicationIds")]
    public List<string>? LinkedApplicationIds { get; set; }

    [JsonIgnore]
    public BitmapImage? IconImage { get; set; }

    [JsonIgnore]
    public BitmapImage? BannerImage { get; set; }

    private bool isPinned;

    [JsonIgnore]
    public bool IsPinned
    {
        get => isPinned;
        set
        {
            if (isPinned == value)
            {
                return;
            }
            isPinned = value;
            PropertyChanged?.Invoke(this, new(nameof(IsPinned)));
        }
    }

    public bool MatchesSearch(string text) => TextMatcher.IsMatch(text, Name, Slug);

    public int GetSortOrder(string text) => -TextMatcher.MatchScore(text, Name, Slug);
}
