/*
 * Loads exit nodes, narrows them by an optional group key and by fullness, then probes their
 * relays concurrently while a progress dialog shows each step and the best result per exit.
 * RefreshAsync builds the view and a ProgressDialogHandler that holds the controls, cancellation
 * state and the shared results list. It then fills a FirstPanelInfo whose LoadAsync runs once per
 * remaining exit, with at most four at a time through a semaphore. Results are appended under a
 * lock. The cancel, close and apply handlers all cancel through one linked token source.
 * ProbePathsAsync probes route paths and turns any failure into an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ApiClient;
using ApiModels;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client;

public partial class MainWindow
{
    private async Task RefreshAsync(ServerItem pageInfo, string filter)
    {
        var dialog = new ProgressDialogHandler();
        dialog.owner = this;
        dialog.entry = pageInfo;
        dialog.groupKey = filter;
        // The linked source lets this dialog cancel its own probes without cancelling the token
        // from ResetLoadToken, while cancelling that token still stops this run.
        dialog.cancelToken = ResetLoadToken();
        dialog.cancellation = CancellationTokenSource.CreateLinkedTokenSource(dialog.cancelToken);
        dialog.loadToken = dialog.cancellation.Token;

        var content = CreateContentPanel();
        content.Children.Add(CreateHeader(StringTable.ExitPanelTitle(), dialog.entry.Name, dialog.CancelAndClose, dialog.entry.Icon, Array.Empty<UIElement>()));

        var body = new StackPanel();
        var fetchStep = CreateSectionHeader(StringTable.StepLoadExits());
        var filterStep = CreateSectionHeader(StringTable.StepFilterExits());
        var testStep = CreateSectionHeader(StringTable.StepTestExits());
        body.Children.Add(fetchStep.Item1);
        body.Children.Add(filterStep.Item1);
        body.Children.Add(testStep.Item1);

        dialog.progressBar = CreateProgressBar();
        dialog.progressBar.Margin = new Thickness(0, 6, 0, 8);
        dialog.statusText = CreateText(StringTable.GetString6320(), 12, false, ThemeBrushes.Muted, false);
        body.Children.Add(dialog.progressBar);
        body.Children.Add(dialog.statusText);

        var resultsLabel = CreateSectionLabel(StringTable.ResultsSectionTitle());
        resultsLabel.Margin = new Thickness(0, 20, 0, 8);
        dialog.resultPanel = new StackPanel();
        body.Children.Add(resultsLabel);
        body.Children.Add(dialog.resultPanel);

        var buttons = new StackPanel { Orientation = Orientation.Horizontal };
        buttons.Margin = new Thickness(0, 20, 0, 0);
        dialog.applyButton = CreateButton(StringTable.ApplyButtonLabel(), StringTable.TextAt21581(), DelegateCache2.Instance.NoOp, ThemeBrushes.Success, true, 170, 42);
        // Apply starts disabled; LoadAsync enables it once any collected state has a latency
        // value.
        dialog.applyButton.IsEnabled = false;
        var cancelButton = CreateButton(StringTable.CancelButtonLabel(), StringTable.GetString6321(), dialog.OnCancelRequested, ThemeBrushes.Danger, false, 110, 42);
        dialog.cancelButton = cancelButton;
        buttons.Children.Add(dialog.applyButton);
        buttons.Children.Add(cancelButton);
        body.Children.Add(buttons);

        content.Children.Add(CreateCard(body, 22));
        ShowContent(content);

        dialog.results = new List<ConnectionState>();
        dialog.applyButton.Click += dialog.OnApply;

        try
        {
            var loader = new FirstPanelInfo();
            loader.dialog = dialog;

            SetTextTone(fetchStep.Item2, fetchStep.Item3, 1, null);
            var exits = await LoadRoomsAsync(dialog.loadToken);
            SetTextTone(fetchStep.Item2, fetchStep.Item3, 2, $"{exits.Count}{StringTable.GetString6322()}");
            if (exits.Count == 0)
            {
                dialog.statusText.Text = StringTable.NoExitsFound();
                dialog.statusText.Foreground = ThemeBrushes.Warning;
                return;
            }

            SetTextTone(filterStep.Item2, filterStep.Item3, 1, null);
            // With no group key every exit is kept; otherwise only exits whose country label
            // equals the key remain.
            loader.exits = dialog.groupKey == null
                ? exits.ToList()
                : exits.Where(dialog.MatchesGroup).ToList();
            // A key that matches nothing falls back to all exits instead of stopping, e.g. a key
            // matching none of 10 exits keeps all 10.
            if (loader.exits.Count == 0)
            {
                loader.exits = exits.ToList();
            }

            // Full exits are counted before they are removed, so the summary can report how many
            // were dropped.
            int fullCount = loader.exits.Count(DelegateCache2.Instance.IsFullCountry);
            loader.exits = loader.exits.Where(DelegateCache2.Instance.IsNotFull).ToList();
            if (loader.exits.Count == 0)
            {
                SetTextTone(filterStep.Item2, filterStep.Item3, 0, StringTable.NoFreeExitsStep());
                dialog.statusText.Text = StringTable.NoFreeExitsStatus();
                dialog.statusText.Foreground = ThemeBrushes.Warning;
                return;
            }

            int relayCount = loader.exits.Sum(DelegateCache2.Instance.CountRelayEntries);
            string summary = dialog.groupKey != null
                ? $"{dialog.groupKey}{StringTable.TextAt13138()}{loader.exits.Count}{StringTable.GetString6323()}{relayCount}{StringTable.GetString6324()}"
                : $"{loader.exits.Count}{StringTable.GetString6325()}{relayCount}{StringTable.GetString6324()}";
            // The note about full exits is empty when none were full and is appended to the
            // summary.
            string fullText = fullCount <= 0
                ? StringTable.EmptyTextAt9382()
                : $"{StringTable.FullExitsPrefix()}{fullCount}{StringTable.GetString6326()}";
            SetTextTone(filterStep.Item2, filterStep.Item3, 2, summary + fullText);

            SetTextTone(testStep.Item2, testStep.Item3, 1, null);
            loader.host = TunnelManager.ResolveTunnelMethod(settings);
            loader.completedCount = 0;
            loader.resultLock = new object();
            // Limits concurrent exit probes to four; each LoadAsync takes and returns one slot.
            loader.throttle = new SemaphoreSlim(4);
            try
            {
                dialog.statusText.Text = $"{StringTable.TestingExitsPrefix()}{loader.exits.Count}{StringTable.GetString6327()}";
                // Any probe that throws, including through cancellation, makes this await throw
                // into the catch blocks below.
                await Task.WhenAll(loader.exits.Select(loader.LoadAsync));

                SetTextTone(testStep.Item2, testStep.Item3, 2, null);
                dialog.statusText.Text = $"{dialog.results.Count(DelegateCache2.Instance.HasLatencyValue)}{StringTable.ReachableOfSeparator()}{dialog.results.Count}{StringTable.GetString6328()}";

                // The relay list is built only when loadCts still yields the token captured at the
                // start. This keeps a run whose token was since replaced from overwriting the
                // view.
                if (loadCts != null && loadCts.Token == dialog.cancelToken)
                {
                    BuildRelayList(dialog.entry, dialog.results, dialog.groupKey);
                }
            }
            finally
            {
                // Task.WhenAll completes only after every probe has finished, so no LoadAsync
                // still holds the semaphore when it is disposed.
                loader.throttle.Dispose();
            }
        }
        catch (OperationCanceledException)
        {
            // The cancellation message depends on whether any probe had already produced a
            // latency.
            dialog.statusText.Text = dialog.results.Any(DelegateCache2.Instance.HasLatencyMeasure)
                ? StringTable.CancelledWithResults()
                : StringTable.GetString6329();
            dialog.statusText.Foreground = ThemeBrushes.Muted;
            SetTextTone(testStep.Item2, testStep.Item3, 0, null);
            if (dialog.cancelButton != null)
            {
                dialog.cancelButton.Visibility = Visibility.Collapsed;
            }
            // With no flagged result, Apply is relabelled and enabled, and OnClose is added beside
            // OnApply so a click reruns RefreshAsync for the same entry and key.
            if (!dialog.results.Any(DelegateCache2.Instance.HasLatencyFlag))
            {
                dialog.applyButton.Content = CreateIconLabel(StringTable.TextAt21281(), StringTable.TextAt21291(), Brushes.White, Brushes.White);
                dialog.applyButton.IsEnabled = true;
                dialog.applyButton.Click += dialog.OnClose;
            }
        }
        catch (Exception ex)
        {
            // Only the exception's type name is logged.
            FileLogger.LogError(StringTable.TextAt13032(), StringTable.GetString6330(), ex.GetType().Name, null);
            dialog.statusText.Text = StringTable.ExitLoadFailed();
            dialog.statusText.Foreground = ThemeBrushes.Warning;
        }
    }

    /// <summary>
    /// A null path probes TunnelManager.LastPathNames under the default label; otherwise it probes
    /// the names for searchPath under that path. Any exception yields an empty list instead of
    /// propagating.
    /// </summary>
    private static async Task<List<TunnelManager.PathSample>> ProbePathsAsync(string searchPath)
    {
        try
        {
            if (searchPath == null)
            {
                return await TunnelManager.ProbeRoutesAsync(TunnelManager.LastPathNames, 4, StringTable.DefaultPathLabel());
            }
            return await TunnelManager.ProbeRoutesAsync(TunnelManager.GetPathNames(searchPath), 4, searchPath);
        }
        catch
        {
            return new List<TunnelManager.PathSample>();
        }
    }

    /// <summary>
    /// Per-run state shared by RefreshAsync, the button handlers and the exit loader.
    /// </summary>
    private sealed class ProgressDialogHandler
    {
        public MainWindow owner;
        public ServerItem entry;
        public string groupKey;
        public CancellationToken cancelToken;
        public CancellationTokenSource cancellation;
        public CancellationToken loadToken;
        public ProgressBar progressBar;
        public TextBlock statusText;
        public StackPanel resultPanel;
        public Button applyButton;
        public Button cancelButton;
        public List<ConnectionState> results;

        /// <summary>
        /// Cancels the probes first, then returns to the country picker for the same entry.
        /// </summary>
        internal void CancelAndClose()
        {
            cancellation.Cancel();
            owner.ShowCountryPicker(entry);
        }

        internal void OnCancelRequested() => cancellation.Cancel();

        /// <summary>
        /// Does nothing until some result has a latency. It stops the remaining probes before
        /// building the list from a copy, so late additions don't change it.
        /// </summary>
        internal void OnApply(object sender, RoutedEventArgs e)
        {
            if (!results.Any(state => state.Ms.HasValue))
                return;
            cancellation.Cancel();
            owner.BuildRelayList(entry, results.ToList(), groupKey);
        }

        /// <summary>
        /// Starts a fresh run for the same entry and key without awaiting it.
        /// </summary>
        internal void OnClose(object sender, RoutedEventArgs e) => _ = owner.RefreshAsync(entry, groupKey);

        internal bool MatchesGroup(ExitNode exit) => GetCountryLabel(exit) == groupKey;
    }

    /// <summary>
    /// Per-run loader state, created once and shared by every LoadAsync call in that run.
    /// </summary>
    private sealed class FirstPanelInfo
    {
        public ProgressDialogHandler dialog;
        public List<ExitNode> exits;
        public string host;
        public int completedCount;
        public object resultLock;
        public SemaphoreSlim throttle;

        internal async Task LoadAsync(ExitNode exit)
        {
            // If cancellation happens while waiting, this throws before the try, so no slot is
            // released that was never taken.
            await throttle.WaitAsync(dialog.loadToken);
            try
            {
                List<ConnectionState> states = await RouteSelector.ProbeRelayAsync(dialog.owner.ApiClient, dialog.owner.activityDetails, exit, 8, host, dialog.loadToken);
                // The results list and completedCount are shared by all concurrent probes, so they
                // change together under resultLock.
                lock (resultLock)
                {
                    dialog.results.AddRange(states);
                    completedCount++;
                }
                // Progress is a percentage of the exits finished, e.g. 3 of 12 done gives 25.
                dialog.progressBar.Value = completedCount * 100d / exits.Count;
                // Only the best-ordered state that has a latency gets a row, so an exit with no
                // reachable relay adds nothing.
                ConnectionState best = RouteSelector.OrderByQuality(states).FirstOrDefault(state => state.Ms.HasValue);
                if (best != null)
                    dialog.resultPanel.Children.Add(dialog.owner.CreateExitRow(best, null, true));
                dialog.applyButton.IsEnabled = dialog.results.Any(state => state.Ms.HasValue);
            }
            finally
            {
                // Released in finally so a failed or cancelled probe still frees its slot for the
                // next exit.
                throttle.Release();
            }
        }
    }
}
