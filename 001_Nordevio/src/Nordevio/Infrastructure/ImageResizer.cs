using System.IO;
using System.Windows.Media.Imaging;

namespace Nordevio.Infrastructure;

public static class ImageResizer
{
    /// <summary>Decodes a base64 image sent by the API into a frozen bitmap; null when there is none or it cannot be read.</summary>
    public static BitmapImage? DecodeImage(string? base64)
    {
        if (string.IsNullOrWhiteSpace(base64))
            return null;
        try
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(Convert.FromBase64String(base64));
            image.EndInit();
            image.Freeze();
            return image;
        }
        catch (Exception ex) when (ex is FormatException or NotSupportedException or IOException or InvalidOperationException)
        {
            return null;
        }
    }
}
