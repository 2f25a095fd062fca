/*
 * Builds the relay-route editor for one chosen exit and keeps it in step with probe results.
 * ExitPageContext holds the shared state: the Rows tuples, RelayStats keyed by relay id, and the
 * IsRefreshing/isRefreshPending pair that lets only one probe run at a time. AddRow and ResetRows
 * create rows. The RouteRow handlers keep each row's selection distinct from the other rows and
 * request a new probe. RefreshAsync fills RelayStats and then calls RefreshRowsDisplay, which
 * redraws the numbers, icons, latency chips and summary. JoinRelayRoute saves the selected relays
 * to TargetStore and rebuilds the owner's view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ApiClient;
using ApiModels;
using App.Multimedia;
using Tunnel;
using StringTable = Resources.StringTable;

namespace Nordevio.Client;

public partial class MainWindow
{
    private sealed partial class ExitPageContext
    {
        public MainWindow Owner;
        /// <summary>
        /// Saved selection compared by ExitId: a full exit can still be joined when it matches, and
        /// the owner view is rebuilt instead of the server panel when it is set.
        /// </summary>
        public SavedSelection? LastExit;
        public ServerItem Target;
        public CancellationToken CancelToken;
        public ComboBox comboBox;
        public Border previewBorder;
        public StackPanel RowsHost;
        public TextBlock SummaryText;
        public TextBlock StatusText;
        /// <summary>
        /// Relay id to latest probe result. It is cleared and refilled only after a probe returns,
        /// so old results stay visible while a new probe runs.
        /// </summary>
        public Dictionary<string, ConnectionState> RelayStats;
        /// <summary>
        /// One entry per row: Item1 route combo, Item2 number text, Item3 stats panel, Item4 icon
        /// host. Entries are added and removed together with their borders in RowsHost, so list
        /// order matches display order.
        /// </summary>
        public List<(ComboBox, TextBlock, StackPanel, Border)> Rows;
        /// <summary>
        /// IsRefreshing blocks a second probe from starting. isRefreshPending records a request
        /// made during a probe, so the finally block of RefreshAsync starts exactly one more.
        /// </summary>
        public bool IsRefreshing;
        public bool isRefreshPending;
        public Action ReconnectAction;

        /// <summary>
        /// Requires the exit combo to hold a selected ComboBoxItem tagged with an ExitNode. With no
        /// selection the cast yields null and reading Tag throws.
        /// </summary>
        internal ExitNode GetSelectedExit() => (ExitNode)((ComboBoxItem)comboBox.SelectedItem).Tag;

        internal bool IsSelectedExit(ExitNode exit) => exit.Id == LastExit?.ExitId;

        /// <summary>
        /// Replaces the preview content with a room row (sizes 36 and 15). A capacity badge is
        /// added only when CreateCapacityBadge returns a FrameworkElement.
        /// </summary>
        internal void ShowPreview()
        {
            ExitNode exit = GetSelectedExit();
            var preview = new StackPanel { Orientation = Orientation.Horizontal };
            preview.Children.Add(Owner.CreateRoomRow(exit.Id, exit.Name, exit.Country, 36, 15));
            if (MainWindow.CreateCapacityBadge(exit, false) is FrameworkElement capacity)
            {
                capacity.Margin = new Thickness(14, 0, 0, 0);
                preview.Children.Add(capacity);
            }
            previewBorder.Child = preview;
        }

        internal void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e) => ShowPreview();

        internal void OnEntryChanged() => Owner.BuildServerPanel(Target);

        internal void OnDetailsRequested() => Owner.ShowCountryPicker(Target);

        internal void RefreshRowsDisplay()
        {
            // Pairs each row index with its selected tag, keeps rows whose stats have a latency,
            // orders them by that latency and takes the first index. The result is null when no
            // row is measured. Example: latencies 40, none, 25 give index 2.
            int? fastestIndex = Enumerable.Select(Rows, (row, index) => (index, MainWindow.GetSelectedComboTag(row.Item1)))
                .Where(IsRowOnline)
                .OrderBy(GetRowLatency)
                .Select(x => (int?)x.Item1)
                .FirstOrDefault();
            for (int index = 0; index < Rows.Count; index++)
            {
                string relay = MainWindow.GetSelectedComboTag(Rows[index].Item1);
                Rows[index].Item2.Text = (index + 1).ToString();
                // No selection clears the icon. The auto-relay key, matched case-insensitively,
                // shows a centred icon. Any other name shows an avatar numbered by the leading
                // number parsed from it.
                Rows[index].Item4.Child = relay switch
                {
                    null => null,
                    var name when string.Equals(name, StringTable.AutoRelayKey(), StringComparison.OrdinalIgnoreCase) => MainWindow.CenterElement(MainWindow.CreateIcon(StringTable.TextAt20746(), MainWindow.SecondaryBrush, 24.0)),
                    var name => Owner.CreateAvatar(StringTable.RelayAvatarTitle(), StringTable.RelayAvatarCaption(), MainWindow.ParseLeadingNumber(name), 38.0)
                };
                Rows[index].Item3.Children.Clear();
                // Four outcomes. A measured result shows its stats. A result without latency shows
                // a warning chip. No result after a finished probe also shows a warning chip. No
                // result during a probe shows a spinner. With no result, no probe running and
                // empty stats, the panel stays blank.
                if (relay != null && RelayStats.TryGetValue(relay, out var state))
                {
                    if (state.Ms.HasValue)
                    {
                        Rows[index].Item3.Children.Add(MainWindow.CreateStatRow(state.Ms, state.JitterMs, state.Loss, state.Quality));
                        // The fastest/slower chip appears only when there is more than one row to
                        // compare.
                        if (Rows.Count > 1)
                        {
                            UIElementCollection children = Rows[index].Item3.Children;
                            string label = fastestIndex != index ? StringTable.RelaySlowerLabel() : StringTable.RelayFastestLabel();
                            children.Add(MainWindow.CreateTagChip(label, fastestIndex != index ? ThemeBrushes.Muted : ThemeBrushes.Success));
                        }
                    }
                    else
                    {
                        Rows[index].Item3.Children.Add(MainWindow.CreateTagChip(StringTable.TextAt17060(), ThemeBrushes.Warning));
                    }
                }
                else if (!IsRefreshing && RelayStats.Count > 0)
                {
                    Rows[index].Item3.Children.Add(MainWindow.CreateTagChip(StringTable.TextAt17060(), ThemeBrushes.Warning));
                }
                else if (IsRefreshing)
                {
                    Grid spinner = MainWindow.CreateIconSlot();
                    spinner.Margin = new Thickness(0.0, 0.0, 8.0, 0.0);
                    MainWindow.SetStatusIcon(spinner, 1);
                    Rows[index].Item3.Children.Add(spinner);
                    Rows[index].Item3.Children.Add(MainWindow.CreateText(StringTable.RelayMeasuringText(), 11.5, null));
                }
            }
            // Shows the row count against the cap of min(3, route count). For example, 2 rows and
            // 5 routes show 2, the separator, 3 and the suffix.
            SummaryText.Text = Rows.Count + StringTable.RelayCountSeparator() + Math.Min(3, MainWindow.GetRouteNames(GetSelectedExit()).Count) + StringTable.RelayCountSuffix();
        }
        internal bool IsRowOnline((int, string) row)
        {
            if (row.Item2 != null && RelayStats.TryGetValue(row.Item2, out var value))
            {
                return value.Ms.HasValue;
            }
            return false;
        }
        /// <summary>
        /// Uses the indexer and Ms.Value directly, so it depends on IsRowOnline filtering first in
        /// the query. Called on its own for an unmeasured relay, it throws.
        /// </summary>
        internal double GetRowLatency((int, string) row) => RelayStats[row.Item2].Ms.Value;
        /// <summary>
        /// A null relay means "first route not already selected by another row". When every route
        /// is taken, the method returns without adding a row.
        /// </summary>
        internal void AddRow(string relay)
        {
            MainWindow.RouteRow row = new MainWindow.RouteRow();
            row.Parent = this;
            List<string> routes = MainWindow.GetRouteNames(GetSelectedExit());
            // Snapshot of the other rows' selections at creation time. It is read only by
            // IsRelayAvailable for the default pick above.
            row.UsedRelays = Enumerable.ToHashSet(Enumerable.Select(Rows, (x) => MainWindow.GetSelectedComboTag(x.Item1)));
            if (relay == null)
            {
                relay = routes.FirstOrDefault(row.IsRelayAvailable);
            }
            if (relay == null)
            {
                return;
            }
            row.RouteSelector = Owner.CreateComboBox(220.0);
            ((FrameworkElement)row.RouteSelector).Margin = new Thickness(0.0, 0.0, 14.0, 0.0);
            foreach (string route in routes)
            {
                row.RouteSelector.Items.Add(new ComboBoxItem
                {
                    Content = route,
                    Tag = route
                });
            }
            ((Selector)row.RouteSelector).SelectedIndex = Math.Max(0, routes.IndexOf(relay));
            row.RouteSelector.DropDownOpened += row.OnDropDownOpened;
            // Stores the same route the combo shows, so OnSelectionChanged can revert to it.
            row.SelectedRelay = Enumerable.ElementAtOrDefault(routes, Math.Max(0, routes.IndexOf(relay)));
            ((Selector)row.RouteSelector).SelectionChanged += row.OnSelectionChanged;
            TextBlock badgeText = new TextBlock
            {
                FontSize = 12.5,
                FontWeight = FontWeights.Bold,
                Foreground = ThemeBrushes.AccentBright,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            Border badge = new Border
            {
                Width = 28.0,
                Height = 28.0,
                CornerRadius = new CornerRadius(14.0),
                Background = ThemeBrushes.Card,
                BorderBrush = ThemeBrushes.AccentBright,
                BorderThickness = new Thickness(1.0),
                Margin = new Thickness(0.0, 0.0, 12.0, 0.0),
                Child = badgeText
            };
            StackPanel statsPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };
            // The button gets an empty action. Removal is wired below through Click to
            // OnRemoveClicked.
            Button removeButton = Owner.CreateIconButton(StringTable.TextAt9679(), StringTable.RemoveRelayTooltip(), () => { }, 30.0, ThemeBrushes.Danger);
            removeButton.Margin = new Thickness(10.0, 0.0, 0.0, 0.0);
            // Four columns: badge, icon plus selector, stretching stats panel, remove button.
            Grid layout = new Grid();
            layout.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });
            layout.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });
            layout.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });
            layout.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });
            Border iconHost = new Border
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0.0, 0.0, 12.0, 0.0)
            };
            StackPanel selectorPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };
            selectorPanel.Children.Add(iconHost);
            selectorPanel.Children.Add(row.RouteSelector);
            layout.Children.Add(badge);
            Grid.SetColumn(selectorPanel, 1);
            layout.Children.Add(selectorPanel);
            Grid.SetColumn(statsPanel, 2);
            layout.Children.Add(statsPanel);
            Grid.SetColumn(removeButton, 3);
            layout.Children.Add(removeButton);
            row.RowBorder = new Border
            {
                Background = ThemeBrushes.Card,
                BorderBrush = ThemeBrushes.Border,
                BorderThickness = new Thickness(1.0),
                CornerRadius = new CornerRadius(10.0),
                Padding = new Thickness(14.0, 10.0, 14.0, 10.0),
                Margin = new Thickness(0.0, 0.0, 0.0, 10.0),
                Child = layout
            };
            ((ButtonBase)removeButton).Click += row.OnRemoveClicked;
            // Tuple order must match the Item1 to Item4 reads in RefreshRowsDisplay and the row
            // handlers.
            Rows.Add((row.RouteSelector, badgeText, statsPanel, iconHost));
            RowsHost.Children.Add(row.RowBorder);
            // Only the first row's border is registered as the anchor.
            if (Rows.Count == 1)
            {
                Owner.RegisterAnchor(StringTable.RelayRowAnchorKey(), row.RowBorder);
            }
            // Redraws every row, so numbering and the summary include the new row.
            RefreshRowsDisplay();
        }
        /// <summary>
        /// Returns at once while a probe is running. Only callers that set isRefreshPending get a
        /// follow-up run.
        /// </summary>
        internal async Task RefreshAsync()
        {
            if (IsRefreshing)
            {
                return;
            }
            IsRefreshing = true;
            StatusText.Text = StringTable.MeasuringRelaysText();
            StatusText.Foreground = ThemeBrushes.Muted;
            RefreshRowsDisplay();
            try
            {
                // Distinct, non-empty selected relay names, in row order.
                List<string> relays = Enumerable.ToList(Enumerable.Distinct(Enumerable.Select(Enumerable.Where(Enumerable.Select(Rows, (x) => MainWindow.GetSelectedComboTag(x.Item1)), (x) => x != null && x.Length > 0), (x) => x)));
                // ShowStatus receives progress text. Resuming on the captured context keeps the
                // control updates below on the UI thread.
                List<ConnectionState> results = await RouteSelector.ProbeRelayAsync(Owner.ApiClient, Owner.activityDetails, GetSelectedExit(), 8, TunnelManager.ResolveTunnelMethod(Owner.settings), CancelToken, ShowStatus, relays).ConfigureAwait(continueOnCapturedContext: true);
                // After cancellation, nothing is touched. The finally block still clears
                // IsRefreshing but skips the redraw and any pending run.
                if (CancelToken.IsCancellationRequested)
                {
                    return;
                }
                // Results replace the stats wholesale. A relay absent from the results then shows
                // the warning chip.
                RelayStats.Clear();
                foreach (ConnectionState state in results)
                {
                    RelayStats[state.RelayId] = state;
                }
                // The text is blank if any relay lacks a latency; otherwise it shows the measured
                // text, including when results are empty. The colour turns to warning only when
                // there are results and none has a latency.
                StatusText.Text = Enumerable.Any(results, (x) => !x.Ms.HasValue) ? string.Empty : StringTable.RelaysMeasuredText();
                if (results.Count > 0 && !Enumerable.Any(results, (x) => x.Ms.HasValue))
                {
                    StatusText.Foreground = ThemeBrushes.Warning;
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch
            {
                // Any other failure keeps the previous RelayStats and shows a failure message.
                StatusText.Text = StringTable.RelayMeasureFailedText();
                StatusText.Foreground = ThemeBrushes.Warning;
            }
            finally
            {
                // The flag is cleared before the pending check so the follow-up RefreshAsync call
                // is not rejected by its own guard.
                IsRefreshing = false;
                if (!CancelToken.IsCancellationRequested)
                {
                    RefreshRowsDisplay();
                }
                if (isRefreshPending && !CancelToken.IsCancellationRequested)
                {
                    isRefreshPending = false;
                    // The follow-up probe is started and not awaited.
                    _ = RefreshAsync();
                }
            }
        }
        /// <summary>
        /// Progress callback from the probe. Updates are dropped once cancellation is requested.
        /// </summary>
        internal void ShowStatus(string text)
        {
            if (!CancelToken.IsCancellationRequested)
            {
                StatusText.Text = text + StringTable.StatusEllipsis();
            }
        }
        /// <summary>
        /// Rebuilds the rows from a preset. Names not in the exit's route list and duplicates are
        /// removed. With nothing left, the first route name is used, which throws on an empty route
        /// list. At most three rows are created.
        /// </summary>
        internal void ResetRows(IReadOnlyList<string> preset)
        {
            MainWindow.PresetFilter filter = new MainWindow.PresetFilter();
            Rows.Clear();
            RowsHost.Children.Clear();
            RelayStats.Clear();
            filter.Presets = MainWindow.GetRouteNames(GetSelectedExit());
            List<string> relays = Enumerable.ToList(Enumerable.Distinct(Enumerable.Where(preset ?? Array.Empty<string>(), filter.IsPreset)));
            if (relays.Count == 0)
            {
                relays.Add(filter.Presets[0]);
            }
            foreach (string relay in Enumerable.Take(relays, 3))
            {
                AddRow(relay);
            }
        }
        /// <summary>
        /// Cap is min(3, route count). Example: with 3 routes, 2 rows opens the action dialog and 3
        /// rows shows the limit message. With 2 routes, 2 rows already shows the limit message.
        /// </summary>
        internal void TryAddRow()
        {
            if (Rows.Count >= Math.Min(3, MainWindow.GetRouteNames(GetSelectedExit()).Count))
            {
                MessageBoxHelper.Show(StringTable.RelayLimitPrefix() + 3 + StringTable.LoadString5320(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else if (Rows.Count == 2)
            {
                // The action is created once and cached in ReconnectAction; later dialogs reuse
                // the same delegate.
                Owner.ShowActionDialog(ReconnectAction ?? (ReconnectAction = new Action(ResetAndReload)));
            }
            else
            {
                AddRow(null);
            }
        }
        /// <summary>
        /// Dialog action: closes the overlay and adds the third row with an automatic pick.
        /// </summary>
        internal void ResetAndReload()
        {
            Owner.HideOverlay();
            AddRow(null);
        }
        /// <summary>
        /// Starts a probe without setting isRefreshPending, so it is silently dropped while a probe
        /// is running.
        /// </summary>
        internal void RequestRefresh()
        {
            RefreshAsync();
        }
        internal void ConnectSelected()
        {
            // Passes every row's selected tag in display order, including nulls.
            Owner.BuildRouteDiagram(GetSelectedExit().Name, Enumerable.ToList(Enumerable.Select(Rows, (x) => MainWindow.GetSelectedComboTag(x.Item1))));
        }
        /// <summary>
        /// A preset change rebuilds the rows with only the first route, then probes now or queues a
        /// probe if one is running.
        /// </summary>
        internal void OnPresetChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetRows(null);
            if (IsRefreshing)
            {
                isRefreshPending = true;
            }
            else
            {
                RefreshAsync();
            }
        }
        internal void JoinRelayRoute()
        {
            ExitNode exit = GetSelectedExit();
            // A full exit is refused unless it is the exit already saved in LastExit.
            if (exit.Full && (LastExit == null || LastExit.ExitId != exit.Id))
            {
                MessageBoxHelper.Show(MainWindow.GetCountryLabel(exit) + StringTable.TextAt7070() + exit.Name + StringTable.ExitFullUsersPrefix() + exit.CurrentUsers + StringTable.UsersSeparator() + exit.MaxUsers + StringTable.ExitFullSuffix(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // Distinct, non-blank relay names in row order. Nothing is saved when the list is
            // empty.
            List<string> relays = Enumerable.ToList(Enumerable.Distinct(Enumerable.Select(Enumerable.Where(Enumerable.Select(Rows, (x) => MainWindow.GetSelectedComboTag(x.Item1)), (x) => !string.IsNullOrWhiteSpace(x)), (x) => x)));
            if (relays.Count == 0)
            {
                return;
            }
            // RelayNames is a separate copy of the id list, and Auto is stored as false.
            TargetStore.Save(new SavedSelection
            {
                TargetKey = Target.Key,
                TargetName = Target.Name,
                ExitId = exit.Id,
                ExitName = exit.Name,
                RelayIds = relays,
                RelayNames = Enumerable.ToList(relays),
                Auto = false
            });
            string category = StringTable.TextAt13032();
            string eventName = StringTable.RouteSavedEvent();
            FileLogger.LogWarning(category, eventName, Target.Key + StringTable.KeyExitSeparator() + exit.Name + StringTable.ExitRelaysSeparator() + relays.Count + StringTable.RelaysSuffix(), null);
            // Traffic watching is started without awaiting, and then the view is rebuilt.
            Owner.WatchTrafficAsync();
            Owner.RebuildView();
        }
        /// <summary>
        /// With no saved exit, returns to the target's server panel; otherwise rebuilds the whole
        /// view.
        /// </summary>
        internal void ApplyTargetChange()
        {
            if (LastExit == null)
            {
                Owner.BuildServerPanel(Target);
            }
            else
            {
                Owner.RebuildView();
            }
        }
        /// <summary>
        /// Removes the saved target from TargetStore only when the user answers Yes, then rebuilds
        /// the view.
        /// </summary>
        internal void ConfirmRemove()
        {
            if (MessageBoxHelper.Show(StringTable.RemoveTargetPrefix() + Target.Name + StringTable.TextAt7510(), StringTable.TextAt20506(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                TargetStore.Remove2(Target.Key);
                Owner.RebuildView();
            }
        }
    }

    /// <summary>
    /// Per-row handler state: the row's combo, its border, the last accepted relay, and the owning
    /// context whose Rows it reads.
    /// </summary>
    private sealed class RouteRow
    {
        public HashSet<string> UsedRelays;
        public ComboBox RouteSelector;
        public string SelectedRelay;
        public Border RowBorder;
        public MainWindow.ExitPageContext Parent;
        public RouteRow()
        {
        }
        internal bool IsRelayAvailable(string relay) => !UsedRelays.Contains(relay);
        /// <summary>
        /// Each time the list opens, routes chosen by other rows are disabled. Items without a
        /// string tag stay enabled.
        /// </summary>
        internal void OnDropDownOpened(object sender, EventArgs e)
        {
            HashSet<string> taken = Enumerable.ToHashSet(Enumerable.Select(Enumerable.Where(Parent.Rows, IsOtherRow), (x) => MainWindow.GetSelectedComboTag(x.Item1)));
            foreach (ComboBoxItem item in Enumerable.OfType<ComboBoxItem>(RouteSelector.Items))
            {
                string tag = item.Tag as string;
                item.IsEnabled = tag == null || !taken.Contains(tag);
            }
        }
        internal bool IsOtherRow((ComboBox, TextBlock, StackPanel, Border) row) => row.Item1 != RouteSelector;
        /// <summary>
        /// A choice already held by another row is reverted to SelectedRelay. Assigning
        /// SelectedItem raises SelectionChanged again, so this handler runs a second time with the
        /// restored name.
        /// </summary>
        internal void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindow.DuplicateRowFilter filter = new MainWindow.DuplicateRowFilter();
            filter.Row = this;
            filter.SelectedName = MainWindow.GetSelectedComboTag(RouteSelector);
            if (filter.SelectedName != null && Enumerable.Any(Parent.Rows, filter.IsDuplicateRow))
            {
                ComboBoxItem previous = Enumerable.OfType<ComboBoxItem>(RouteSelector.Items).FirstOrDefault(IsSelectedItem);
                if (previous != null)
                {
                    RouteSelector.SelectedItem = previous;
                }
            }
            else
            {
                // A null selection keeps the last accepted relay. A valid change redraws the rows
                // and probes now or queues a probe.
                SelectedRelay = filter.SelectedName ?? SelectedRelay;
                Parent.RefreshRowsDisplay();
                if (Parent.IsRefreshing)
                {
                    Parent.isRefreshPending = true;
                }
                else
                {
                    Parent.RefreshAsync();
                }
            }
        }
        internal bool IsSelectedItem(ComboBoxItem item) => item.Tag as string == SelectedRelay;
        /// <summary>
        /// The last row cannot be removed. Removing a row leaves RelayStats as is and starts no new
        /// probe; the redraw renumbers the remaining rows.
        /// </summary>
        internal void OnRemoveClicked(object sender, RoutedEventArgs e)
        {
            if (Parent.Rows.Count <= 1)
            {
                MessageBoxHelper.Show(StringTable.LastRelayNotice(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            int index = Parent.Rows.FindIndex(IsSameRow);
            Parent.Rows.RemoveAt(index);
            Parent.RowsHost.Children.Remove(RowBorder);
            Parent.RefreshRowsDisplay();
        }
        internal bool IsSameRow((ComboBox, TextBlock, StackPanel, Border) row) => row.Item1 == RouteSelector;
    }

    /// <summary>
    /// Carries the row and the chosen name for the Any predicate. It matches other rows whose
    /// selected tag equals that name, using case-sensitive string equality.
    /// </summary>
    private sealed class DuplicateRowFilter
    {
        public string SelectedName;
        public RouteRow Row;
        public DuplicateRowFilter()
        {
        }
        internal bool IsDuplicateRow((ComboBox, TextBlock, StackPanel, Border) row) => row.Item1 != Row.RouteSelector && MainWindow.GetSelectedComboTag(row.Item1) == SelectedName;
    }
    /// <summary>
    /// Membership test against the exit's route names. It uses List.Contains, so matching is exact
    /// and case-sensitive.
    /// </summary>
    private sealed class PresetFilter
    {
        public List<string> Presets;
        public PresetFilter()
        {
        }
        internal bool IsPreset(string relay) => Presets.Contains(relay);
    }
}
