/*
 * Exposes the application's named theme brushes as static properties. Each property looks up its
 * resource key anew on every read, so the current resource dictionaries decide which brush is
 * returned.
 */
using System.Windows;
using System.Windows.Media;
using Resources;

namespace ApiModels
{
    internal static class ThemeBrushes
    {
        /// <summary>
        /// FindResource throws when the key is not found, and the cast throws if the resource is
        /// not a Brush. Application.Current must exist when any property is read.
        /// </summary>
        private static Brush GetBrush(string key)
        { return (Brush)Application.Current.FindResource(key); }

        public static Brush Accent => GetBrush(StringTable.Pi());
        public static Brush AccentHover => GetBrush(StringTable.PJ());
        public static Brush AccentBright => GetBrush(StringTable.TextAt7511());
        public static Brush AccentSoft => GetBrush(StringTable.TextAt9224());
        public static Brush Background => GetBrush(StringTable.LoadCachedString756());
        public static Brush Panel => GetBrush(StringTable.TextAt8511());
        public static Brush Card => GetBrush(StringTable.FI());
        public static Brush Border => GetBrush(StringTable.TextAt12851());
        public static Brush Text => GetBrush(StringTable.TextAt8641());
        public static Brush Muted => GetBrush(StringTable.TextAt8657());
        public static Brush Success => GetBrush(StringTable.RV());
        public static Brush Danger => GetBrush(StringTable.TextAt7477());
        public static Brush Warning => GetBrush(StringTable.TextAt7493());
        public static Brush Info => GetBrush(StringTable.Rv());
    }
}
