using System.Drawing;
using System.Windows.Forms;

namespace Nordevio.Client;

/// <summary>Draws the tray icon's menu in the window's theme: each item keeps its own text colour when hovered.</summary>
internal sealed class ThemedMenuRenderer(ProfessionalColorTable colorTable) : ToolStripProfessionalRenderer(colorTable)
{
    protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
    {
        e.TextColor = e.Item.ForeColor;
        base.OnRenderItemText(e);
    }
}

/// <summary>The tray menu's colours, taken from <see cref="ThemePalette"/>.</summary>
internal sealed class MenuColorTable : ProfessionalColorTable
{
    private static Color From(System.Windows.Media.Color color) => Color.FromArgb(color.A, color.R, color.G, color.B);

    public override Color ToolStripDropDownBackground => From(ThemePalette.Panel);
    public override Color ImageMarginGradientBegin => From(ThemePalette.Panel);
    public override Color ImageMarginGradientMiddle => From(ThemePalette.Panel);
    public override Color ImageMarginGradientEnd => From(ThemePalette.Panel);
    public override Color MenuBorder => From(ThemePalette.BorderActive);
    public override Color MenuItemBorder => From(ThemePalette.Accent);
    public override Color MenuItemSelected => From(ThemePalette.PanelAlt);
    public override Color SeparatorDark => From(ThemePalette.MutedDark);
    public override Color SeparatorLight => From(ThemePalette.Panel);
}
