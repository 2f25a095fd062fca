/*
 * Translates the text of every open WPF window into Persian and puts the original text back when
 * the language changes. The file also has an HTTP handler that moves requests to fallback hosts.
 * Initialize subscribes to Localizer.Changed and starts a 200 ms timer; both call RefreshAll,
 * which walks the visual tree of each presentation source through the recursive Apply. The
 * per-property Apply records the original and translated text in StickyValues and the replaced
 * styling in Styled, and Restore or a non-Persian pass reads both to undo the changes.
 * HostRewriteHandler sends first to the request's own host, blocks it for a cooldown after
 * repeated failures, and then tries each fallback host with a cloned request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Application = System.Windows.Application;
using FlowDirection = System.Windows.FlowDirection;
using FontFamily = System.Windows.Media.FontFamily;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Image = System.Windows.Controls.Image;
using ToolTip = System.Windows.Controls.ToolTip;

namespace ApiClient;

public static class PersianTextFixer
{
    /// <summary>
    /// Holds the original and translated text for each object and property. The table holds its
    /// keys weakly, so an entry goes away when its element is collected.
    /// </summary>
    private static readonly ConditionalWeakTable<DependencyObject, Dictionary<DependencyProperty, OriginalValueState>> StickyValues = new();
    /// <summary>
    /// Holds the local values captured before styling, with UnsetValue meaning there was none, for
    /// RestoreStyle to use. An entry here also marks the element as already styled.
    /// </summary>
    private static readonly ConditionalWeakTable<DependencyObject, Dictionary<DependencyProperty, object?>> Styled = new();
    /// <summary>
    /// Weak references to objects that got a translation, so Restore can find them. The same object
    /// can be added more than once.
    /// </summary>
    private static readonly List<WeakReference<DependencyObject>> TrackedObjects = new();
    /// <summary>
    /// Windows that already have a LayoutUpdated handler; the stored value is unused.
    /// </summary>
    private static readonly ConditionalWeakTable<Window, object?> HookedWindows = new();
    private static readonly Regex GeometricArrowPattern = new(Resources.StringTable.ary(), RegexOptions.Compiled);
    private static DispatcherTimer? _lateRefreshTimer;
    /// <summary>
    /// The number of refresh passes still allowed after leaving Persian, so that elements built
    /// late are also reverted.
    /// </summary>
    private static int _lateRefreshTicks;
    private static FontFamily? _persianFont;
    /// <summary>
    /// Reentrancy guard, because the SetValue calls inside Apply can raise LayoutUpdated again.
    /// </summary>
    private static bool _updatingWindowLayout;

    /// <summary>
    /// Resolved once and then cached: the application resource lookup is tried first, and a
    /// FontFamily built from the fallback name is used when it fails.
    /// </summary>
    private static FontFamily PersianFont => _persianFont ??= Application.Current?.TryFindResource(Resources.StringTable.TextAt7317()) as FontFamily ?? new FontFamily(Resources.StringTable.arg());

    public static void Initialize()
    {
        // An existing timer means Initialize already ran, so a repeated call does nothing.
        if (_lateRefreshTimer is not null)
            return;

        Localizer.Changed += () =>
        {
            // Every language change allows four timer passes. When leaving Persian, Restore first
            // reverts every tracked value.
            _lateRefreshTicks = 4;
            if (!Localizer.IsPersian)
                Restore();

            // Queued rather than called directly, so the full refresh runs after the change
            // handler returns, at the highest dispatcher priority.
            Application.Current?.Dispatcher.BeginInvoke(new Action(RefreshAll), DispatcherPriority.Send);
        };

        _lateRefreshTimer = new(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(200) };
        _lateRefreshTimer.Tick += (_, _) =>
        {
            // While Persian, every tick reapplies translations to new content. Otherwise a tick
            // refreshes only while passes remain, so four passes give about 800 ms of cleanup.
            if (Localizer.IsPersian)
            {
                RefreshAll();
                return;
            }

            if (_lateRefreshTicks <= 0)
                return;

            _lateRefreshTicks--;
            RefreshAll();
        };
        _lateRefreshTimer.Start();
        RefreshAll();
    }

    public static void HookWindow(Window window)
    {
        if (HookedWindows.TryGetValue(window, out _))
            return;

        HookedWindows.Add(window, new());
        window.LayoutUpdated += (_, _) =>
        {
            // This reads as updating || (!IsPersian && ticks <= 0), so the handler skips nested
            // passes and skips idle non-Persian windows.
            if (_updatingWindowLayout || !Localizer.IsPersian && _lateRefreshTicks <= 0)
                return;

            _updatingWindowLayout = true;
            // Exceptions are swallowed so that a failed translation cannot break layout.
            try { Apply(window, Localizer.IsPersian, 0); }
            catch { }
            finally { _updatingWindowLayout = false; }
        };

        // The handler is attached either way, but the immediate pass runs only in Persian mode.
        if (!Localizer.IsPersian)
            return;

        try { Apply(window, true, 0); }
        catch { }
    }

    private static void Restore()
    {
        try
        {
            foreach (var reference in TrackedObjects.ToArray())
            {
                // Skips objects that were collected and objects whose state a non-Persian Apply
                // already removed.
                if (!reference.TryGetTarget(out var target) || !StickyValues.TryGetValue(target, out var values))
                    continue;

                foreach (var (property, sticky) in values.ToArray())
                {
                    // Skipped entries never had text written, so they are only dropped.
                    if (sticky.IsSkipped)
                    {
                        values.Remove(property);
                        continue;
                    }

                    // Reverts only while the property still holds the translated text; text the
                    // application set in the meantime is kept.
                    if (target.GetValue(property) as string == sticky.TranslatedValue)
                        target.SetValue(property, sticky.OriginalValue);
                    if (sticky.StyleSource is not null)
                        RestoreStyle(sticky.StyleSource);
                    values.Remove(property);
                }
            }

            // Safe to clear, since every reachable entry was reverted or discarded above.
            TrackedObjects.Clear();
        }
        catch { }
    }

    public static void RefreshAll()
    {
        try
        {
            var persian = Localizer.IsPersian;
            foreach (var source in PresentationSource.CurrentSources)
            {
                if (source is PresentationSource { RootVisual: DependencyObject root })
                    Apply(root, persian);
            }
        }
        catch { }
    }

    /// <summary>
    /// Recursive walk, cut off at depth 200. Only the first matching switch case runs, so a Window
    /// gets its title translated but not its content.
    /// </summary>
    private static void Apply(DependencyObject element, bool persian, int depth = 0)
    {
        if (depth > 200)
            return;

        switch (element)
        {
            case TextBlock text: ApplyTextBlock(text, persian); break;
            case Window window:
                Apply(window, Window.TitleProperty, persian, null);
                break;
            case HeaderedContentControl headered:
                Apply(headered, HeaderedContentControl.HeaderProperty, persian, headered);
                Apply(headered, ContentControl.ContentProperty, persian, headered);
                break;
            case ContentControl content:
                Apply(content, ContentControl.ContentProperty, persian, content);
                break;
        }

        // Covers both a plain string tooltip and a ToolTip object whose content is a string.
        if (element is FrameworkElement frameworkElement && frameworkElement.ToolTip is string)
            Apply(frameworkElement, FrameworkElement.ToolTipProperty, persian, null);
        if (element is FrameworkElement withToolTip && withToolTip.ToolTip is ToolTip { Content: string } toolTip)
            Apply(toolTip, ContentControl.ContentProperty, persian, null);
        // Images, shapes and canvases get their flow direction handled separately so they are not
        // mirrored in Persian mode.
        if (element is Image or Shape or System.Windows.Controls.Canvas)
            Apply((FrameworkElement)element, persian);

        if (element is Visual or System.Windows.Media.Media3D.Visual3D)
        {
            var count = VisualTreeHelper.GetChildrenCount(element);
            for (var index = 0; index < count; index++)
                Apply(VisualTreeHelper.GetChild(element, index), persian, depth + 1);
        }

        // Container items such as ComboBoxItem or MenuItem are visited directly, even when the
        // visual walk does not reach them. Lists of 400 or more items are skipped.
        if (element is ItemsControl items && items.Items.Count > 0 && items.Items.Count < 400)
        {
            foreach (var item in items.Items)
            {
                if (item is ComboBoxItem or ListBoxItem or MenuItem or TabItem)
                    Apply((DependencyObject)item, persian, depth + 1);
            }
        }
    }

    private static void ApplyTextBlock(TextBlock text, bool persian)
    {
        // A local Text string is handled as one property, and the inlines are then ignored.
        if (text.ReadLocalValue(TextBlock.TextProperty) is string)
        {
            Apply(text, TextBlock.TextProperty, persian, text);
            return;
        }

        if (text.Inlines.Count == 0 || text.Inlines.Count > 12)
            return;

        // Only runs whose Text is a local string are counted.
        var runs = text.Inlines.OfType<Run>().Where(run => run.ReadLocalValue(Run.TextProperty) is string).ToList();
        // When there are at least two inlines and all of them are such runs, the non-blank texts
        // are joined and passed to GetVariants. For example, with the runs "A", " " and "B", "AB"
        // is passed with a count of 2. Item1[0] then goes to "A", Item1[1] goes to "B", and a
        // non-null Item2 goes to " ".
        if (persian && runs.Count > 1 && runs.Count == text.Inlines.Count)
        {
            var composite = runs.Where(run => !string.IsNullOrWhiteSpace(run.Text)).ToList();
            if (composite.Count > 1 && Localizer.GetVariants(string.Concat(composite.Select(run => run.Text)), composite.Count) is { } tokenized)
            {
                var index = 0;
                foreach (var run in runs)
                {
                    if (!string.IsNullOrWhiteSpace(run.Text))
                        Apply(run, Run.TextProperty, true, text, tokenized.Item1[index++]);
                    else if (tokenized.Item2 is not null)
                        Apply(run, Run.TextProperty, true, text, tokenized.Item2);
                }
                return;
            }
        }

        // Fallback that translates each run on its own. It is also the path that reverts the runs
        // when not Persian.
        foreach (var run in runs)
            Apply(run, Run.TextProperty, persian, text);
    }

    /// <summary>
    /// Handles one property. Only local, non-empty string values take part, and anything else drops
    /// the property's stored state.
    /// </summary>
    private static void Apply(DependencyObject target, DependencyProperty property, bool persian, DependencyObject? style, string? forced = null)
    {
        var toolTips = property == FrameworkElement.ToolTipProperty;
        if (target.ReadLocalValue(property) is not string current || current.Length == 0)
        {
            if (StickyValues.TryGetValue(target, out var stale))
                stale.Remove(property);
            return;
        }

        var states = StickyValues.GetOrCreateValue(target);
        // Text still equal to its translation is kept in Persian and reverted otherwise. Skipped
        // text that has not changed needs nothing. Any other value means the application replaced
        // the text, so the old state is discarded and the new text is treated as fresh.
        if (states.TryGetValue(property, out var state))
        {
            if (!state.IsSkipped && current == state.TranslatedValue)
            {
                if (!persian)
                {
                    target.SetValue(property, state.OriginalValue);
                    if (style is not null)
                        RestoreStyle(style);
                    states.Remove(property);
                }
                return;
            }
            if (state.IsSkipped && current == state.OriginalValue)
            {
                if (!persian)
                    states.Remove(property);
                return;
            }
            states.Remove(property);
        }

        if (!persian)
            return;

        // A translation forced from the run split wins. Tooltips go through Translate and all
        // other text through TranslateText.
        var translated = forced ?? (toolTips ? Localizer.Translate(current) : Localizer.TranslateText(current));
        // Unchanged text, or a TextBlock that IsIcon flags, is marked skipped so that later passes
        // leave it alone.
        if (translated == current || (style is TextBlock && IsIcon(style)))
        {
            states[property] = new() { OriginalValue = current, IsSkipped = true };
            return;
        }

        states[property] = new() { OriginalValue = current, TranslatedValue = translated, StyleSource = style };
        TrackedObjects.Add(new(target));
        // Once the list passes 4000 entries, references to collected objects are pruned.
        if (TrackedObjects.Count > 4000)
            TrackedObjects.RemoveAll(reference => !reference.TryGetTarget(out _));

        // The style is applied before the text is set, and the original style is captured first.
        if (style is not null)
            ApplyStyle(style);
        target.SetValue(property, translated);
    }

    /// <summary>
    /// Returns true when the element's DataContext is a non-null object that is not a
    /// DependencyObject, or when one of up to 40 visual ancestors is a ListBoxItem, TreeViewItem or
    /// DataGridRow.
    /// </summary>
    private static bool IsIcon(DependencyObject target)
    {
        if (target is FrameworkElement { DataContext: not null and not DependencyObject })
            return true;

        var parent = VisualTreeHelper.GetParent(target);
        for (var depth = 0; parent is not null && depth < 40; parent = VisualTreeHelper.GetParent(parent), depth++)
        {
            if (parent is ListBoxItem or TreeViewItem or DataGridRow)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Matches the trimmed string form of a Path's geometry against the pattern.
    /// </summary>
    private static bool IsGeometricArrow(Shape shape)
        => shape is System.Windows.Shapes.Path { Data: { } data } && GeometricArrowPattern.IsMatch((data.ToString() ?? string.Empty).Trim());

    private static void Apply(FrameworkElement element, bool persian)
    {
        if (!persian)
        {
            RestoreStyle(element);
            return;
        }

        // For arrow-shaped paths any earlier override is undone, so they take their parent's flow
        // direction.
        if (element is Shape shape && IsGeometricArrow(shape))
        {
            RestoreStyle(element);
            return;
        }

        if (Styled.TryGetValue(element, out _))
            return;
        // Nothing is changed when both the element and its logical parent are already
        // left-to-right.
        if (element.FlowDirection == FlowDirection.LeftToRight && element.Parent is FrameworkElement { FlowDirection: FlowDirection.LeftToRight })
            return;
        // The local FlowDirection is captured before it is forced, so that RestoreStyle can put it
        // back.
        Styled.Add(element, new() { [FrameworkElement.FlowDirectionProperty] = element.ReadLocalValue(FrameworkElement.FlowDirectionProperty) });
        element.FlowDirection = FlowDirection.LeftToRight;
    }

    /// <summary>
    /// A TextBlock gets right-to-left flow, the Persian font and a block line height; a Control
    /// gets only the font. For other types nothing is captured or recorded.
    /// </summary>
    private static void ApplyStyle(DependencyObject element)
    {
        if (Styled.TryGetValue(element, out _))
            return;

        var previous = new Dictionary<DependencyProperty, object?>();
        if (element is TextBlock text)
        {
            Capture(FrameworkElement.FlowDirectionProperty);
            Capture(TextBlock.FontFamilyProperty);
            Capture(TextBlock.LineHeightProperty);
            Capture(TextBlock.LineStackingStrategyProperty);
            Capture(FrameworkElement.HorizontalAlignmentProperty);
            Styled.Add(element, previous);

            // A stretched TextBlock that does not wrap, under a parent that is not right-to-left,
            // is aligned left. Its original alignment was captured above.
            if (VisualTreeHelper.GetParent(text) is not FrameworkElement { FlowDirection: FlowDirection.RightToLeft } &&
                text.TextWrapping == TextWrapping.NoWrap && text.HorizontalAlignment == HorizontalAlignment.Stretch)
            {
                text.HorizontalAlignment = HorizontalAlignment.Left;
            }
            text.FlowDirection = FlowDirection.RightToLeft;
            text.FontFamily = PersianFont;
            text.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
            // The line height is 1.55 times FontSize, rounded, with a minimum of 12. FontSize 12
            // gives 18.6 and so 19; FontSize 7 gives 10.85, rounded to 11 and raised to 12.
            text.LineHeight = Math.Max(12, Math.Round(text.FontSize * 1.55));
        }
        else if (element is System.Windows.Controls.Control control)
        {
            Capture(System.Windows.Controls.Control.FontFamilyProperty);
            Styled.Add(element, previous);
            control.FontFamily = PersianFont;
        }

        // ReadLocalValue returns UnsetValue when there is no local value, and RestoreStyle then
        // clears the property instead of setting it.
        void Capture(DependencyProperty property) => previous[property] = element.ReadLocalValue(property);
    }

    private static void RestoreStyle(DependencyObject element)
    {
        if (!Styled.TryGetValue(element, out var previous))
            return;
        foreach (var (property, value) in previous)
        {
            if (value == DependencyProperty.UnsetValue)
                element.ClearValue(property);
            else
                element.SetValue(property, value);
        }
        // Removing the entry lets ApplyStyle style the element again later.
        Styled.Remove(element);
    }

    /// <summary>
    /// When IsSkipped is set, the text was left untranslated and TranslatedValue stays empty.
    /// </summary>
    private sealed class OriginalValueState
    {
        public bool IsSkipped;
        public DependencyObject? StyleSource;
        public string OriginalValue = string.Empty;
        public string TranslatedValue = string.Empty;
    }
}

/// <summary>
/// Carries the HTTP status and an error code, and uses the error code as the message.
/// </summary>
public sealed class ApiException(int statusCode, string errorCode) : Exception(errorCode)
{
    public int StatusCode => statusCode;
    public string ErrorCode => errorCode;
}

public sealed class HostRewriteHandler(HttpMessageHandler inner, params string[] hosts) : DelegatingHandler(inner)
{
    /// <summary>
    /// The primary host is skipped for this long after it is blocked.
    /// </summary>
    private static readonly TimeSpan Cooldown = TimeSpan.FromMinutes(3);
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(6);
    private readonly string[] _hosts = hosts;
    private readonly object _sync = new();
    private DateTime _blockedUntil = DateTime.MinValue;
    private int _failures;

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        bool blocked;
        // The primary host can be blocked only when fallback hosts exist. With none, it is always
        // tried, without a timeout.
        lock (_sync)
            blocked = _hosts.Length > 0 && DateTime.UtcNow < _blockedUntil;
        if (!blocked)
        {
            try
            {
                // The linked source applies both the caller's cancellation and the 6 s timeout.
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                if (_hosts.Length > 0)
                    timeout.CancelAfter(RequestTimeout);
                var response = await base.SendAsync(request, timeout.Token);
                lock (_sync)
                    _failures = 0;
                return response;
            }
            catch (Exception) when (_hosts.Length > 0 && !cancellationToken.IsCancellationRequested)
            {
                lock (_sync)
                    if (++_failures >= 2)
                        _blockedUntil = DateTime.UtcNow + Cooldown;
            }
        }
        // For each host in turn, only the Host part of the URI is replaced. The first response is
        // returned, whatever its status, and if every host throws, the last exception is rethrown.
        Exception? last = null;
        foreach (var host in _hosts)
        {
            using var mirror = await CloneRequestAsync(request, new UriBuilder(request.RequestUri!) { Host = host }.Uri, cancellationToken);
            try
            {
                return await base.SendAsync(mirror, cancellationToken);
            }
            catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
            {
                last = ex;
            }
        }
        throw last!;
    }

    /// <summary>
    /// Copies the method, version, version policy and headers. The body is read fully into bytes
    /// and its content headers are copied.
    /// </summary>
    private static async Task<HttpRequestMessage> CloneRequestAsync(HttpRequestMessage request, Uri requestUri, CancellationToken cancellationToken)
    {
        var request2 = new HttpRequestMessage(request.Method, requestUri)
        {
            Version = request.Version,
            VersionPolicy = request.VersionPolicy
        };
        foreach (var header in request.Headers)
            request2.Headers.TryAddWithoutValidation(header.Key, header.Value);
        if (request.Content is not null)
        {
            var content = await request.Content.ReadAsByteArrayAsync(cancellationToken);
            var mediaType = request.Content.Headers.ContentType?.MediaType ?? Resources.StringTable.GetString6499();
            request2.Content = new ByteArrayContent(content);
            foreach (var header in request.Content.Headers)
                request2.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            // The fallback media type is used only when no Content-Type header came from the
            // original.
            request2.Content.Headers.ContentType ??= new MediaTypeHeaderValue(mediaType);
        }
        return request2;
    }
}
