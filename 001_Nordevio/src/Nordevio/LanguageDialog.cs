/*
 * Shows a borderless, always-on-top modal window that asks the user to pick Persian or English and
 * returns the pick as a language string. ChooseLanguage builds the dialog, blocks on ShowDialog
 * and then reads Choice. Each button writes its value to Choice before setting DialogResult, which
 * closes the window. Closing with Escape leaves Choice at its default. With no title bar, a
 * left-button drag on the outer border moves the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Resources;

namespace ApiClient;

/// <summary>
/// Language prompt that lets the user pick Persian or English.
/// </summary>
internal sealed class LanguageDialog : Window
{
    /// <summary>
    /// Starts at the same default value Localizer uses for non-Persian, so any close without a
    /// button click returns that default.
    /// </summary>
    public string Choice { get; private set; } = StringTable.TextAt10919();

    public static string ChooseLanguage()
    {
        var window = new LanguageDialog();
        // ShowDialog returns only after the window closes, so Choice is read after the user has
        // acted.
        window.ShowDialog();
        return window.Choice;
    }

    private LanguageDialog()
    {
        Title = "Welcome / خوش آمدید";
        Width = 440;
        Height = 250;
        ResizeMode = ResizeMode.NoResize;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        WindowStyle = WindowStyle.None;
        // WPF throws if AllowsTransparency is set while WindowStyle is anything other than None.
        // The transparent background lets the rounded Border corners show through.
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        Topmost = true;

        // A failure to load the icon is swallowed, and the window opens without it.
        try { Icon = BitmapFrame.Create(new Uri("pack://application:,,,/Assets/app-icon.ico")); }
        catch { /* fallback icon failure should never block the window */ }

        // Uses the application's font resource when it exists and is a FontFamily; otherwise, or
        // when there is no current Application, it falls back to a named family.
        var persianFont = Application.Current?.TryFindResource(StringTable.TextAt7317()) as FontFamily
                          ?? new FontFamily("B Nazanin");
        var accent = Color.FromRgb(105, 230, 203);

        var title = new TextBlock
        {
            Text = "Nordevio",
            Foreground = Brushes.White,
            FontSize = 18,
            FontWeight = FontWeights.SemiBold,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        var persianWelcome = new TextBlock
        {
            Text = StringTable.PersianWelcomeText(),
            FontFamily = persianFont,
            FlowDirection = FlowDirection.RightToLeft,
            Foreground = new SolidColorBrush(accent),
            FontSize = 16,
            Margin = new Thickness(0, 6, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        var prompt = new TextBlock
        {
            Text = "Choose your preferred language / زبان مورد نظر را انتخاب کنید",
            FontFamily = persianFont,
            Foreground = new SolidColorBrush(Color.FromRgb(158, 200, 185)),
            FontSize = 10.5,
            Margin = new Thickness(0, 10, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Center,
        };

        var buttons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 24, 0, 0),
        };
        // The Persian button carries the value Localizer.IsPersian compares against, and the
        // English button carries the default.
        buttons.Children.Add(BuildButton("فارسی", persianFont, StringTable.TextAt10917(), accent));
        buttons.Children.Add(BuildButton("English", null, StringTable.TextAt10919(), accent));

        var content = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        content.Children.Add(title);
        content.Children.Add(persianWelcome);
        content.Children.Add(prompt);
        content.Children.Add(buttons);

        var border = new Border
        {
            Background = new SolidColorBrush(Color.FromRgb(6, 26, 30)),
            BorderBrush = new SolidColorBrush(Color.FromRgb(49, 95, 89)),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(12),
            Padding = new Thickness(24),
            Child = content,
        };
        border.MouseLeftButtonDown += OnDragMove;
        Content = border;
        KeyDown += OnKeyDown;
    }

    private Button BuildButton(string content, FontFamily? font, string choice, Color accent)
    {
        var button = new Button
        {
            Content = content,
            Width = 150,
            Height = 46,
            Margin = new Thickness(8, 0, 8, 0),
            FontSize = 15,
            FontWeight = FontWeights.Bold,
            Foreground = Brushes.White,
            Background = new SolidColorBrush(Color.FromRgb(45, 105, 94)),
            BorderBrush = new SolidColorBrush(accent),
            BorderThickness = new Thickness(1),
            Cursor = Cursors.Hand,
        };
        // Only the Persian button gets the custom font; the English button keeps the inherited
        // one.
        if (font is not null)
        {
            button.FontFamily = font;
        }

        // Minimal rounded button visual without pulling in a full theme resource dictionary.
        var factory = new ControlTemplate(typeof(Button));
        var border = new FrameworkElementFactory(typeof(Border));
        border.SetValue(Border.CornerRadiusProperty, new CornerRadius(9));
        // Template bindings forward the button's Background, BorderBrush and BorderThickness to
        // the Border, so the hover handlers' Background changes still show through this custom
        // template.
        border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Button.BackgroundProperty));
        border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Button.BorderBrushProperty));
        border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Button.BorderThicknessProperty));
        var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
        presenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
        presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        border.AppendChild(presenter);
        factory.VisualTree = border;
        button.Template = factory;

        // The original brush is captured once so that MouseLeave restores it after MouseEnter
        // replaces it.
        var normalBackground = button.Background;
        button.MouseEnter += (_, _) => button.Background = new SolidColorBrush(Color.FromRgb(58, 129, 115));
        button.MouseLeave += (_, _) => button.Background = normalBackground;
        button.Click += (_, _) =>
        {
            // Choice must be set before DialogResult, because setting DialogResult on a window
            // opened with ShowDialog closes it and returns control to ChooseLanguage.
            Choice = choice;
            DialogResult = true;
        };
        return button;
    }

    private void OnDragMove(object sender, MouseButtonEventArgs e)
    {
        // DragMove throws InvalidOperationException unless the left button is down, so the state
        // check and the catch both guard it.
        if (e.ButtonState == MouseButtonState.Pressed)
        {
            try { DragMove(); }
            catch { /* ignore drag failures */ }
        }
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            // Closes without setting DialogResult, so Choice keeps its default.
            Close();
        }
    }
}
