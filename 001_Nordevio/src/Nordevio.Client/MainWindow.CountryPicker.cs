using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Microsoft.Win32;
using ApiClient;
using ApiModels;
using App.Multimedia;
using Resources;
using Forms = System.Windows.Forms;
using Path = System.IO.Path;
using WpfColor = System.Windows.Media.Color;
using WpfPoint = System.Windows.Point;
using WpfMouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    private async Task EquipItemAsync(string itemId)
    {
        if (string.IsNullOrWhiteSpace(activityDetails)) return;
        try
        {
            await ApiClient.EquipItemAsync(activityDetails, itemId, default(CancellationToken));
            SetStatusText(itemId == null ? Localize(StringTable.GetString6352()) : Localize(StringTable.GetString6351()));
        }
        catch (ApiException ex) when (ex.ErrorCode == StringTable.GetString6353())
        {
            SetStatusText(Localize(StringTable.up()));
        }
        catch (ApiException ex) when (ex.ErrorCode == StringTable.GetString6354())
        {
            SetStatusText(Localize(StringTable.GetString6356()));
        }
        catch (ApiException ex) when (ex.ErrorCode == StringTable.GetString6355())
        {
            SetStatusText(Localize(StringTable.ur()));
        }
        catch (ApiException)
        {
            SetStatusText(Localize(StringTable.us()));
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.og(), StringTable.GetString6357(), ex, null, null);
            SetStatusText(Localize(StringTable.us()));
        }

        await LoadRewardsAsync(true);
    }

    private async void OnSettingsChanged()
    {
        if (isRewardsLoaded) return;
        bool previousBlockIpv6 = settings.BlockIpv6WhileConnected;
        SaveSettingsFromUi();
        SettingsStore.SetStartWithWindows(settings.StartWithWindows);
        await SettingsStore.SaveAsync(settings);
        if (settings.BlockIpv6WhileConnected != previousBlockIpv6)
        {
            await NetworkStateManager.SetEnabledAsync(settings.BlockIpv6WhileConnected);
        }
    }

    private async void ShowCountryPicker(ServerItem source)
    {
        CategoryContext context = new CategoryContext();
        context.owner = this;
        context.entry = source;
        CancellationToken cancellationToken = ResetLoadToken();
        StackPanel panel = CreateContentPanel();
        Grid header = CreateHeader(StringTable.aOT(), context.entry.Name, context.Refresh2, context.entry.Icon);
        AddTourHelpButton(header, StringTable.TextAt21105());
        panel.Children.Add(header);
        Border loadingBorder = CreateCard(CreateText(StringTable.aOt(), 12.5, false, ThemeBrushes.Muted, false), 18.0);
        panel.Children.Add(loadingBorder);
        ShowContent(panel);
        IReadOnlyList<ExitNode> exits;
        try
        {
            exits = await LoadRoomsAsync(cancellationToken);
        }
        catch
        {
            exits = Array.Empty<ExitNode>();
        }
        if (cancellationToken.IsCancellationRequested || (object)contentHost?.Content != panel)
        {
            return;
        }
        panel.Children.Remove(loadingBorder);
        if (exits.Count == 0)
        {
            panel.Children.Add(CreateCard(CreateText(StringTable.aOu(), 13.0, false, ThemeBrushes.Warning, true), 18.0));
            return;
        }
        List<(string, int, ImageSource)> groups = exits
            .GroupBy(GetCountryLabel)
            .OrderBy(DelegateCache2.Instance.BuildRegionGroup)
            .Select(context.BuildGroup)
            .ToList();
        context.selectedGroup = null;
        StackPanel content = new StackPanel();
        content.Children.Add(CreateText(StringTable.qb(), 15.0, true, null, false));
        TextBlock description = CreateText(StringTable.aOX(), 12.0, false, ThemeBrushes.Muted, true);
        description.Margin = new Thickness(0.0, 3.0, 0.0, 14.0);
        content.Children.Add(description);
        WrapPanel wrapPanel = new WrapPanel();
        context.groupBorders = new List<(Border, string)>();
        Border allBorder = CreateAppTile(StringTable.aOY(), $"{StringTable.GetString6358()}{exits.Count}{StringTable.TextAt13026()}", 210.0, null);
        allBorder.MouseLeftButtonUp += context.OnGroupClick;
        context.groupBorders.Add((allBorder, null));
        wrapPanel.Children.Add(allBorder);
        foreach (var (groupKey, count, icon) in groups)
        {
            GroupMatcher matcher = new GroupMatcher();
            matcher.context = context;
            matcher.groupKey = groupKey;
            GroupClickHandler clickHandler = new GroupClickHandler();
            clickHandler.matcher = matcher;
            int fullCount = exits.Where(matcher.IsInGroup).Count(DelegateCache2.Instance.IsFull);
            string countText = count != 1 ? $"{count}{StringTable.TextAt13026()}" : StringTable.GetString6359();
            string fullText = fullCount <= 0 ? StringTable.EmptyTextAt9382() : $"{StringTable.LoadCachedString1035()}{fullCount}{StringTable.GetString6360()}";
            Border border = CreateAppTile(matcher.groupKey, countText + fullText, 210.0, icon);
            clickHandler.groupKey = matcher.groupKey;
            border.MouseLeftButtonUp += clickHandler.OnClick;
            context.groupBorders.Add((border, matcher.groupKey));
            wrapPanel.Children.Add(border);
        }
        context.SelectGroup(null);
        content.Children.Add(wrapPanel);
        Button applyButton = CreateButton(StringTable.aOZ(), StringTable.GetString6361(), context.ApplyGroup, ThemeBrushes.Success, true, 170.0, 42.0);
        applyButton.Margin = new Thickness(0.0, 8.0, 0.0, 0.0);
        applyButton.HorizontalAlignment = HorizontalAlignment.Left;
        content.Children.Add(applyButton);
        Border card = CreateCard(content, 22.0);
        RegisterAnchor(StringTable.qD(), card);
        RegisterAnchor(StringTable.qF(), applyButton);
        panel.Children.Add(card);
        QueueTour(StringTable.TextAt21105(), panel);
    }

    private sealed class CategoryContext
    {
        public MainWindow owner;
        public ServerItem entry;
        public string selectedGroup;
        public List<(Border, string)> groupBorders;

        internal void Refresh2() => owner.BuildServerPanel(entry);

        internal (string, int, ImageSource) BuildGroup(IGrouping<string, ExitNode> group)
        {
            ExitNode first = group.First();
            return (group.Key, group.Count(), owner.GetServerImage(first.Country, first.CountryCode));
        }

        internal void OnGroupClick(object sender, MouseButtonEventArgs e) => SelectGroup(null);

        internal void SelectGroup(string groupKey)
        {
            selectedGroup = groupKey;
            foreach (var (border, key) in groupBorders)
                SetSelected(border, key == groupKey);
        }

        internal void ApplyGroup() => _ = owner.RefreshAsync(entry, selectedGroup);
    }

    private sealed class GroupMatcher
    {
        public CategoryContext context;
        public string groupKey;

        internal bool IsInGroup(ExitNode exit) => GetCountryLabel(exit) == groupKey;
    }

    private sealed class GroupClickHandler
    {
        public GroupMatcher matcher;
        public string groupKey;

        internal void OnClick(object sender, MouseButtonEventArgs e) => matcher.context.SelectGroup(groupKey);
    }
}
