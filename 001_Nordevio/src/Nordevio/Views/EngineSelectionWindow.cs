/*
 * Builds a dialog in code that shows one card for each entry of the static Options array and
 * records in SelectedEngine the key of the card the user last clicked. The constructor normalizes
 * the incoming engine key, then lays out the header, the cards, the note and the confirm row. It
 * calls ApplySelection once at the end so the starting card is highlighted. BuildCard fills the
 * cards and radios dictionaries by key and ApplySelection reads both back, so every card must
 * exist before any selection is applied. Dragging the window moves it, but presses on a card do
 * not start a drag.
 */
namespace ApiModels;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Resources;

/// <summary>
/// Borderless window where the user picks one of two engines. Both the
/// close button and the confirm button set DialogResult to true.
/// </summary>
public sealed class EngineSelectionWindow : Window
{
    /// <summary>
    /// Only the Text overload that takes alignment sets this font; the other overload leaves
    /// FontFamily unset, so its text inherits the window's font.
    /// </summary>
    private static readonly FontFamily Display = new(StringTable.TextAt10546());

    /// <summary>
    /// Each Key is the value stored in SelectedEngine and the lookup key for both dictionaries.
    /// Color is a delegate, so the theme brush is read each time it is invoked rather than fixed
    /// when this static array is created. Array order decides placement: index 0 goes in the left
    /// column and index 1 in the right.
    /// </summary>
    private static readonly EngineOption[] Options =
    {
        new EngineOption(StringTable.TextAt10256(), StringTable.TextAt10256(), StringTable.TextAt10583(), StringTable.TextAt10600(),
            StringTable.TextAt10603(),
            () => ThemeBrushes.Info,
            new[]
            {
                new EngineFeature(StringTable.TextAt10600(), StringTable.TextAt10621(), false),
                new EngineFeature(StringTable.TextAt10656(), StringTable.TextAt10659(), false),
                new EngineFeature(StringTable.TextAt10703(), StringTable.TextAt10706(), false)
            }),
        new EngineOption(StringTable.TextAt10251(), StringTable.TextAt10251(), StringTable.TextAt10732(), StringTable.TextAt10742(),
            StringTable.TextAt10745(),
            () => ThemeBrushes.AccentBright,
            new[]
            {
                new EngineFeature(StringTable.TextAt10742(), StringTable.TextAt10764(), false),
                new EngineFeature(StringTable.TextAt10543(), StringTable.TextAt10808(), false),
                new EngineFeature(StringTable.TextAt10703(), StringTable.TextAt10841(), false),
                new EngineFeature(StringTable.TextAt10878(), StringTable.TextAt10881(), true)
            })
    };

    /// <summary>
    /// BuildCard fills this with one card per option key, and ApplySelection reads it to restyle
    /// each card's border, background and opacity.
    /// </summary>
    private readonly Dictionary<string, Border> cards = new();
    /// <summary>
    /// Holds the radio badge for each option key; ApplySelection fills the selected one with the
    /// accent and shows its check glyph.
    /// </summary>
    private readonly Dictionary<string, Border> radios = new();

    /// <summary>The engine the user selected.</summary>
    public string SelectedEngine { get; private set; }

    public EngineSelectionWindow(string currentEngine)
    {
        // The comparison ignores case, and any other value, including null, falls back to the
        // first option's key, so SelectedEngine always starts as one of the two keys. For example,
        // an upper-case spelling of the second key is stored with that key's exact casing.
        SelectedEngine = string.Equals(currentEngine, StringTable.TextAt10251(), StringComparison.OrdinalIgnoreCase)
            ? StringTable.TextAt10251()
            : StringTable.TextAt10256();

        Title = StringTable.TextAt624();
        Width = 740;
        SizeToContent = SizeToContent.Height;
        // SizeToContent.Height lets the window grow to fit its content, but never past the work
        // area minus 24 pixels; beyond that, the ScrollViewer built below shows a vertical scroll
        // bar.
        MaxHeight = SystemParameters.WorkArea.Height - 24;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        ResizeMode = ResizeMode.NoResize;
        WindowStyle = WindowStyle.None;
        // WPF allows AllowsTransparency only together with WindowStyle.None, so these two settings
        // must stay paired. The transparent background lets the rounded root border and its shadow
        // define the visible shape.
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        ShowInTaskbar = false;
        UseLayoutRounding = true;
        FlowDirection = FlowDirection.LeftToRight;

        // Any failure while building the icon is swallowed, and the window keeps its default icon.
        try { Icon = new BitmapImage(new Uri(StringTable.TextAt10264())); } catch { }

        // The 14-pixel margin leaves transparent space around the panel so the drop shadow can
        // render inside the window bounds.
        var root = new Border
        {
            Background = ThemeBrushes.Panel,
            BorderBrush = ThemeBrushes.Border,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(14),
            Margin = new Thickness(14),
            Effect = new DropShadowEffect
            {
                Color = Colors.Black,
                BlurRadius = 24,
                ShadowDepth = 4,
                Opacity = 0.5
            }
        };
        Border shell = root;
        // Left presses that reach the window start a window drag; elements that mark the press
        // handled, such as buttons and the cards below, never trigger it.
        MouseLeftButtonDown += OnDragWindow;

        var content = new StackPanel { Margin = new Thickness(26, 22, 26, 20) };

        // Title bar
        var titleBar = new Grid();
        titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        var header = new StackPanel();
        header.Children.Add(Text(StringTable.TextAt10311(), 10.5, true, ThemeBrushes.AccentBright));
        var headTitle = Text(StringTable.TextAt10329(), 22, true, ThemeBrushes.Text);
        headTitle.Margin = new Thickness(0, 4, 0, 0);
        header.Children.Add(headTitle);
        var subtitle = Text(StringTable.TextAt10356(), 12.5, false, ThemeBrushes.Muted);
        subtitle.Margin = new Thickness(0, 4, 0, 0);
        header.Children.Add(subtitle);
        titleBar.Children.Add(header);

        // Close (x)
        var close = new Button
        {
            Content = StringTable.TextAt8655(),
            Width = 30,
            Height = 30,
            FontSize = 18,
            Cursor = Cursors.Hand,
            VerticalAlignment = VerticalAlignment.Top,
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(0),
            Foreground = ThemeBrushes.Muted,
            ToolTip = StringTable.TextAt10402()
        };
        close.Click += OnClose;
        Grid.SetColumn(close, 1);
        titleBar.Children.Add(close);

        content.Children.Add(titleBar);

        // Two option cards
        var cardsRow = new Grid { Margin = new Thickness(0, 18, 0, 0) };
        cardsRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        cardsRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14) });
        cardsRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        for (var i = 0; i < Options.Length; i++)
        {
            var card = BuildCard(Options[i]);
            // Index i maps to columns 0 and 2, which leaves column 1 as the fixed 14-pixel gap
            // between the two cards.
            Grid.SetColumn(card, i * 2);
            cardsRow.Children.Add(card);
        }
        content.Children.Add(cardsRow);

        // Note
        var note = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 14, 0, 0) };
        // Uses the font-taking overload with certain set to false, so the glyph is aligned left
        // and top, and its right margin separates it from the wrapping note text.
        note.Children.Add(Text(StringTable.TextAt10434(), 13, ThemeBrushes.Muted, new Thickness(0, 1, 8, 0), certain: false));
        var noteText = Text(StringTable.TextAt10437(),
            11.5, false, ThemeBrushes.Muted);
        noteText.TextWrapping = TextWrapping.Wrap;
        note.Children.Add(noteText);
        content.Children.Add(note);

        // Confirm button
        var confirmRow = new Grid { Margin = new Thickness(0, 16, 0, 0) };
        confirmRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        confirmRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        var confirm = new Button
        {
            Content = StringTable.TextAt10512(),
            MinWidth = 150,
            Height = 40,
            Padding = new Thickness(18, 0, 18, 0)
        };
        // If the application has no resource under that key, or the resource is not a Style, the
        // button keeps its default look.
        if (Application.Current.TryFindResource(StringTable.TextAt10520()) is Style primary) confirm.Style = primary;
        confirm.Click += OnConfirm;
        Grid.SetColumn(confirm, 1);
        confirmRow.Children.Add(confirm);
        content.Children.Add(confirmRow);

        // Only the content inside the ScrollViewer scrolls; the rounded root border stays fixed
        // around it.
        shell.Child = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = content };
        Content = root;
        // This call must come after every card is built, because it indexes the cards and radios
        // dictionaries directly and would throw KeyNotFoundException for a missing key.
        ApplySelection();
    }

    /// <summary>
    /// Registers the finished card and its radio under option.Key so that ApplySelection can
    /// restyle them later; the click handlers close over this option.
    /// </summary>
    private Border BuildCard(EngineOption option)
    {
        // The accent is resolved once per card. The same brush colors the icon, the tagline, the
        // bullets and the badges, and the tinted backgrounds are derived from it.
        var accent = option.Color();
        var stack = new StackPanel();

        // Top row: name block + radio
        var top = new Grid();
        top.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        top.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        top.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        // Tinted with alpha 46 gives roughly 18 percent opacity (46/255) of the accent behind the
        // icon glyph.
        var iconBadge = new Border
        {
            Width = 46,
            Height = 46,
            CornerRadius = new CornerRadius(12),
            Background = Tinted(accent, 46),
            Child = Text(option.Icon, 22, accent, new Thickness(0), certain: true)
        };
        top.Children.Add(iconBadge);

        var nameStack = new StackPanel { Margin = new Thickness(12, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        nameStack.Children.Add(Text(option.Name, 19, true, ThemeBrushes.Text));
        nameStack.Children.Add(Text(option.Tagline, 12, false, accent));
        Grid.SetColumn(nameStack, 1);
        top.Children.Add(nameStack);

        var radio = new Border
        {
            Width = 24,
            Height = 24,
            CornerRadius = new CornerRadius(12),
            BorderThickness = new Thickness(2),
            VerticalAlignment = VerticalAlignment.Top,
            Child = Text(StringTable.TextAt10543(), 12, ThemeBrushes.Background, new Thickness(0), certain: true)
        };
        // Uses indexer assignment rather than Add, so a repeated key replaces the earlier radio
        // instead of throwing.
        radios[option.Key] = radio;
        Grid.SetColumn(radio, 2);
        top.Children.Add(radio);

        stack.Children.Add(top);

        // Feature bullets
        var features = new StackPanel { Margin = new Thickness(0, 16, 0, 0) };
        foreach (var f in option.Features)
        {
            var row = new Grid { Margin = new Thickness(0, 0, 0, 10) };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(26) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Features marked Warn get the theme warning brush for their bullet; all other
            // features use the option's accent.
            var bulletColor = f.Warn ? ThemeBrushes.Warning : accent;
            var icon = Text(f.Icon, 14, bulletColor, new Thickness(0, 1, 0, 0), certain: false);
            icon.VerticalAlignment = VerticalAlignment.Top;
            row.Children.Add(icon);
            var txt = Text(f.Text, 12.5, false, ThemeBrushes.Text);
            txt.TextWrapping = TextWrapping.Wrap;
            Grid.SetColumn(txt, 1);
            row.Children.Add(txt);
            features.Children.Add(row);
        }
        stack.Children.Add(features);

        // Best-for badge
        var badge = new Border
        {
            Background = Tinted(accent, 38),
            CornerRadius = new CornerRadius(12),
            Padding = new Thickness(10, 4, 10, 4),
            HorizontalAlignment = HorizontalAlignment.Left,
            Margin = new Thickness(0, 4, 0, 0),
            Child = Text(option.BestFor, 11.5, true, accent)
        };
        stack.Children.Add(badge);

        var card = new Border
        {
            Child = stack,
            Padding = new Thickness(18),
            CornerRadius = new CornerRadius(14),
            BorderThickness = new Thickness(2),
            Cursor = Cursors.Hand
        };
        // Marking the press handled stops it from bubbling to the window's OnDragWindow handler,
        // so clicking a card selects it instead of starting a window drag.
        card.MouseLeftButtonDown += (_, e) => e.Handled = true;
        // Selection happens when the button is released. The handler updates SelectedEngine and
        // then restyles every card, so only the card whose key matches looks selected.
        card.MouseLeftButtonUp += (_, _) => { SelectedEngine = option.Key; ApplySelection(); };
        cards[option.Key] = card;
        return card;
    }

    /// <summary>
    /// Derives all styling from SelectedEngine alone, so it can be called any number of times. Each
    /// call creates fresh tinted brushes for the selected card.
    /// </summary>
    private void ApplySelection()
    {
        foreach (var option in Options)
        {
            var selected = option.Key == SelectedEngine;
            var accent = option.Color();

            var card = cards[option.Key];
            card.BorderBrush = selected ? accent : ThemeBrushes.Border;
            card.Background = selected ? Tinted(accent, 26) : ThemeBrushes.Card;
            // Unselected cards are dimmed to 0.88 opacity as well as losing the accent border and
            // tint.
            card.Opacity = selected ? 1.0 : 0.88;

            var radio = radios[option.Key];
            radio.Background = selected ? accent : Brushes.Transparent;
            radio.BorderBrush = selected ? accent : ThemeBrushes.Border;
            // Only the selected radio shows its check glyph. The glyph is hidden rather than
            // removed, so changing the selection only flips Visibility.
            if (radio.Child is UIElement check)
                check.Visibility = selected ? Visibility.Visible : Visibility.Hidden;
        }
    }

    /// <summary>
    /// Returns a frozen solid brush with the source brush's RGB and the given alpha; a brush that
    /// is not a SolidColorBrush, or a null one, yields gray. For example, an accent with alpha 26
    /// comes out at about 10 percent opacity (26/255).
    /// </summary>
    private static Brush Tinted(Brush brush, byte alpha)
    {
        var color = (brush as SolidColorBrush)?.Color ?? Colors.Gray;
        var b = new SolidColorBrush(Color.FromArgb(alpha, color.R, color.G, color.B));
        // Freezing makes the brush immutable, which lets WPF share it without tracking changes.
        b.Freeze();
        return b;
    }

    /// <summary>
    /// Used for glyph-style text. It applies the Display font; with certain set to true it centers
    /// the text both ways inside its parent, as in the icon badge and radio, and with false it
    /// aligns the text left and top.
    /// </summary>
    private static TextBlock Text(string value, double size, Brush brush, Thickness margin, bool certain = false) => new()
    {
        Text = value,
        FontFamily = Display,
        FontSize = size,
        Foreground = brush,
        Margin = margin,
        HorizontalAlignment = certain ? HorizontalAlignment.Center : HorizontalAlignment.Left,
        VerticalAlignment = certain ? VerticalAlignment.Center : VerticalAlignment.Top
    };

    /// <summary>
    /// Used for labels. It keeps the inherited font family, uses SemiBold when bold is true and
    /// Normal otherwise, and sets no margin.
    /// </summary>
    private static TextBlock Text(string value, double size, bool bold, Brush brush) => new()
    {
        Text = value,
        FontSize = size,
        Foreground = brush,
        FontWeight = bold ? FontWeights.SemiBold : FontWeights.Normal
    };

    private sealed record EngineFeature(string Icon, string Text, bool Warn = false);

    /// <summary>
    /// Key and Name are separate fields, although both Options entries pass the same value for
    /// each.
    /// </summary>
    private sealed record EngineOption(
        string Key,
        string Name,
        string Tagline,
        string Icon,
        string BestFor,
        Func<Brush> Color,
        EngineFeature[] Features);

    private void OnDragWindow(object sender, MouseButtonEventArgs e)
    {
        // DragMove throws when the left button is not down, so the button state is checked first
        // and any remaining exception is ignored.
        if (e.ButtonState == MouseButtonState.Pressed) { try { DragMove(); } catch { } }
    }

    /// <summary>
    /// Setting DialogResult closes a window opened with ShowDialog and throws on a window that was
    /// not. Close and confirm both report true, so the result alone cannot tell the two buttons
    /// apart; SelectedEngine holds the choice either way.
    /// </summary>
    private void OnClose(object sender, RoutedEventArgs e) => DialogResult = true;

    private void OnConfirm(object sender, RoutedEventArgs e) => DialogResult = true;
}
