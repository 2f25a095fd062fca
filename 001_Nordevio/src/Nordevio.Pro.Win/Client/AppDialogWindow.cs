/*
 * A custom replacement for the standard message box. The constructor takes message, title, button
 * set and icon, then fills in the texts, the icon glyph and the button labels, and chooses a
 * right-to-left or left-to-right layout. The public Configure*, ShowErrorDetails and
 * InitializeWindow methods rewrite that state after construction, so each must be called after the
 * constructor and before the window is shown. Each click handler maps the constructor's button set
 * to a MessageBoxResult kept in Result. The static ShowMessage builds a non-modal, non-activating
 * topmost toast from the same class.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ApiClient;
using Resources;

namespace Nordevio.Client;

public partial class AppDialogWindow : Window
{
    /// <summary>
    /// Index passed to Get/SetWindowLong to read or write the window's extended style bits.
    /// </summary>
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_NOACTIVATE = 0x08000000;
    private const int WS_EX_TOOLWINDOW = 0x00000080;

    /// <summary>
    /// Fixed at construction and used only by the click handlers to choose a result; later
    /// Configure calls relabel buttons without changing this mapping.
    /// </summary>
    private readonly MessageBoxButton _buttons;
    private MessageBoxResult _result;
    /// <summary>
    /// When non-null (set only by ShowErrorDetails), the secondary button copies this text to the
    /// clipboard instead of closing the window.
    /// </summary>
    private string? _copyText;
    /// <summary>
    /// True only for windows made by ShowMessage. They are shown with Show rather than ShowDialog,
    /// so the click handlers must not set DialogResult, which WPF allows only on modal windows.
    /// </summary>
    private bool _isToast;

    public MessageBoxResult Result => _result;

    /// <summary>
    /// Loaded handler attached by InitializeWindow. It restores a minimized window and brings it to
    /// the foreground. Any exception is swallowed, so a failed activation leaves the window open
    /// but unfocused.
    /// </summary>
    private void EnsureActivated(object? sender, RoutedEventArgs e)
    {
        try
        {
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
            this.Activate();
            this.Focus();
        }
        catch { }
    }

    // ═══════════════════════════════════════════════════════════
    // Toast
    // ═══════════════════════════════════════════════════════════
    public static void ShowMessage(string message, string title)
    {
        // The caller's title becomes the body text through the constructor's message parameter.
        // ConfigureHeaderText then puts the caller's message in the headline and replaces the
        // window title.
        var toast = new AppDialogWindow(title, StringTable.TextAt7297(), MessageBoxButton.OK, MessageBoxImage.Information);
        toast.ConfigureHeaderText(message);
        toast._isToast = true;

        // Together with WS_EX_NOACTIVATE below, this keeps the toast from taking focus away from
        // the window the user is working in.
        toast.ShowActivated = false;
        toast.Topmost = true;
        toast.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        // The native handle only exists from SourceInitialized onward, and setting the style here
        // applies it before the window first appears. WS_EX_TOOLWINDOW also keeps the toast off
        // the taskbar and out of Alt+Tab.
        toast.SourceInitialized += (s, e) =>
        {
            var h = new System.Windows.Interop.WindowInteropHelper(toast).Handle;
            SetWindowLong(h, GWL_EXSTYLE, GetWindowLong(h, GWL_EXSTYLE) | WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW);
        };
        toast.Show();
    }

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    // ═══════════════════════════════════════════════════════════
    // Public parameterised constructor
    // ═══════════════════════════════════════════════════════════
    public AppDialogWindow(string message, string title,
                           MessageBoxButton buttons, MessageBoxImage icon)
    {
        // Must run first, because every later step writes to named elements that it creates.
        InitializeComponent();
        PersianTextFixer.HookWindow(this);

        _buttons = buttons;

        // Under the Persian locale both strings go through the localizer; otherwise they pass
        // through the converter. In both cases the converted values, not the originals, feed the
        // title fallback and the script check below.
        if (Localizer.IsPersian)
        {
            message = Localizer.TranslateText(message);
            title = Localizer.TranslateText(title);
        }
        else
        {
            message = PersianTextConverter.Convert(message);
            title = PersianTextConverter.Convert(title);
        }

        // A blank or whitespace-only title falls back to a table string.
        DialogTitleText.Text = string.IsNullOrWhiteSpace(title) ? StringTable.TextAt624() : title;
        DialogHeadlineText.Text = GetDefaultHeadline(icon);
        DialogMessageText.Text = message ?? string.Empty;

        ApplyIcon(icon);
        ApplyButtons(buttons);

        // The right-to-left layout is chosen if the locale is Persian or either string holds
        // Arabic-script characters. For example, an English locale with a Persian message still
        // gets the right-to-left layout.
        var hasPersian = Localizer.IsPersian || ContainsText(message) || ContainsText(title);
        if (hasPersian)
        {
            ApplyPersianLayout();
            // Runs after ApplyButtons so that its labels overwrite the ones ApplyButtons just set.
            ApplyPersianButtons(buttons);
        }
        else
        {
            ApplyDefaultLayout();
        }
    }

    private void ApplyPersianLayout()
    {
        // FindResource throws if the key is missing, so the font resource must exist in the
        // window's or application's resources.
        var font = (FontFamily)FindResource(StringTable.TextAt7317());

        DialogTitleText.FlowDirection = FlowDirection.RightToLeft;
        DialogTitleText.TextAlignment = TextAlignment.Left;
        DialogTitleText.FontFamily = font;

        DialogHeadlineText.FlowDirection = FlowDirection.RightToLeft;
        DialogHeadlineText.TextAlignment = TextAlignment.Left;
        DialogHeadlineText.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        DialogHeadlineText.FontFamily = font;

        DialogMessageText.FlowDirection = FlowDirection.RightToLeft;
        DialogMessageText.TextAlignment = TextAlignment.Left;
        DialogMessageText.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        DialogMessageText.FontFamily = font;

        // The title bar is mirrored only when the title itself holds Arabic-script characters. A
        // Persian message with a Latin-script title keeps a left-to-right title bar.
        TitleBarGrid.FlowDirection = ContainsText(DialogTitleText.Text)
            ? FlowDirection.RightToLeft
            : FlowDirection.LeftToRight;

        if (DialogTextPanel.Parent is Grid outerGrid)
            outerGrid.FlowDirection = FlowDirection.RightToLeft;

        DialogTextPanel.FlowDirection = FlowDirection.RightToLeft;
    }

    private void ApplyPersianButtons(MessageBoxButton buttons)
    {
        var font = (FontFamily)FindResource(StringTable.TextAt7317());

        // Only the three icon-derived headlines are replaced; any other headline, including the
        // default one, is returned unchanged by TranslateHeadline.
        DialogHeadlineText.Text = TranslateHeadline(DialogHeadlineText.Text);

        switch (buttons)
        {
            case MessageBoxButton.OK:
                PrimaryButton.Content = StringTable.TextAt7330();
                break;
            case MessageBoxButton.OKCancel:
                PrimaryButton.Content = StringTable.TextAt7330();
                SecondaryButton.Content = StringTable.TextAt7338();
                break;
            // Covers YesNo, YesNoCancel and any other value. It sets both buttons even when
            // ApplyButtons left the secondary one collapsed.
            default:
                PrimaryButton.Content = StringTable.TextAt7350();
                SecondaryButton.Content = StringTable.TextAt7356();
                break;
        }

        PrimaryButton.FontFamily = font;
        SecondaryButton.FontFamily = font;
    }

    /// <summary>
    /// Matches exactly the strings GetDefaultHeadline returns for Error, Warning and Question,
    /// mapping each to its counterpart. It relies on both methods reading the same table entries.
    /// </summary>
    private static string TranslateHeadline(string headline)
    {
        if (headline == StringTable.TextAt7362())
            return StringTable.TextAt7414();
        if (headline == StringTable.TextAt7382())
            return StringTable.TextAt7438();
        if (headline == StringTable.TextAt7400())
            return StringTable.TextAt7446();
        return headline;
    }

    /// <summary>
    /// Error, Warning and Question get their own headlines; every other icon, including None and
    /// Information, gets the same fallback string used for blank titles.
    /// </summary>
    private static string GetDefaultHeadline(MessageBoxImage icon)
        => icon switch
        {
            MessageBoxImage.Error => StringTable.TextAt7362(),
            MessageBoxImage.Warning => StringTable.TextAt7382(),
            MessageBoxImage.Question => StringTable.TextAt7400(),
            _ => StringTable.TextAt624()
        };

    // ═══════════════════════════════════════════════════════════
    // Icon
    // ═══════════════════════════════════════════════════════════
    private void ApplyIcon(MessageBoxImage icon)
    {
        // Clears both icon parts first, so only the text glyph set below is visible; the path is
        // never given data here.
        DialogIconPath.Data = null;
        DialogIconText.Text = string.Empty;

        switch (icon)
        {
            case MessageBoxImage.Error:
                DialogIconText.Text = StringTable.TextAt7476();
                DialogIconText.Foreground = (System.Windows.Media.Brush)FindResource(StringTable.TextAt7477());
                break;

            // Shares its glyph with Error and differs only in the brush resource.
            case MessageBoxImage.Warning:
                DialogIconText.Text = StringTable.TextAt7476();
                DialogIconText.Foreground = (System.Windows.Media.Brush)FindResource(StringTable.TextAt7493());
                break;

            case MessageBoxImage.Question:
                DialogIconText.Text = StringTable.TextAt7510();
                DialogIconText.Foreground = (System.Windows.Media.Brush)FindResource(StringTable.TextAt7511());
                break;

            // Uses the same brush as Question but a different glyph.
            default:
                DialogIconText.Text = StringTable.TextAt7533();
                DialogIconText.Foreground = (System.Windows.Media.Brush)FindResource(StringTable.TextAt7511());
                break;
        }
    }

    // ═══════════════════════════════════════════════════════════
    // Default LTR layout
    // ═══════════════════════════════════════════════════════════
    private void ApplyDefaultLayout()
    {
        // Restore outer container direction
        if (DialogTextPanel.Parent is Grid o)
            o.FlowDirection = FlowDirection.LeftToRight;

        DialogTitleText.FlowDirection = FlowDirection.LeftToRight;
        DialogTitleText.TextAlignment = TextAlignment.Left;

        DialogHeadlineText.FlowDirection = FlowDirection.LeftToRight;
        DialogHeadlineText.TextAlignment = TextAlignment.Left;
        DialogHeadlineText.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
        // ClearValue removes the local font set by a Persian layout, so the style or inherited
        // font applies again. The title text's font is not cleared.
        DialogHeadlineText.ClearValue(System.Windows.Controls.TextBlock.FontFamilyProperty);

        DialogMessageText.FlowDirection = FlowDirection.LeftToRight;
        DialogMessageText.TextAlignment = TextAlignment.Left;
        DialogMessageText.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        DialogMessageText.ClearValue(System.Windows.Controls.TextBlock.FontFamilyProperty);
    }

    public void ShowErrorDetails(string message)
    {
        // Storing the text here switches the secondary button into copy mode (see
        // SecondaryButton_Click). The original message is copied, without the table strings
        // wrapped around it for display.
        _copyText = message ?? string.Empty;
        DialogTitleText.Text = StringTable.TextAt7534();
        DialogHeadlineText.Text = StringTable.TextAt7563();
        DialogMessageText.Text = StringTable.TextAt7612() + _copyText + StringTable.TextAt7632();

        var parentGrid = DialogTextPanel.Parent as Grid;
        if (parentGrid != null) parentGrid.FlowDirection = FlowDirection.LeftToRight;
        DialogTextPanel.FlowDirection = FlowDirection.LeftToRight;
        DialogTitleText.FlowDirection = FlowDirection.LeftToRight;
        DialogTitleText.TextAlignment = TextAlignment.Right;
        DialogTitleText.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        DialogTitleText.FontFamily = (FontFamily)FindResource(StringTable.TextAt7317());

        DialogHeadlineText.FlowDirection = FlowDirection.LeftToRight;
        DialogHeadlineText.TextAlignment = TextAlignment.Right;
        DialogHeadlineText.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        DialogHeadlineText.FontFamily = (FontFamily)FindResource(StringTable.TextAt7317());

        DialogMessageText.FlowDirection = FlowDirection.LeftToRight;
        DialogMessageText.TextAlignment = TextAlignment.Right;
        DialogMessageText.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        DialogMessageText.FontFamily = (FontFamily)FindResource(StringTable.TextAt7317());

        // Made visible even for an OK-only dialog, so the copy action is always offered.
        SecondaryButton.Visibility = Visibility.Visible;
        SecondaryButton.Content = StringTable.TextAt7777();
        SecondaryButton.FlowDirection = FlowDirection.RightToLeft;
        SecondaryButton.FontFamily = (FontFamily)FindResource(StringTable.TextAt7317());

        PrimaryButton.Content = StringTable.TextAt7330();
        PrimaryButton.FlowDirection = FlowDirection.RightToLeft;
        PrimaryButton.FontFamily = (FontFamily)FindResource(StringTable.TextAt7317());
    }

    /// <summary>
    /// Replaces the title and both texts and forces the right-to-left layout whatever the locale.
    /// Click results still follow the constructor's button set, so the primary button reports OK or
    /// Yes and the secondary one Cancel or No.
    /// </summary>
    public void ConfigureCustomButtons(string detectedType, string detectedValue, string applyLabel, string secondaryText)
    {
        var font = (FontFamily)FindResource(StringTable.TextAt7317());
        DialogTitleText.Text = StringTable.TextAt7788();
        DialogHeadlineText.Text = detectedType;
        DialogMessageText.Text = detectedValue;

        ApplyPersianLayout();

        PrimaryButton.Content = applyLabel;
        PrimaryButton.FontFamily = font;
        PrimaryButton.FlowDirection = FlowDirection.RightToLeft;
        // Each button gets its own template, parsed freshly by CreateToastDialogButtonTemplate.
        PrimaryButton.Template = CreateToastDialogButtonTemplate();
        PrimaryButton.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(21, 101, 66));
        PrimaryButton.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(34, 139, 92));
        PrimaryButton.Foreground = System.Windows.Media.Brushes.White;

        // A blank or whitespace-only secondary text hides the button entirely.
        SecondaryButton.Visibility = string.IsNullOrWhiteSpace(secondaryText) ? Visibility.Collapsed : Visibility.Visible;
        SecondaryButton.Content = secondaryText ?? string.Empty;
        SecondaryButton.FontFamily = font;
        SecondaryButton.FlowDirection = FlowDirection.RightToLeft;
        SecondaryButton.Template = CreateToastDialogButtonTemplate();
        SecondaryButton.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(168, 45, 62));
        SecondaryButton.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(204, 75, 91));
        SecondaryButton.Foreground = System.Windows.Media.Brushes.White;
    }

    /// <summary>
    /// Resets text direction to left-to-right even if the constructor chose the right-to-left
    /// layout. It also keeps the window on top and activates it once it has loaded.
    /// </summary>
    public void InitializeWindow()
    {
        ApplyDefaultLayout();
        Topmost = true;
        Loaded += EnsureActivated;
    }

    public void ConfigureHeaderText(string message)
    {
        DialogTitleText.Text = StringTable.TextAt7297();
        // A blank message falls back to a table string for the headline.
        DialogHeadlineText.Text = string.IsNullOrWhiteSpace(message) ? StringTable.TextAt8410() : message;

        DialogTitleText.FlowDirection = FlowDirection.RightToLeft;
        DialogTitleText.TextAlignment = TextAlignment.Right;
        DialogHeadlineText.FlowDirection = FlowDirection.RightToLeft;
        DialogHeadlineText.TextAlignment = TextAlignment.Left;
        DialogHeadlineText.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        DialogHeadlineText.FontFamily = (FontFamily)FindResource(StringTable.TextAt7317());
        DialogMessageText.FlowDirection = FlowDirection.RightToLeft;
        DialogMessageText.TextAlignment = TextAlignment.Justify;
        DialogMessageText.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        DialogMessageText.FontFamily = (FontFamily)FindResource(StringTable.TextAt7317());
    }

    // ═══════════════════════════════════════════════════════════
    // Buttons
    // ═══════════════════════════════════════════════════════════
    private void ApplyButtons(MessageBoxButton buttons)
    {
        // Collapsed by default, so OK and any unmatched value show only the primary button.
        SecondaryButton.Visibility = Visibility.Collapsed;

        switch (buttons)
        {
            case MessageBoxButton.OK:
                PrimaryButton.Content = StringTable.TextAt8422();
                break;
            case MessageBoxButton.OKCancel:
                SecondaryButton.Visibility = Visibility.Visible;
                SecondaryButton.Content = StringTable.TextAt8424();
                PrimaryButton.Content = StringTable.TextAt8422();
                break;
            case MessageBoxButton.YesNo:
                SecondaryButton.Visibility = Visibility.Visible;
                SecondaryButton.Content = StringTable.TextAt8430();
                PrimaryButton.Content = StringTable.TextAt8432();
                break;
            // Shows the same two buttons as YesNo; Cancel can then be reached only through the
            // close button.
            case MessageBoxButton.YesNoCancel:
                SecondaryButton.Visibility = Visibility.Visible;
                SecondaryButton.Content = StringTable.TextAt8430();
                PrimaryButton.Content = StringTable.TextAt8432();
                break;
        }
    }

    // ═══════════════════════════════════════════════════════════
    // Event handlers
    // ═══════════════════════════════════════════════════════════
    private void PrimaryButton_Click(object sender, RoutedEventArgs e)
    {
        // Yes for the two Yes/No sets; OK for everything else, including OK-only and OKCancel.
        _result = _buttons switch
        {
            MessageBoxButton.YesNo         => MessageBoxResult.Yes,
            MessageBoxButton.YesNoCancel   => MessageBoxResult.Yes,
            _                              => MessageBoxResult.OK
        };
        if (!_isToast) this.DialogResult = true;
        Close();
    }

    private void SecondaryButton_Click(object sender, RoutedEventArgs e)
    {
        // In copy mode the click only copies and relabels the button, and the window stays open.
        // If the clipboard call throws, a different label is shown instead.
        if (_copyText != null)
        {
            try
            {
                Clipboard.SetText(_copyText);
                this.SecondaryButton.Content = StringTable.TextAt8435();
            }
            catch { this.SecondaryButton.Content = StringTable.TextAt8450(); }
            return;
        }

        // No for the Yes/No sets; Cancel for OKCancel and any other value.
        _result = _buttons switch
        {
             MessageBoxButton.OKCancel   => MessageBoxResult.Cancel,
            MessageBoxButton.YesNo         => MessageBoxResult.No,
            MessageBoxButton.YesNoCancel   => MessageBoxResult.No,
            _                              => MessageBoxResult.Cancel
        };
        if (!_isToast) this.DialogResult = false;
        Close();
    }

    /// <summary>
    /// Leaves DialogResult unset, so a modal caller's ShowDialog returns false; Result is the
    /// reliable outcome. Here YesNoCancel yields Cancel, unlike the secondary button's No.
    /// </summary>
    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        _result = _buttons switch
        {
            MessageBoxButton.YesNo       => MessageBoxResult.No,
            MessageBoxButton.YesNoCancel => MessageBoxResult.Cancel,
            MessageBoxButton.OKCancel    => MessageBoxResult.Cancel,
            _                            => MessageBoxResult.OK
        };
        Close();
    }

    private void TitleBar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // DragMove throws unless the left button is down, so the state is checked first.
        if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
            DragMove();
    }

    /// <summary>
    /// True if any character falls in the Arabic, Arabic Supplement, or Arabic Presentation Forms A
    /// and B blocks. Null or empty input gives false.
    /// </summary>
    private static bool ContainsText(string? text)
        => !string.IsNullOrEmpty(text) && text!.Any(c =>
            (c >= '\u0600' && c <= '\u06FF') ||
            (c >= '\u0750' && c <= '\u077F') ||
            (c >= '\uFB50' && c <= '\uFEFF'));

    /// <summary>
    /// Parses a XAML markup string from the table on every call, so each caller gets a separate
    /// template. Malformed markup would throw from XamlReader.Parse.
    /// </summary>
    private static System.Windows.Controls.ControlTemplate CreateToastDialogButtonTemplate()
    {
        return (System.Windows.Controls.ControlTemplate)System.Windows.Markup.XamlReader.Parse(StringTable.TextAt7802());
    }
}
