using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ApiModels;
using App.Applications;
using Nordevio.Infrastructure;
using Resources;

namespace ApiClient;

/// <summary>
/// The images of the catalog's games, apps and servers: fetched from the API by category and id, kept on disk (one
/// JSON file per item) and put back on the items of a list loaded from the catalog cache.
/// </summary>
public static class ImageCache
{
  private static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.TextAt624(), StringTable.CacheFolderName(), "Images");
  private static readonly TimeSpan MaxAge = TimeSpan.FromDays(30);

  /// <summary>Raised with the category once a batch of fetched images is on its items.</summary>
  public static event Action<string>? BatchApplied;

  public static void RestoreFromCache<T>(string category, IEnumerable<T> items) where T : IRouteModel
  {
    foreach (T item in items)
    {
      string path = PathOf(category, item);
      try
      {
        if (File.Exists(path) && JsonSerializer.Deserialize<ImagePayload>(File.ReadAllText(path)) is { } image)
          Apply(item, image);
      }
      catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
      {
      }
    }
  }

  public static async Task PrefetchAllAsync(ApiClient2 api, string accessToken, List<IRouteModel> games, List<IRouteModel> apps, List<IRouteModel> servers, CancellationToken ct)
  {
    foreach ((string category, List<IRouteModel> items) in new[] { (StringTable.TextAt20420(), games), (StringTable.AppsCacheKey(), apps), (StringTable.EngineListKey(), servers) })
    {
      List<IRouteModel> missing = items.Where(NeedsImage).ToList();
      if (missing.Count == 0)
        continue;
      List<ImagePayload> images = await api.GetImagesAsync(missing.Select(IdOf), category, accessToken, ct);
      for (int i = 0; i < missing.Count && i < images.Count; i++)
      {
        string path = PathOf(category, missing[i]);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        await File.WriteAllTextAsync(path, JsonSerializer.Serialize(images[i]), ct);
        Apply(missing[i], images[i]);
      }
      BatchApplied?.Invoke(category);
    }
  }

  /// <summary>Removes, in the background, the images not fetched again for a month.</summary>
  public static void StartCleanup() => _ = Task.Run(() =>
  {
    try
    {
      foreach (string file in Directory.EnumerateFiles(Folder, "*.json", SearchOption.AllDirectories).Where(f => DateTime.UtcNow - File.GetLastWriteTimeUtc(f) > MaxAge))
        File.Delete(file);
    }
    catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
    {
    }
  });

  private static string IdOf(IRouteModel item) => item switch
  {
    RouteEntry server => server.Id,
    GameInfo game => game.Id,
    Application2 app => app.Id,
    _ => string.Empty
  };

  private static string PathOf(string category, IRouteModel item) => Path.Combine(Folder, category, Uri.EscapeDataString(IdOf(item)) + ".json");

  private static bool NeedsImage(IRouteModel item) => item is RouteEntry server ? server.NeedsImages : IconMissing(item);

  private static bool IconMissing(IRouteModel item) => item is GameInfo { IconImage: null } or Application2 { IconImage: null };

  private static void Apply(IRouteModel item, ImagePayload image)
  {
    if (item is RouteEntry server)
      server.UpdateImage(image);
    else
      ApplyIcon(item, image.ImageBase64);
  }

  private static void ApplyIcon(IRouteModel item, string? base64)
  {
    if (item is GameInfo game)
      game.IconImage = ImageResizer.DecodeImage(base64) ?? game.IconImage;
    else if (item is Application2 app)
      app.IconImage = ImageResizer.DecodeImage(base64) ?? app.IconImage;
  }
}
