using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Windows.Media.Imaging;
using ApiModels;
using App.Multimedia;

namespace App.Applications;

public sealed class Application2 : INotifyPropertyChanged, IRouteModel
{
    public event PropertyChangedEventHandler? PropertyChanged;

    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("slug")]
    public string Slug { get; set; } = string.Empty;

    [JsonPropertyName("processes")]
    public List<string> Processes { get; set; } = new();

    [JsonPropertyName("siteDomains")]
    public List<string> SiteDomains { get; set; } = new();

    [JsonPropertyName("ipRanges")]
    public List<string> IpRanges { get; set; } = new();

    [JsonPropertyName("enabled")]
    public bool Enabled { get; set; }

    [JsonIgnore]
    public BitmapImage? IconImage { get; set; }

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

    private bool isSelected;

    [JsonIgnore]
    public bool IsSelected
    {
        get => isSelected;
        set
        {
            if (isSelected == value)
            {
                return;
            }
            isSelected = value;
            PropertyChanged?.Invoke(this, new(nameof(IsSelected)));
        }
    }

    public bool MatchesSearch(string text) => TextMatcher.IsMatch(text, Name, Slug, Processes);

    public int GetSortOrder(string text) => -TextMatcher.MatchScore(text, Name, Slug);
}
