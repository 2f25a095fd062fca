/*
 * Central colour set for the WPF UI. Each Color property parses its hex string through From on
 * every access, returning a fresh value, while the Hex properties hand back raw strings for places
 * that take text instead of a Color.
 */
using System.Windows.Media;

namespace Nordevio.Client;

public static class ThemePalette
{
    // Core Surfaces
    public static Color Background => From("#000810");
    public static Color Sidebar => From("#04101E");
    public static Color Topbar => From("#04101E");
    public static Color Panel => From("#06182A");
    public static Color PanelAlt => From("#091E30");
    public static Color Card => From("#07192C");
    public static Color CardHover => From("#4DC9FF");
    public static Color Input => From("#030B17");
    
    // Borders
    public static Color Border => From("#4D1E96DC");
    /// <summary>
    /// ColorConverter reads eight-digit strings such as this one as alpha first, then red, green
    /// and blue; six-digit strings give fully opaque colours.
    /// </summary>
    public static Color BorderSoft => From("#291E96DC");
    public static Color BorderActive => From("#7FDFFF");
    
    // Accent Colors
    public static Color Accent => From("#4DC9FF");
    public static Color AccentHover => From("#64D2FF");
    public static Color AccentBright => From("#7FDFFF");
    public static Color AccentSoft => From("#214DC9FF");
    public static Color AccentSoftHover => From("#334DC9FF");
    
    // Text
    public static Color Text => From("#EEF9FF");
    public static Color TextSecondary => From("#B7D6E6");
    public static Color Muted => From("#78A3BC");
    public static Color MutedDark => From("#5F7F91");
    
    // Status Colors
    public static Color Success => From("#4DFFA1");
    public static Color Danger => From("#FF4D6D");
    public static Color Warning => From("#FFB84D");
    public static Color Info => From("#7FDFFF");
    
    // Disabled Washes
    public static Color DisabledBackground => From("#5F7F91");
    public static Color DisabledText => From("#050B12");
    
    // Raw Hex Strings
    public static string AccentHex => "#4DC9FF";
    /// <summary>
    /// These strings repeat values parsed above (InfoHex matches Info, SuccessHex matches Success,
    /// and so on); editing a colour in one place leaves the other unchanged.
    /// </summary>
    public static string InfoHex => "#7FDFFF";
    public static string SuccessHex => "#4DFFA1";
    public static string DangerHex => "#FF4D6D";
    public static string WarningHex => "#FFB84D";
    public static string MutedHex => "#78A3BC";

    /// <summary>
    /// Casts the object ColorConverter returns to Color; a malformed string throws when the
    /// property using it is read, not when the class loads, because nothing is cached.
    /// </summary>
    private static Color From(string hex)
    {
        return (Color)ColorConverter.ConvertFromString(hex);
    }
}
