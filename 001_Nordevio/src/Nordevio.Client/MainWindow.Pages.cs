using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ApiClient;
using ApiModels;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client;

public partial class MainWindow
{
    private async void ShowExitPage(SavedSelection? selection, ServerItem server)
    {
        var context = new ExitPageContext();
        context.LastExit = selection;
        context.Owner = this;
        context.Target = server;
        context.CancelToken = ResetLoadToken();
        var container = CreateContentPanel();

        var header = CreateHeader(
            context.LastExit == null ? StringTable.TextAt20897() : StringTable.ExitPageEditTitle(),
            context.Target.Name,
            context.OnEntryChanged,
            context.Target.Icon,
            Array.Empty<UIElement>());

        var detailsButton = CreateButton(
            StringTable.TextAt20731(),
            StringTable.TextAt20746(),
            context.OnDetailsRequested,
            SecondaryBrush,
            true,
            160,
            38);
        AppendToPanel(header, detailsButton);
        AddTourHelpButton(header, StringTable.TextAt21109());
        RegisterAnchor(StringTable.ExitDetailsAnchor(), detailsButton);
        container.Children.Add(header);

        var loadingCard = CreateCard(
            CreateText(StringTable.ExitLoadingText(), 12.5, false, ThemeBrushes.Muted, false),
            18);
        container.Children.Add(loadingCard);
        ShowContent(container);

        IReadOnlyList<ExitNode> exits;
        try
        {
            exits = await LoadRoomsAsync(context.CancelToken);
        }
        catch
        {
            exits = Array.Empty<ExitNode>();
        }

        if (context.CancelToken.IsCancellationRequested || !ReferenceEquals(contentHost?.Content, container))
            return;

        container.Children.Remove(loadingCard);

        if (exits.Count == 0)
        {
            container.Children.Add(CreateCard(
                CreateText(StringTable.NoExitsText(), 13, false, ThemeBrushes.Warning, true),
                18));
            return;
        }

        var orderedExits = exits
            .OrderBy(GetCountryLabel)
            .ThenBy(DelegateCache2.Instance.ParseCountryNumber)
            .ThenBy(DelegateCache2.Instance.SelectCountryName)
            .ToList();

        context.comboBox = CreateComboBox(300);
        foreach (var exit in orderedExits)
        {
            context.comboBox.Items.Add(new ComboBoxItem
            {
                Content = FormatServerLabel(exit),
                Tag = exit,
                IsEnabled = !exit.Full || context.LastExit != null && context.LastExit.ExitId == exit.Id
            });
        }

        var firstAvailable = orderedExits.FindIndex(DelegateCache2.Instance.IsNotFullCountry);
        context.comboBox.SelectedIndex = context.LastExit == null
            ? Math.Max(0, firstAvailable)
            : Math.Max(0, orderedExits.FindIndex(context.IsSelectedExit));

        context.previewBorder = new Border { VerticalAlignment = VerticalAlignment.Center };
        context.ShowPreview();
        context.comboBox.SelectionChanged += context.OnComboSelectionChanged;

        var exitPanel = new StackPanel();
        var exitTitleRow = new StackPanel { Orientation = Orientation.Horizontal };
        var exitIcon = CreateIcon(StringTable.TextAt17305(), ThemeBrushes.Success, 20);
        exitIcon.Margin = new Thickness(0, 0, 9, 0);
        exitTitleRow.Children.Add(exitIcon);
        exitTitleRow.Children.Add(CenterVertically(CreateText(StringTable.TextAt20614(), 15, true, null, false)));
        exitPanel.Children.Add(exitTitleRow);

        var exitHint = CreateText(StringTable.ExitPickerHint(), 12, false, ThemeBrushes.Muted, true);
        exitHint.Margin = new Thickness(0, 4, 0, 14);
        exitPanel.Children.Add(exitHint);

        var exitGrid = new Grid();
        exitGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        exitGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        exitGrid.Children.Add(new Border
        {
            Background = WithAlpha(ThemeBrushes.Success, 20),
            BorderBrush = WithAlpha(ThemeBrushes.Success, 85),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(12),
            Padding = new Thickness(16, 12, 20, 12),
            HorizontalAlignment = HorizontalAlignment.Left,
            Child = context.previewBorder
        });
        Grid.SetColumn(context.comboBox, 1);
        context.comboBox.VerticalAlignment = VerticalAlignment.Center;
        exitGrid.Children.Add(context.comboBox);
        exitPanel.Children.Add(exitGrid);

        var exitCard = CreateCard(exitPanel, 22);
        RegisterAnchor(StringTable.ExitPickerAnchor(), exitCard);
        container.Children.Add(exitCard);

        context.RowsHost = new StackPanel();
        context.SummaryText = CreateText(string.Empty, 12, false, ThemeBrushes.Muted, false);
        context.RelayStats = new Dictionary<string, ConnectionState>();
        context.Rows = new List<(ComboBox, TextBlock, StackPanel, Border)>();
        context.IsRefreshing = false;
        context.isRefreshPending = false;
        context.StatusText = CreateText(string.Empty, 12, false, ThemeBrushes.Muted, false);

        var relayPanel = new StackPanel();
        var relayTitleRow = new StackPanel { Orientation = Orientation.Horizontal };
        var relayIcon = CreateIcon(StringTable.TextAt17196(), PrimaryBrush, 20);
        relayIcon.Margin = new Thickness(0, 0, 9, 0);
        relayTitleRow.Children.Add(relayIcon);
        relayTitleRow.Children.Add(CenterVertically(CreateText(StringTable.RelayRouteTitle(), 15, true, null, false)));
        relayPanel.Children.Add(relayTitleRow);

        var relayHint = CreateText(StringTable.RelayRouteHint(), 12, false, ThemeBrushes.Muted, true);
        relayHint.Margin = new Thickness(0, 3, 0, 12);
        relayPanel.Children.Add(relayHint);
        relayPanel.Children.Add(context.RowsHost);

        var relayButtons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 6, 0, 0) };
        var addRelayButton = CreateButton(StringTable.AddRelayText(), StringTable.AddRelayGlyph(), context.TryAddRow, SecondaryBrush, false, 0, 40);
        var refreshButton = CreateButton(StringTable.TextAt21281(), StringTable.TextAt21291(), context.RequestRefresh, dangerBrush, false, 0, 40);
        var connectButton = CreateButton(StringTable.ConnectRelaysText(), StringTable.GetString6362(), context.ConnectSelected, PrimaryBrush, false, 0, 40);
        relayButtons.Children.Add(addRelayButton);
        relayButtons.Children.Add(refreshButton);
        relayButtons.Children.Add(connectButton);
        RegisterAnchor(StringTable.RelayRowsAnchor(), context.RowsHost);
        RegisterAnchor(StringTable.AddRelayAnchor(), addRelayButton);
        RegisterAnchor(StringTable.RefreshRelaysAnchor(), refreshButton);
        RegisterAnchor(StringTable.TextAt20637(), connectButton);
        relayPanel.Children.Add(relayButtons);

        var statusRow = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 0) };
        context.SummaryText.VerticalAlignment = VerticalAlignment.Center;
        context.StatusText.Margin = new Thickness(18, 0, 0, 0);
        context.StatusText.VerticalAlignment = VerticalAlignment.Center;
        statusRow.Children.Add(context.SummaryText);
        statusRow.Children.Add(context.StatusText);
        relayPanel.Children.Add(statusRow);

        var relayCard = CreateCard(relayPanel, 22);
        relayCard.Margin = new Thickness(0, 14, 0, 0);
        container.Children.Add(relayCard);

        context.comboBox.SelectionChanged += context.OnPresetChanged;
        context.ResetRows(context.LastExit != null && context.LastExit.ExitId == context.GetSelectedExit().Id
            ? context.LastExit.RelayIds
            : null);

        var saveButton = CreateButton(StringTable.SaveExitText(), StringTable.GetString6363(), context.JoinRelayRoute, ThemeBrushes.Success, true, 160, 42);
        var cancelButton = CreateButton(StringTable.TextAt9399(), StringTable.GetString6364(), context.ApplyTargetChange, secondaryBrush, false, 120, 42);
        var actionRow = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 16, 0, 0) };
        actionRow.Children.Add(saveButton);
        actionRow.Children.Add(cancelButton);
        if (context.LastExit != null)
            actionRow.Children.Add(CreateButton(StringTable.TextAt20506(), StringTable.TextAt20518(), context.ConfirmRemove, ThemeBrushes.Danger, false, 150, 42));
        container.Children.Add(actionRow);

        RegisterAnchor(StringTable.SaveExitAnchor(), saveButton);
        QueueTour(StringTable.TextAt21109(), container);
        context.RefreshAsync();
    }

    private async void ShowTargetsPage()
    {
        ResetLoadToken();
        PrimaryToken = StringTable.TextAt20433();
        var container = CreateContentPanel();

        var orderedProfiles = TargetStore.GetAll()
            .OrderBy(GetTargetSortRank)
            .ThenBy(DelegateCache2.Instance.SelectTargetName)
            .ToList();
        var enabledCount = orderedProfiles.Count(IsTargetConnected);

        var headerTitle = settings.PlexaPaused
            ? StringTable.PausedTitle()
            : discordConnected
                ? StringTable.ConnectedTargetsTitle()
                : StringTable.TargetsTitle();
        var enabledPrefix = orderedProfiles.Count == 1 ? StringTable.EmptyTextAt9382() : StringTable.TargetsPluralSuffix();
        var enabledSummary = settings.PlexaPaused
            ? StringTable.PausedSubtitle()
            : discordConnected
                ? $"{enabledCount}{StringTable.CountSeparator()}{orderedProfiles.Count}{StringTable.GetString6365()}{enabledPrefix}{StringTable.GetString6366()}{TunnelManager.ActiveDriver}"
                : StringTable.TargetsSubtitle();

        var devicesHeader = CreateHeader(
            headerTitle,
            enabledSummary,
            RebuildView,
            null,
            Array.Empty<UIElement>());
        if (discordConnected && bandwidthHistory is not null)
        {
            var turnOffAllButton = CreateButton(
                StringTable.StopAllText(),
                StringTable.TextAt20148(),
                ShowConnectedPage,
                SecondaryBrush,
                true,
                0,
                40);

            devicesHeader.Children.OfType<StackPanel>().Last().Children.Add(turnOffAllButton);
        }

        var addButton = CreatePauseButton();

        devicesHeader.Children.OfType<StackPanel>().Last().Children.Add(addButton);
        AddTourHelpButton(devicesHeader, StringTable.TextAt20433());
        RegisterAnchor(StringTable.TargetsHeaderAnchor(), devicesHeader);
        RegisterAnchor(StringTable.TextAt20439(), addButton);

        container.Children.Add(devicesHeader);

        if (orderedProfiles.Count == 0)
        {
            var emptyPanel = new StackPanel();
            emptyPanel.Children.Add(CreateText(
                StringTable.NoTargetsTitle(),
                15,
                true,
                null,
                false));
            var emptyHint = CreateText(
                StringTable.NoTargetsHint(),
                12.5,
                false,
                ThemeBrushes.Muted,
                true);
            emptyHint.Margin = new Thickness(0, 4, 0, 0);
            emptyPanel.Children.Add(emptyHint);
            container.Children.Add(CreateCard(emptyPanel, 22));
            ShowContent(container);
            QueueTour(StringTable.TextAt20433(), container);
            return;
        }

        var rows = new List<(SavedSelection profile, WrapPanel serverShortLocations)>();

        foreach (var p in orderedProfiles)
        {
            var isInstalled = discordConnected && ServerRecordsByName.ContainsKey(p.TargetKey);
            var isOffline = !isInstalled && ExitKeys.IsKnownCode(p.ExitId);
            var itemGrid = new Grid();
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var image = new Image
            {
                Source = FindItemByKey(p.TargetKey)?.Icon,
                Width = 40,
                Height = 40,
                Margin = new Thickness(0, 0, 14, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            itemGrid.Children.Add(image);

            var innerGrid = new StackPanel { VerticalAlignment = VerticalAlignment.Center };

            var titleStack = new StackPanel { Orientation = Orientation.Horizontal };
            titleStack.Children.Add(CenterVertically(CreateText(p.TargetName, 14.5, true, null, false)));
            var arrow = CreateIcon(StringTable.TextAt21120(), ThemeBrushes.Muted, 14);
            arrow.Margin = new Thickness(10, 0, 10, 0);
            titleStack.Children.Add(arrow);
            titleStack.Children.Add(CreateRoomRow(p.ExitId, p.ExitName, null, 26, 13));
            innerGrid.Children.Add(titleStack);

            var relaysWrap = new WrapPanel { Margin = new Thickness(0, 9, 0, 0) };
            foreach (var relayName in p.RelayNames)
                relaysWrap.Children.Add(CreateLatencyBadge(relayName, null, isInstalled));
            innerGrid.Children.Add(relaysWrap);

            Grid.SetColumn(innerGrid, 1);
            itemGrid.Children.Add(innerGrid);
            if (isInstalled) rows.Add((p, relaysWrap));

            var status = settings.PlexaPaused
                ? CreateStatusBadge(StringTable.PausedStatus(), ThemeBrushes.Warning)
                : isInstalled
                    ? CreateStatusBadge(StringTable.TextAt12791(), ThemeBrushes.Success)
                    : isOffline
                        ? CreateStatusBadge(StringTable.UnavailableStatus(), ThemeBrushes.Danger)
                        : CreateStatusBadge(StringTable.IdleStatus(), ThemeBrushes.Muted);
            ((FrameworkElement)status).Margin = new Thickness(14, 0, 0, 0);
            Grid.SetColumn(status, 2);
            itemGrid.Children.Add(status);

            var cardBorder = CreateCard(itemGrid, 16);
            cardBorder.Margin = new Thickness(0, 0, 0, 10);
            if (isInstalled) cardBorder.BorderBrush = WithAlpha(ThemeBrushes.Success, 136);
            if (!ElementsByKey.ContainsKey(StringTable.TargetCardAnchor()))
                RegisterAnchor(StringTable.TargetCardAnchor(), cardBorder);
            container.Children.Add(cardBorder);
        }

        ShowContent(container);
        QueueTour(StringTable.TextAt20433(), container);

        foreach (var row in rows)
        {
            var locations = await ProbePathsAsync(row.profile.TargetKey);
            if (!ReferenceEquals(contentHost?.Content, container) || locations.Count == 0) continue;
            row.serverShortLocations.Children.Clear();
            foreach (var l in locations.OrderBy(x => x.Ms))
                row.serverShortLocations.Children.Add(CreateLatencyBadge(l.Name, l.Ms, true));
        }
    }

    private Button CreatePauseButton()
    {
        bool paused = settings.PlexaPaused;
        return CreateButton(
            paused ? "Resume" : StringTable.Qs(),
            paused ? StringTable.GetString6361() : StringTable.TextAt20148(),
            () => _ = SetPlexaPausedAsync(!settings.PlexaPaused),
            paused ? ThemeBrushes.Success : ThemeBrushes.Warning,
            false,
            0,
            40);
    }
}
