/*
 * Builds the server pages of the main window. The first page shows any saved exit and relay chain
 * next to two action cards. The second page ranks measured routes, offers an automatic pick of one
 * or two routes, and also lets the user check up to three routes by hand. Both page builders
 * follow the same order: reset the load token, fill a content panel, register tour anchors on key
 * elements, pass the panel to ShowContent, then queue the tour. Every save goes through
 * SaveTarget, which stores a SavedSelection, logs it, starts traffic watching and rebuilds the
 * view. In the manual list, the checkbox handlers share one list of (CheckBox, route) pairs. That
 * list decides when the apply button is enabled and what it saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ApiClient;
using ApiModels;
using App.Applications;
using Resources;
using Tunnel;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    private void BuildServerPanel(ServerItem server)
    {
        // Called before any element is built, the same way BuildRelayList begins.
        ResetLoadToken();
        var outer = CreateContentPanel();
        // The subtitle depends on server.IsApp. The header's back action redraws through
        // RebuildView.
        var step1 = CreateHeader(
            server.Name,
            server.IsApp ? StringTable.TextAt20468() : StringTable.TextAt20449(),
            RebuildView,
            server.Icon,
            Array.Empty<UIElement>());
        AddTourHelpButton(step1, StringTable.TextAt20486());
        outer.Children.Add(step1);
        // TargetStore.Get returns null when nothing is saved for this key. The current-chain card
        // is then skipped, and the null is still passed on to ShowExitPage further down.
        var existing = TargetStore.Get(server.Key);
        if (existing is not null)
        {
            // The star column holds the chain text. The auto column keeps the remove button at its
            // natural width on the right edge.
            var finder = new Grid();
            finder.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            finder.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var textPanel = new StackPanel();
            textPanel.Children.Add(CreateSectionLabel(StringTable.TextAt20491()));
            // The chain text is the exit name, a StringTable separator, then the relay names
            // joined with a second separator.
            var chainText = CreateText(existing.ExitName + StringTable.TextAt9444() + string.Join(StringTable.TextAt20504(), existing.RelayNames),
                                       13.5, true, null, false);
            chainText.Margin = new Thickness(0, 4, 0, 0);
            textPanel.Children.Add(chainText);
            finder.Children.Add(textPanel);
            // The button builds an ExitPageContext that carries this window, the server and the
            // saved selection, then asks it to confirm removal.
            var optimize = CreateButton(StringTable.TextAt20506(),
                                        StringTable.TextAt20518(),
                                        () => new ExitPageContext { Owner = this, Target = server, LastExit = existing }.ConfirmRemove(),
                                        ThemeBrushes.Danger,
                                        false,
                                        120,
                                        40);
            optimize.Margin = new Thickness(0);
            optimize.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(optimize, 1);
            finder.Children.Add(optimize);
            var intent = CreateCard(finder, 16);
            intent.Margin = new Thickness(0, 0, 0, 14);
            RegisterAnchor(StringTable.TextAt20595(), intent);
            outer.Children.Add(intent);
        }
        // A fixed four-step stepper, registered as a tour anchor.
        var captures = CreateStepper(new[]
        {
            StringTable.TextAt20602(),
            StringTable.TextAt20609(),
            StringTable.TextAt20614(),
            StringTable.TextAt20625()
        });
        captures.Margin = new Thickness(0, 0, 0, 18);
        RegisterAnchor(StringTable.TextAt20637(), captures);
        outer.Children.Add(captures);
        // Two equal star columns with a 16-pixel gutter between them. detailsCard stays in column
        // 0 by default, and profileCard is moved to column 2.
        var actions = new Grid();
        actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
        actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        var detailsCard = CreateActionCard(StringTable.TextAt20644(),
                                           StringTable.TextAt20670(),
                                           StringTable.TextAt20731(),
                                           StringTable.TextAt20746(),
                                           SecondaryBrush,
                                           () => ShowCountryPicker(server),
                                           true);
        // existing can be null here when no selection was saved for this server.
        var profileCard = CreateActionCard(StringTable.TextAt20897(),
                                           StringTable.TextAt20913(),
                                           StringTable.TextAt20971(),
                                           StringTable.TextAt20986(),
                                           PrimaryBrush,
                                           () => ShowExitPage(existing, server),
                                           false);
        Grid.SetColumn(profileCard, 2);
        actions.Children.Add(detailsCard);
        actions.Children.Add(profileCard);
        RegisterAnchor(StringTable.TextAt21105(), detailsCard);
        RegisterAnchor(StringTable.TextAt21109(), profileCard);
        outer.Children.Add(actions);
        ShowContent(outer);
        // Queued last, after the panel is shown and every anchor is registered. It uses the same
        // key that was given to AddTourHelpButton.
        QueueTour(StringTable.TextAt20486(), outer);
    }

    /// <summary>
    /// Finds the first ServerSnapshot entry whose exit country matches by name or code and returns
    /// its image. Returns null when nothing matches or when the lookup throws.
    /// </summary>
    private System.Windows.Media.ImageSource? GetServerImage(string country, string countryCode)
    {
        try
        {
            return ServerSnapshot
                .FirstOrDefault(entry => MatchesExitCountry(entry, country, countryCode))?.ServerImage;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Whitespace-only values count as missing. The order is: Country, then CountryCode, then a
    /// StringTable placeholder.
    /// </summary>
    private static string GetCountryLabel(ExitNode node)
    {
        if (string.IsNullOrWhiteSpace(node.Country))
        {
            return string.IsNullOrWhiteSpace(node.CountryCode) ? StringTable.TextAt21115() : node.CountryCode;
        }

        return node.Country;
    }

    /// <summary>
    /// Returns the icon grid and the label together with the holder so callers can restyle them
    /// later through SetTextTone.
    /// </summary>
    private (Border, Grid, TextBlock) CreateSectionHeader(string title)
    {
        var row = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
        row.Margin = new Thickness(0, 0, 0, 12);
        var icon = CreateIconSlot();
        var label = CreateText(title, 13.5, true, ThemeBrushes.Muted, false);
        label.VerticalAlignment = VerticalAlignment.Center;
        row.Children.Add(icon);
        row.Children.Add(label);
        var holder = new Border();
        holder.Child = row;
        return (holder, icon, label);
    }

    /// <summary>
    /// State 2 gives the success brush and 1 gives normal text. Any other value, such as 0 or 3,
    /// gives muted. The label text is replaced only when text is non-null, so a call can change the
    /// tone alone.
    /// </summary>
    private static void SetTextTone(Grid icon, TextBlock label, int state, string? text = null)
    {
        SetStatusIcon(icon, state);
        label.Foreground = state == 2 ? ThemeBrushes.Success : state == 1 ? ThemeBrushes.Text : ThemeBrushes.Muted;
        if (text != null)
        {
            label.Text = text;
        }
    }

    /// <summary>
    /// Lays a route out in three columns: an optional checkbox, the relay-to-exit chain, and the
    /// latency result. With showExit false only the relay part is drawn. The manual list passes
    /// false because its group header already shows the exit.
    /// </summary>
    private UIElement CreateExitRow(ConnectionState route, CheckBox? box, bool showExit = true)
    {
        var summaryGrid = new Grid();
        var card = new Border
        {
            Margin = new Thickness(0, 0, 0, 10),
            Background = ThemeBrushes.Card,
            BorderBrush = ThemeBrushes.Border,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(14, 10, 14, 10),
            Child = summaryGrid
        };
        summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        // When box is null, column 0 stays empty and its auto width shrinks to nothing.
        if (box is not null)
        {
            box.VerticalAlignment = VerticalAlignment.Center;
            box.Margin = new Thickness(0, 0, 14, 0);
            summaryGrid.Children.Add(box);
        }
        var sequencePanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
        sequencePanel.VerticalAlignment = VerticalAlignment.Center;
        sequencePanel.Children.Add(CreateEntryRow(route.RelayName, 30, 13));
        if (showExit)
        {
            var arrow = CreateIcon(StringTable.TextAt21120(), ThemeBrushes.Muted, 15);
            arrow.Margin = new Thickness(14, 0, 14, 0);
            sequencePanel.Children.Add(arrow);
            sequencePanel.Children.Add(CreateRoomRow(route.ExitId, route.ExitName, route.ExitCountry, 30, 13));
        }
        Grid.SetColumn(sequencePanel, 1);
        summaryGrid.Children.Add(sequencePanel);
        // A route with no Ms value gets a warning chip instead of stats.
        UIElement resultArea = !route.Ms.HasValue
            ? CreateTagChip(StringTable.TextAt17060(), ThemeBrushes.Warning)
            : CreateStatRow(route.Ms, route.JitterMs, route.Loss, route.Quality);
        // Centered only when the returned element is a FrameworkElement, because alignment is not
        // available on a plain UIElement.
        if (resultArea is FrameworkElement resultElement)
        {
            resultElement.VerticalAlignment = VerticalAlignment.Center;
        }
        Grid.SetColumn(resultArea, 2);
        summaryGrid.Children.Add(resultArea);
        return card;
    }

    /// <summary>
    /// Builds the relay list for one country. Routes are put in the order given by
    /// RouteSelector.OrderByQuality and then filtered to those with a latency value. Unmeasured
    /// routes are only counted, in the note near the bottom.
    /// </summary>
    private void BuildRelayList(ServerItem server, List<ConnectionState> routes, string country)
    {
        ResetLoadToken();
        var measured = RouteSelector.OrderByQuality(routes)
            .Where(HasLatencyResult)
            .ToList();
        var outer = CreateContentPanel();
        var step2 = CreateHeader(
            StringTable.TextAt21177(),
            server.Name,
            () => ShowCountryPicker(server),
            server.Icon,
            Array.Empty<UIElement>());
        AddTourHelpButton(step2, StringTable.TextAt21195());
        outer.Children.Add(step2);
        // With no measured route, only a message and a retry button are shown. The retry starts
        // RefreshAsync without awaiting it, and the method returns before the auto and manual
        // cards are built.
        if (measured.Count == 0)
        {
            var empty = new StackPanel();
            empty.Children.Add(CreateText(StringTable.TextAt21202(), 16, true, null, false));
            var note = CreateText(StringTable.TextAt21219(), 12.5, false, ThemeBrushes.Muted, true);
            note.Margin = new Thickness(0, 4, 0, 16);
            empty.Children.Add(note);
            var back = CreateButton(StringTable.TextAt21281(),
                                    StringTable.TextAt21291(),
                                    () => _ = RefreshAsync(server, null),
                                    dangerBrush,
                                    true,
                                    150,
                                    42);
            back.HorizontalAlignment = HorizontalAlignment.Left;
            empty.Children.Add(back);
            outer.Children.Add(CreateCard(empty, 22));
            ShowContent(outer);
            return;
        }
        // first is the best measured route. second is the next route in that order with the same
        // exit and a different relay. Example: measured [R1→X, R2→Y, R3→X] gives first R1→X and
        // second R3→X; R2→Y is skipped because its exit differs.
        var first = measured[0];
        var second = measured.Skip(1).FirstOrDefault(route => IsSameExitOtherRelay(route, first));
        var autoPanel = new StackPanel();
        // The badge text depends on whether a second relay was found.
        var autoBadge = CreateSectionLabel(second == null ? StringTable.TextAt21508() : StringTable.TextAt21493());
        autoBadge.Margin = new Thickness(0, 0, 0, 10);
        autoPanel.Children.Add(autoBadge);
        var exitLabel = CreateText(StringTable.TextAt21518() + server.Name, 11.5, true, ThemeBrushes.Success, false);
        exitLabel.Margin = new Thickness(0, 0, 0, 4);
        autoPanel.Children.Add(exitLabel);
        var autoChain = CreateExitRow(first, null, true);
        if (autoChain is FrameworkElement autoChainElement)
        {
            RegisterAnchor(StringTable.TextAt21533(), autoChainElement);
        }
        autoPanel.Children.Add(autoChain);
        if (second is not null)
        {
            var viaLabel = CreateText(StringTable.TextAt21540() + first.ExitName, 11.5, true, ThemeBrushes.Muted, false);
            viaLabel.Margin = new Thickness(0, 0, 0, 4);
            autoPanel.Children.Add(viaLabel);
            autoPanel.Children.Add(CreateExitRow(second, null, true));
        }
        var actionDock = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
        actionDock.Margin = new Thickness(0, 4, 0, 0);
        // With a second route, the main button saves both and the other button saves only first.
        // Without one, a single button saves first. Every one of these saves passes auto = true.
        if (second is not null)
        {
            actionDock.Children.Add(CreateButton(StringTable.TextAt21566(),
                                                 StringTable.TextAt21581(),
                                                 () => SaveTarget(server, new[] { first, second }, true),
                                                 ThemeBrushes.Success,
                                                 true,
                                                 180,
                                                 42));
            actionDock.Children.Add(CreateButton(StringTable.TextAt21630(),
                                                 StringTable.TextAt20746(),
                                                 () => SaveTarget(server, new[] { first }, true),
                                                 SecondaryBrush,
                                                 false,
                                                 170,
                                                 42));
        }
        else
        {
            actionDock.Children.Add(CreateButton(StringTable.TextAt21647(),
                                                 StringTable.TextAt21581(),
                                                 () => SaveTarget(server, new[] { first }, true),
                                                 ThemeBrushes.Success,
                                                 true,
                                                 170,
                                                 42));
        }
        autoPanel.Children.Add(actionDock);
        var autoCard = CreateCard(autoPanel, 22);
        autoCard.BorderBrush = ThemeBrushes.AccentBright;
        RegisterAnchor(StringTable.TextAt21661(), autoCard);
        outer.Children.Add(autoCard);
        var manualPanel = new StackPanel();
        // The 3 in this heading matches the three-box limit in OnClearClick and the Take(3) in
        // SaveTarget.
        manualPanel.Children.Add(CreateText($"{StringTable.TextAt21665()}{3}{StringTable.TextAt21679()}", 15, true, null, false));
        var manualDesc = CreateText(StringTable.TextAt21695(), 12, false, ThemeBrushes.Muted, true);
        manualDesc.Margin = new Thickness(0, 3, 0, 12);
        manualPanel.Children.Add(manualDesc);
        var checkedRoutes = new List<(CheckBox Box, ConnectionState Route)>();
        // Created with an empty action. Its real Click handler is attached only after
        // checkedRoutes has been filled.
        var launchAllButton = CreateButton(StringTable.Dz(),
                                           StringTable.TextAt21581(),
                                           () => { },
                                           PrimaryBrush,
                                           true,
                                           200,
                                           42);
        // A single handler object is shared by the Unchecked event of every box.
        RoutedEventHandler onUnchecked = (_, _) => UpdateApplyState(checkedRoutes, launchAllButton);
        // Groups are ordered by the lowest Ms inside each group. Within a group, routes keep the
        // OrderByQuality order, because GroupBy keeps source order.
        foreach (var group in measured.GroupBy(route => route.ExitId).OrderBy(ExitGroupLatency))
        {
            var exitFirst = group.First();
            var head = new Grid();
            head.Margin = new Thickness(0, 10, 0, 8);
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var targetLabel = CreateRoomRow(exitFirst.ExitId, exitFirst.ExitName, exitFirst.ExitCountry, 36, 15);
            head.Children.Add(targetLabel);
            var separator = new Border
            {
                Height = 1,
                Background = ThemeBrushes.Border,
                Margin = new Thickness(14, 0, 14, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(separator, 1);
            head.Children.Add(separator);
            var countPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            // exitNode stays null when the exit id is not in ConnectionsByKey. When
            // CreateCapacityBadge then returns null, no badge is added.
            ConnectionsByKey.TryGetValue(exitFirst.ExitId, out ExitNode? exitNode);
            var capacity = CreateCapacityBadge(exitNode, false);
            if (capacity is not null)
            {
                countPanel.Children.Add(capacity);
            }
            // The chip shows the route count, and the StringTable suffix chosen depends on whether
            // the count is exactly 1.
            countPanel.Children.Add(CreateTagChip(
                $"{group.Count()}{StringTable.dA()}{(group.Count() == 1 ? StringTable.EmptyTextAt9382() : StringTable.da())}",
                ThemeBrushes.AccentBright));
            Grid.SetColumn(countPanel, 2);
            head.Children.Add(countPanel);
            manualPanel.Children.Add(head);
            foreach (var route in group)
            {
                var box = new CheckBox();
                box.Style = FindStyle(StringTable.dB());
                // Each lambda captures the box and route of its own iteration. A check runs the
                // cross-exit and limit rules in OnClearClick.
                box.Checked += (_, _) => OnClearClick(box, route, checkedRoutes, launchAllButton);
                box.Unchecked += onUnchecked;
                checkedRoutes.Add((box, route));
                manualPanel.Children.Add(CreateExitRow(route, box, false));
            }
        }
        // Routes dropped for having no latency. Example: 10 routes with 7 measured gives a note
        // for 3.
        var hidden = routes.Count - measured.Count;
        if (hidden > 0)
        {
            var more = CreateText($"{hidden}{StringTable.db()}", 11.5, false, ThemeBrushes.Muted, false);
            more.Margin = new Thickness(0, 4, 0, 0);
            manualPanel.Children.Add(more);
        }
        // On first build nothing is checked, so UpdateApplyState leaves the button disabled.
        launchAllButton.Click += (_, _) => OnApplyClick(server, checkedRoutes);
        UpdateApplyState(checkedRoutes, launchAllButton);
        launchAllButton.Margin = new Thickness(0, 14, 0, 0);
        launchAllButton.HorizontalAlignment = HorizontalAlignment.Left;
        manualPanel.Children.Add(launchAllButton);
        var manualCard = CreateCard(manualPanel, 22);
        manualCard.Margin = new Thickness(0, 14, 0, 0);
        RegisterAnchor(StringTable.dC(), manualCard);
        RegisterAnchor(StringTable.dc(), launchAllButton);
        outer.Children.Add(manualCard);
        ShowContent(outer);
        QueueTour(StringTable.TextAt21195(), outer);
    }

    /// <summary>
    /// routes must have at least one element, because the exit is taken from routes[0]. Relay ids
    /// and relay names are each made distinct and cut to three separately.
    /// </summary>
    private void SaveTarget(ServerItem server, IReadOnlyList<ConnectionState> routes, bool auto)
    {
        var first = routes[0];
        var selection = new SavedSelection
        {
            TargetKey = server.Key,
            TargetName = server.Name,
            ExitId = first.ExitId,
            ExitName = first.ExitName,
            RelayIds = routes.Select(route => route.RelayId).Distinct().Take(3).ToList(),
            RelayNames = routes.Select(route => route.RelayName).Distinct().Take(3).ToList(),
            Auto = auto
        };
        TargetStore.Save(selection);
        // The log entry records the server key, the exit name and how many relay ids were kept.
        FileLogger.LogWarning(
            StringTable.TextAt13032(),
            StringTable.dD(),
            $"{server.Key}{StringTable.dd()}{selection.ExitName}{StringTable.dE()}{selection.RelayIds.Count}",
            null);
        // WatchTrafficAsync is not awaited, so RebuildView runs right away.
        WatchTrafficAsync();
        RebuildView();
    }

    /// <summary>
    /// A relay chip with an optional latency figure. The colour tone falls into bands: 70 or less,
    /// 90 or less, 130 or less, and above 130. For example, 85 takes the second tone. The pending
    /// text appears only when there is no latency and showPending is true.
    /// </summary>
    private UIElement CreateLatencyBadge(string name, double? latency, bool showPending = false)
    {
        var panel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
        panel.Children.Add(CreateEntryRow(name, 24, 12));
        if (latency.HasValue)
        {
            string tone = latency <= 70
                ? StringTable.TextAt13071()
                : latency <= 90
                    ? StringTable.TextAt13067()
                    : latency <= 130
                        ? StringTable.TextAt13063()
                        : StringTable.TextAt13059();
            // Math.Round rounds halves to even by default, so 70.5 shows as 70 and 71.5 as 72.
            var latencyText = CreateText($"{Math.Round(latency.Value)}{StringTable.TextAt12666()}", 11.5, true, StatusBrush(tone), false);
            latencyText.Margin = new Thickness(10, 0, 0, 0);
            latencyText.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(latencyText);
        }
        else if (showPending)
        {
            var pending = CreateText(StringTable.de(), 11.5, false, ThemeBrushes.Muted, false);
            pending.Margin = new Thickness(8, 0, 0, 0);
            pending.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(pending);
        }
        return new Border
        {
            Background = ThemeBrushes.Card,
            BorderBrush = ThemeBrushes.Border,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(9),
            Padding = new Thickness(10, 5, 12, 5),
            Margin = new Thickness(0, 0, 8, 6),
            Child = panel
        };
    }

    /// <summary>
    /// A match on either side is enough: the trimmed country name compared without case, or the
    /// code compared without case. A blank input never matches on its own side, and a null
    /// ExitCountry never equals a non-blank country.
    /// </summary>
    private static bool MatchesExitCountry(RouteEntry entry, string country, string countryCode)
    {
        return !string.IsNullOrWhiteSpace(country) && string.Equals(entry.ExitCountry?.Trim(), country.Trim(), StringComparison.OrdinalIgnoreCase)
            || !string.IsNullOrWhiteSpace(countryCode) && string.Equals(entry.Code, countryCode, StringComparison.OrdinalIgnoreCase);
    }

    private static bool HasLatencyResult(ConnectionState route) => route.Ms.HasValue;

    private static bool IsSameExitOtherRelay(ConnectionState route, ConnectionState best) => route.ExitId == best.ExitId && route.RelayId != best.RelayId;

    /// <summary>
    /// Routes with no Ms count as double.MaxValue. BuildRelayList passes only measured routes, so
    /// its minimum is always a real value.
    /// </summary>
    private static double ExitGroupLatency(IGrouping<string, ConnectionState> group) => group.Min(route => route.Ms ?? double.MaxValue);

    /// <summary>
    /// Runs when a box is checked. It first unchecks boxes that belong to other exits, so a
    /// selection stays within one exit. If more than three boxes are still checked, it unchecks
    /// this box again and shows a limit message.
    /// </summary>
    private void OnClearClick(CheckBox box, ConnectionState route, List<(CheckBox Box, ConnectionState Route)> routes, Button apply)
    {
        foreach (var (other, otherRoute) in routes)
        {
            if (other != box && other.IsChecked == true && otherRoute.ExitId != route.ExitId)
                other.IsChecked = false;
        }
        // Unchecking here raises the Unchecked event, which also refreshes the apply button,
        // before the direct UpdateApplyState call below.
        if (routes.Count(entry => entry.Box.IsChecked == true) > 3)
        {
            box.IsChecked = false;
            MessageBoxHelper.Show(StringTable.RelayLimitPrefix() + 3 + StringTable.LoadString5320(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information);
        }
        UpdateApplyState(routes, apply);
    }

    private static void UpdateApplyState(List<(CheckBox Box, ConnectionState Route)> routes, Button apply)
    {
        // The button is enabled exactly when at least one box in the list is checked.
        apply.IsEnabled = routes.Any(entry => entry.Box.IsChecked == true);
    }

    private void OnApplyClick(ServerItem server, List<(CheckBox Box, ConnectionState Route)> routes)
    {
        // Routes come out in list order, which is the order they are displayed. An empty choice
        // saves nothing, and the save is flagged as manual with auto = false.
        List<ConnectionState> chosen = routes.Where(entry => entry.Box.IsChecked == true).Select(entry => entry.Route).ToList();
        if (chosen.Count > 0)
            SaveTarget(server, chosen, false);
    }
}
