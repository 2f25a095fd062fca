/*
 * Builds and runs a modal, borderless dialog in code that lets the user pick a client build: a
 * server-default row followed by one row per ClientBuilds entry. ShowSelectionDialog assembles the
 * title bar, a note and the option rows, binding colours as dynamic resource references so that
 * later theme changes show up in the open dialog. Row clicks update a captured selectedIndex and
 * repaint through RefreshSelection. Confirm maps that index to 0 or a build number before closing,
 * and every other way of closing leaves the result null. CreateToggleButton supplies the
 * pill-shaped confirm and cancel buttons.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ApiClient;
using Resources;

namespace ApiModels;

public static class SelectionDialog
{
    /// <summary>
    /// Binds the property to a resource looked up by key at run time, so the value follows later
    /// changes to that resource instead of being fixed once.
    /// </summary>
    private static void SetReference(FrameworkElement element, DependencyProperty property, string key) =>
        element.SetResourceReference(property, key);

    // Client builds offered after the default option, in the same order as the rows below.
    private readonly static int[] ClientBuilds = { 1280, 1328, 1380, 1420 };

    /// <returns>Null on cancel; 0 = server default; otherwise the build number.</returns>
    public static int? ShowSelectionDialog(Window? owner, int defaultBuild, int selectedBuild)
    {
        // Read once, so the text and layout direction stay fixed for as long as the dialog is
        // open.
        bool isPersian = Localizer.IsPersian;
        // The window is transparent and chromeless so that the rounded root Border draws the
        // visible frame; WPF allows AllowsTransparency only together with WindowStyle.None. The
        // height follows the content, and the window centers on the owner when one is given.
        var dialog = new Window
        {
            Width = 440, SizeToContent = SizeToContent.Height, ResizeMode = ResizeMode.NoResize,
            WindowStyle = WindowStyle.None, AllowsTransparency = true,
            Background = Brushes.Transparent, ShowInTaskbar = false, UseLayoutRounding = true,
            Owner = owner, WindowStartupLocation = owner is null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
            FlowDirection = isPersian ? FlowDirection.RightToLeft : FlowDirection.LeftToRight,
        };
        // Without an owner, the window keeps its default font.
        if (owner is not null) dialog.FontFamily = owner.FontFamily;
        // IndexOf returns -1 for a build not in the list, so any unlisted value, including 0, maps
        // to row 0. For example, 1380 sits at index 2, which gives row 3.
        int selectedIndex = Array.IndexOf(ClientBuilds, selectedBuild) + 1; // 0 = server default
        // Only Confirm assigns this, so cancel, Escape and the close button all leave it null.
        int? result = null;

        string Localize(string text, string persianText) => isPersian ? persianText : text;

        var root = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(14) };
        SetReference(root, Border.BackgroundProperty, StringTable.TextAt8511());
        SetReference(root, Border.BorderBrushProperty, StringTable.TextAt8526());
        var layout = new Grid();
        // Three rows: a fixed 46-pixel title bar, a body sized to its content, and a fixed
        // 64-pixel button strip.
        layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(46) });
        layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(64) });
        root.Child = layout;

        // Only the top corners are rounded, matching the root's 14-pixel corners so the bar fits
        // inside the frame.
        var titleBar = new Border { CornerRadius = new CornerRadius(14, 14, 0, 0) };
        SetReference(titleBar, Border.BackgroundProperty, StringTable.TextAt8546());
        // With no system chrome, dragging this bar is the only way to move the window. DragMove
        // throws when the left button is not down, which is why the Pressed check comes first.
        titleBar.MouseLeftButtonDown += (_, e) => { if (e.ButtonState == MouseButtonState.Pressed) dialog.DragMove(); };
        var titleGrid = new Grid { Margin = new Thickness(18, 0, 12, 0) };
        titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        // Columns hold the icon, the stretching title, and a fixed 32-pixel slot for the close
        // button.
        titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32) });
        // The icon is optional: if creating the image throws, the exception is swallowed and the
        // title bar shows no icon.
        try
        {
            // The image is kept left-to-right so it is not mirrored in the Persian layout.
            titleGrid.Children.Add(new System.Windows.Controls.Image { Width = 24, Height = 24, VerticalAlignment = VerticalAlignment.Center, FlowDirection = FlowDirection.LeftToRight, Source = new BitmapImage(new Uri(StringTable.TextAt8564())) });
        }
        catch { }
        var titleText = new TextBlock { Text = Localize(StringTable.TextAt8616(), StringTable.TextAt8627()), FontSize = 12, FontWeight = FontWeights.SemiBold, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(isPersian ? 0 : 10, 0, isPersian ? 10 : 0, 0) };
        SetReference(titleText, TextBlock.ForegroundProperty, StringTable.TextAt8641());
        Grid.SetColumn(titleText, 1); titleGrid.Children.Add(titleText);
        var closeLabel = new TextBlock { Text = StringTable.TextAt8655(), FontSize = 17, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        SetReference(closeLabel, TextBlock.ForegroundProperty, StringTable.TextAt8657());
        var closeButton = new Border { Width = 28, Height = 28, CornerRadius = new CornerRadius(6), Background = Brushes.Transparent, Cursor = Cursors.Hand, Child = closeLabel };
        // Hovering switches the close button's background and glyph colour to resource-bound hover
        // values.
        closeButton.MouseEnter += (_, __) => { SetReference(closeButton, Border.BackgroundProperty, StringTable.HoverSurfaceKey()); SetReference(closeLabel, TextBlock.ForegroundProperty, StringTable.TextAt8641()); };
        // Leaving removes the hover reference and puts back a plain transparent background and the
        // resting glyph colour.
        closeButton.MouseLeave += (_, __) => { closeButton.ClearValue(Border.BackgroundProperty); closeButton.Background = Brushes.Transparent; SetReference(closeLabel, TextBlock.ForegroundProperty, StringTable.TextAt8657()); };
        // Marking the press handled stops it from bubbling up to the title bar, where it would
        // start DragMove; the close itself happens on release.
        closeButton.MouseLeftButtonDown += (_, e) => e.Handled = true;
        // Setting DialogResult closes the modal window and makes ShowDialog return false.
        closeButton.MouseLeftButtonUp += (_, __) => dialog.DialogResult = false;
        Grid.SetColumn(closeButton, 2); titleGrid.Children.Add(closeButton);
        titleBar.Child = titleGrid;
        Grid.SetRow(titleBar, 0); layout.Children.Add(titleBar);

        // The body stacks the heading, a note with a check badge, and then the option rows.
        var body = new StackPanel { Margin = new Thickness(24, 20, 24, 8) };
        var heading = new TextBlock { Text = Localize(StringTable.TextAt8672(), StringTable.TextAt8682()), FontSize = 15, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 10) };
        SetReference(heading, TextBlock.ForegroundProperty, StringTable.TextAt8641());
        body.Children.Add(heading);
        var noteText = new TextBlock { Text = Localize(StringTable.TextAt8712(), StringTable.TextAt8892()), TextWrapping = TextWrapping.Wrap, FontSize = 11.5, LineHeight = 18 };
        SetReference(noteText, TextBlock.ForegroundProperty, StringTable.TextAt9201());
        var checkMark = new TextBlock { Text = StringTable.TextAt7476(), FontSize = 15, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        SetReference(checkMark, TextBlock.ForegroundProperty, StringTable.TextAt7511());
        var checkBadge = new Border { Width = 28, Height = 28, CornerRadius = new CornerRadius(8), BorderThickness = new Thickness(1), VerticalAlignment = VerticalAlignment.Top, Child = checkMark };
        SetReference(checkBadge, Border.BackgroundProperty, StringTable.TextAt9224());
        SetReference(checkBadge, Border.BorderBrushProperty, StringTable.TextAt9244());
        var noteGrid = new Grid();
        noteGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        noteGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        noteText.Margin = new Thickness(isPersian ? 0 : 12, 0, isPersian ? 12 : 0, 0);
        Grid.SetColumn(noteText, 1);
        noteGrid.Children.Add(checkBadge); noteGrid.Children.Add(noteText);
        var note = new Border { Padding = new Thickness(12), CornerRadius = new CornerRadius(10), Margin = new Thickness(0, 0, 0, 12), Child = noteGrid };
        SetReference(note, Border.BackgroundProperty, StringTable.TextAt8546());
        body.Children.Add(note);

        // Client build picker: one row per option.
        var options = new List<(string Name, string Sub)>
        {
            (Localize(StringTable.TextAt9266(), StringTable.TextAt9280()), defaultBuild <= 0 ? Localize(StringTable.TextAt9304(), StringTable.TextAt9325()) : $"{StringTable.TextAt9378()}{defaultBuild}"),
        };
        // Row 0 is the default: its subtitle shows the server build when defaultBuild is positive
        // and a fixed text otherwise. The loop adds one row per ClientBuilds entry, so row i
        // stands for ClientBuilds[i - 1]; for example, row 4 is 1420.
        foreach (int build in ClientBuilds)
            options.Add(($"{StringTable.TextAt9378()}{build}", StringTable.EmptyTextAt9382()));

        // Runs parallel to options and holds each row's container plus the two ellipses that
        // RefreshSelection restyles.
        var optionItems = new List<(Border Row, Ellipse Dot, Ellipse Ring)>();
        // Repaints every row from selectedIndex. The selected row gets the highlight background
        // and border, an accent ring and a visible inner dot; every other row gets the plain style
        // with its dot collapsed.
        void RefreshSelection()
        {
            for (int i = 0; i < optionItems.Count; i++)
            {
                bool selected = i == selectedIndex;
                SetReference(optionItems[i].Row, Border.BackgroundProperty, selected ? StringTable.TextAt9224() : StringTable.TextAt8546());
                SetReference(optionItems[i].Row, Border.BorderBrushProperty, selected ? StringTable.TextAt9244() : StringTable.TextAt8526());
                SetReference(optionItems[i].Ring, Shape.StrokeProperty, selected ? StringTable.TextAt7511() : StringTable.TextAt8657());
                optionItems[i].Dot.Visibility = selected ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        for (int i = 0; i < options.Count; i++)
        {
            // A for-loop variable is shared across iterations, so capturing i directly would leave
            // every handler seeing its final value, options.Count, which is out of range for
            // ClientBuilds in Confirm.
            int optionIndex = i; // captured by the row's click handler
            var ring = new Ellipse { Width = 16, Height = 16, StrokeThickness = 1.6, Fill = Brushes.Transparent };
            var dot = new Ellipse { Width = 8, Height = 8 };
            SetReference(dot, Shape.FillProperty, StringTable.TextAt7511());
            // The ring and dot share one 16-pixel cell, so the 8-pixel dot sits centered inside
            // the ring to form a radio mark.
            var radio = new Grid { Width = 16, Height = 16, VerticalAlignment = VerticalAlignment.Center };
            radio.Children.Add(ring); radio.Children.Add(dot);
            var nameText = new TextBlock { Text = options[i].Name, FontSize = 12.5, FontWeight = FontWeights.SemiBold };
            SetReference(nameText, TextBlock.ForegroundProperty, StringTable.TextAt8641());
            var textPanel = new StackPanel { Margin = new Thickness(isPersian ? 0 : 12, 0, isPersian ? 12 : 0, 0), VerticalAlignment = VerticalAlignment.Center };
            textPanel.Children.Add(nameText);
            // A subtitle line is added only when Sub has characters, so rows without one stay a
            // single line.
            if (options[i].Sub.Length > 0)
            {
                var subText = new TextBlock { Text = options[i].Sub, FontSize = 10.5, Margin = new Thickness(0, 2, 0, 0) };
                SetReference(subText, TextBlock.ForegroundProperty, StringTable.TextAt9201());
                textPanel.Children.Add(subText);
            }
            var rowContent = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            rowContent.Children.Add(radio); rowContent.Children.Add(textPanel);
            var row = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(14, 10, 14, 10), Margin = new Thickness(0, 0, 0, 6), Cursor = Cursors.Hand, Child = rowContent };
            // A click only records the choice and repaints; the dialog stays open until it is
            // confirmed or cancelled.
            row.MouseLeftButtonUp += (_, e) => { selectedIndex = optionIndex; RefreshSelection(); };
            optionItems.Add((row, dot, ring));
            body.Children.Add(row);
        }
        // The first paint runs after all rows exist, so the preselected row is highlighted before
        // the dialog shows.
        RefreshSelection();
        Grid.SetRow(body, 1); layout.Children.Add(body);

        void Confirm()
        {
            // Row 0 gives 0, and row k gives ClientBuilds[k - 1]; for example, row 2 gives 1328.
            result = selectedIndex == 0 ? 0 : ClientBuilds[selectedIndex - 1];
            // Closes the dialog with a true result, so ShowDialog lets the value stored in result
            // through.
            dialog.DialogResult = true;
        }
        void Cancel() => dialog.DialogResult = false;

        // Confirm is the primary, wider pill, and each button runs its delegate on a left-button
        // release.
        var confirmButton = CreateToggleButton(Localize(StringTable.TextAt9382(), StringTable.TextAt9389()), true, Confirm);
        var cancelButton = CreateToggleButton(Localize(StringTable.TextAt9399(), StringTable.TextAt7338()), false, Cancel);
        cancelButton.Margin = new Thickness(isPersian ? 0 : 0, 0, isPersian ? 0 : 10, 0);
        if (isPersian) confirmButton.Margin = new Thickness(10, 0, 0, 0);
        var buttonPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(24, 0, 24, 0) };
        // Cancel is added before confirm, so confirm ends up at the outer edge of the
        // right-aligned strip.
        buttonPanel.Children.Add(cancelButton); buttonPanel.Children.Add(confirmButton);
        Grid.SetRow(buttonPanel, 2); layout.Children.Add(buttonPanel);

        dialog.Content = root;
        // Escape closes the dialog the same way as the close button and the cancel button.
        dialog.KeyDown += (_, e) => { if (e.Key == Key.Escape) dialog.DialogResult = false; };
        // ShowDialog blocks until DialogResult is set or the window closes. Only a true result
        // returns the captured value, and every other outcome returns null.
        return dialog.ShowDialog() == true ? result : null;
    }

    /// <summary>
    /// A pill button; the primary action gets a wider pill and its own fill and hover colours.
    /// </summary>
    internal static Border CreateToggleButton(string text, bool isPrimary, Action onClick)
    {
        var label = new TextBlock { Text = text, FontSize = 12, FontWeight = FontWeights.SemiBold, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        var button = new Border { MinWidth = isPrimary ? 120 : 96, Height = 36, CornerRadius = new CornerRadius(9), BorderThickness = new Thickness(1), Cursor = Cursors.Hand, Child = label };
        SetReference(label, TextBlock.ForegroundProperty, isPrimary ? StringTable.TextAt8641() : StringTable.TextAt9201());
        // Applies the resting colours: the primary pill gets the primary fill with an accent
        // border, and the other pill gets the surface fill with the normal border. The same method
        // runs for the first paint and on MouseLeave to undo the hover background.
        void UpdateColors()
        {
            SetReference(button, Border.BackgroundProperty, isPrimary ? StringTable.PrimaryFillKey() : StringTable.TextAt8546());
            SetReference(button, Border.BorderBrushProperty, isPrimary ? StringTable.TextAt7511() : StringTable.TextAt8526());
        }
        UpdateColors();
        // Hovering changes only the background; the border and label keep their resting colours.
        button.MouseEnter += (_, __) => SetReference(button, Border.BackgroundProperty, isPrimary ? StringTable.TextAt7511() : StringTable.HoverSurfaceKey());
        button.MouseLeave += (_, __) => UpdateColors();
        // The action runs when the left button is released over the pill.
        button.MouseLeftButtonUp += (_, __) => onClick();
        return button;
    }
}
