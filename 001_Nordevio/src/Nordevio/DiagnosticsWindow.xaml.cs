/*
 * Runs a fixed list of network and installation checks in a WPF window and shows each check's
 * state, detail text and fix button. Window_Loaded and the rerun button both call RunAllAsync,
 * which rebuilds the list and awaits each check's CheckAsync in order. The isBusy flag keeps full
 * runs and single fixes from overlapping. Host groups fetched by one check are reused by the
 * server check. When isRequired is set, the window cannot close until a full run completes, and
 * that completion is saved to settings once per diagnostics version.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ApiClient;
using App.Applications;
using Resources;
namespace ApiModels
{
public partial class DiagnosticsWindow : System.Windows.Window
{
/// <summary>
/// Bound as ItemsSource in the constructor; the order in which CreateChecks adds items is the order
/// RunAllAsync runs them.
/// </summary>
private readonly ObservableCollection<DiagnosticCheck> checks = new ObservableCollection<DiagnosticCheck>();
/// <summary>
/// One token source for the window's lifetime, passed to every API call and probe and cancelled
/// only in OnClosing.
/// </summary>
private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
private readonly DiagnosticsContext context;
private readonly bool isRequired;
private bool isBusy;
private bool hasCompleted;
/// <summary>
/// Kept so ScanServersAsync can skip the route test when this check ended in Warning.
/// </summary>
private DiagnosticCheck installationCheck;
/// <summary>
/// Filled only when ScanHostGroupsAsync fetches successfully; while null, ScanServersAsync fetches
/// the groups itself.
/// </summary>
private List<HostGroup> hostGroups;
public DiagnosticsWindow(DiagnosticsContext context, bool isRequired)
{
InitializeComponent();
this.context = context;
this.isRequired = isRequired;
ItemsHost.ItemsSource = checks;
// A required window hides the X button and disables Close; OnClosing also refuses to close until a
// run completes.
RequiredNoticeText.Visibility = isRequired ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
CloseXButton.Visibility = isRequired ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
CloseButton.IsEnabled = !isRequired;
Loaded += Window_Loaded;
}
private void CreateChecks()
{
checks.Clear();
// Runs synchronously and returns a completed task; its fix goes through ConfirmFixAsync, which can
// refuse or ask the user first.
installationCheck = new DiagnosticCheck(){ Title = StringTable.TextAt9713(), CheckAsync = static check => { CheckResult result = NetworkCheck.CheckInstallation(); ApplyResult(check, result, true); return Task.CompletedTask; }, FixAsync = ConfirmFixAsync };
checks.Add(installationCheck);
checks.Add(CreateProbeCheck(StringTable.TextAt9752(), NetworkCheck.CheckInstallationAsync, NetworkCheck.IsPathInstalledAsync));
checks.Add(CreateProbeCheck(StringTable.TextAt9822(), NetworkCheck.CheckSdkStatusAsync, NetworkCheck.IsConfiguredAsync));
checks.Add(CreateProbeCheck(StringTable.TextAt9866(), NetworkCheck.CheckAdapterStatusAsync, NetworkCheck.IsAdapterReadyAsync));
checks.Add(new DiagnosticCheck(){ Title = StringTable.TextAt9908(), CheckAsync = ScanHostGroupsAsync });
checks.Add(new DiagnosticCheck(){ Title = StringTable.TextAt9942(), CheckAsync = ScanServersAsync });
// The fix reads the pending output lines, runs them as commands and always reports true;
// FixButton_Click then reruns the check to learn the real state.
checks.Add(new DiagnosticCheck(){ Title = StringTable.TextAt9956(), CheckAsync = CheckHostsAsync, FixAsync = static async check => { List<string> lines = await NetworkCheck.GetOutputLinesAsync(); await NetworkCheck.RunCommandsAsync(lines); return true; } });
}
private DiagnosticCheck CreateProbeCheck(string title, Func<Task<CheckResult>> probe, Func<Task<bool>> confirm)
{
// The fix returns the confirm probe's result; false makes FixButton_Click add the fix-failed note
// if the rerun still shows a problem.
return new DiagnosticCheck(){ Title = title, CheckAsync = async check => { CheckResult result = await probe(); ApplyResult(check, result, true); }, FixAsync = async check => { check.Detail = StringTable.ApplyingFixText(); bool fixedOk = await confirm();
return fixedOk; } };
}
private static void ApplyResult(DiagnosticCheck check, CheckResult result, bool canFix)
{
check.State = result.Ok ? CheckState.Passed : CheckState.Failed;
check.Detail = result.Detail;
check.Note = string.Empty;
// A fix is offered only when the probe failed and the caller allows fixing.
check.CanFix = !result.Ok & canFix;
}
private async Task ScanHostGroupsAsync(DiagnosticCheck check)
{
List<HostGroup> groups;
try
{
// Cancellation is rethrown so the whole run stops; any other error marks only this check Failed.
groups = await context.Api.GetHostGroupsAsync(context.AccessToken, cancellation.Token);
}catch(OperationCanceledException){
throw;
}catch(Exception ex)
{
FileLogger.LogWarning(StringTable.LoadCachedString761(), StringTable.HostGroupsFailedLog(), ex.GetType().Name, null);
check.State = CheckState.Failed;
check.Detail = StringTable.HostGroupsFailedText();
return;
}
hostGroups = groups;
// With no groups, or groups that hold no hosts, there is nothing to ping, so the check is Skipped
// rather than Passed.
if (groups.Count == 0 || groups.All(static group => group.Hosts.Count == 0))
{
check.State = CheckState.Skipped;
check.Detail = StringTable.NoHostGroupsText();
return;
}
// Progress assumes 25 probe steps: each callback maps done to done*100/25, so done = 10 shows 40%.
check.Detail = StringTable.HostProbePrefix() + ToPersianDigits(25L) + StringTable.HostProbeSuffix();
check.Progress = 0.0;
List<HostGroupResult> results = await NetworkCheck.ProbeHostGroupsAsync(groups, (int done, IReadOnlyList<HostGroupResult> partial) => { check.Progress = done * 100.0 / 25.0; check.Detail = FormatHostGroups(partial, StringTable.LoadString5225() + ToPersianDigits(done) + StringTable.ProgressSeparator() + ToPersianDigits(25L) + StringTable.LoadString5199()); }, cancellation.Token);
check.Progress = null;
check.Detail = FormatHostGroups(results, string.Empty);
// Any group with loss turns the check into a Warning, and the note lists those group names.
List<HostGroupResult> lossy = results.Where(static group => group.HasLoss).ToList();
if (lossy.Count == 0)
{
check.State = CheckState.Passed;
check.Note = string.Empty;
}else{
check.State = CheckState.Warning;
check.Note = string.Join(StringTable.TextAt9960(), lossy.Select(static group => StringTable.GroupNamePrefix() + group.Name + StringTable.GroupNameSuffix()));
}
}
private static string FormatHostGroups(IReadOnlyList<HostGroupResult> groups, string prefix)
{
// Flattens the hosts of all groups into one line each, so group names do not appear in the detail.
IEnumerable<string> lines = groups.SelectMany(static group => group.Hosts).Select(FormatHostLine);
return prefix + string.Join(StringTable.TextAt9960(), lines);
}
private static string FormatHostLine(HostStat host)
{
System.Text.StringBuilder text = new System.Text.StringBuilder();
text.Append(host.Label).Append(StringTable.TextAt13138()).Append(ToPersianDigits(host.Received)).Append('/').Append(ToPersianDigits(host.Sent)).Append(StringTable.ReceivedSuffix());
double loss = host.Sent > 0 ? host.Lost * 100d / host.Sent : 0d;
text.Append(StringTable.LossPrefix()).Append(ToPersianDigits((long)Math.Round(loss))).Append('٪');
long? average = host.AverageMs;
if (average.HasValue)
{
text.Append(StringTable.AveragePrefix()).Append(ToPersianDigits(average.GetValueOrDefault())).Append(StringTable.MillisecondsSuffix());
}
return StringTable.LinePrefix() + text.ToString() + StringTable.LineSuffix();
}
private static string FormatServers(IReadOnlyList<ServerStats> servers)
{
// An empty list gets its own fixed text instead of an empty header.
if (servers.Count == 0)
{
return StringTable.TextAt9961();
}
IEnumerable<string> lines = servers.Select(FormatServerLine);
return StringTable.TextAt10066() + string.Join(StringTable.TextAt9960(), lines);
}
private static string FormatServerLine(ServerStats server)
{
System.Text.StringBuilder text = new System.Text.StringBuilder(StringTable.ServerLabelPrefix() + server.Label + StringTable.ServerLabelSuffix()).Append(StringTable.TextAt13138());
// A server that answered none of at least 8 sends is shown as unreachable; with fewer sends the
// counts are still printed.
if (server.Received == 0 && server.Sent >= 8)
{
text.Append(StringTable.UnreachableText());
}
else
{
text.Append(ToPersianDigits(server.Received)).Append('/').Append(ToPersianDigits(server.Sent)).Append(StringTable.ReceivedSuffix()).Append(StringTable.LossPrefix()).Append(ToPersianDigits((long)Math.Round(server.LossPercent))).Append('٪');
long? average = server.AverageMs;
if (average.HasValue)
{
text.Append(StringTable.AveragePrefix()).Append(ToPersianDigits(average.GetValueOrDefault())).Append(StringTable.MillisecondsSuffix());
}
}
return StringTable.LinePrefix() + text.ToString() + StringTable.LineSuffix();
}
/// <summary>
/// Loss comes from Sent and Received: 8 sent and 6 received gives 25%. The average is TotalMs
/// divided by Received, or null when nothing came back.
/// </summary>
private static ServerStats ToServerStats(EndpointStat endpoint) => new ServerStats { Label = endpoint.Label, Sent = endpoint.Sent, Received = endpoint.Received, LossPercent = endpoint.Sent > 0 ? (endpoint.Sent - endpoint.Received) * 100d / endpoint.Sent : 0d, AverageMs = endpoint.Received > 0 ? endpoint.TotalMs / endpoint.Received : null };
private async Task ScanServersAsync(DiagnosticCheck check)
{
// The servers known to the context come first. The API is asked only when that list is empty, and
// a failed request leaves the list empty without failing the check.
List<RouteEntry> servers = context.GetServers().ToList();
if (servers.Count == 0)
{
try
{
servers = await context.Api.GetServersAsync(context.AccessToken, cancellation.Token);
}catch(OperationCanceledException){
throw;
}catch(Exception ex)
{
FileLogger.LogWarning(StringTable.LoadCachedString761(), StringTable.ServersFailedLog(), ex.GetType().Name, null);
}
}
// Reuses the groups cached by the host-group check and falls back to an empty list if a fresh
// fetch fails.
List<HostGroup> groups = hostGroups;
if (groups == null)
{
try
{
groups = await context.Api.GetHostGroupsAsync(context.AccessToken, cancellation.Token);
}catch(OperationCanceledException){
throw;
}catch(Exception ex)
{
FileLogger.LogWarning(StringTable.LoadCachedString761(), StringTable.HostGroupsFailedLog(), ex.GetType().Name, null);
groups = new List<HostGroup>();
}
}
check.Detail = StringTable.ServerProbeText();
check.Progress = 0.0;
// The ping phase fills 0–50% of the bar at done*50/8 (done = 4 gives 25%), and the route phase
// then starts at 50.
List<ServerStats> stats = (await NetworkCheck.ProbeHostGroupsAsync(groups, (int done, IReadOnlyList<EndpointStat> partial) => { check.Progress = done * 50.0 / 8.0; check.Detail = StringTable.ServerProgressPrefix() + FormatServers(partial.Select(ToServerStats).ToList()); }, cancellation.Token)).Select(ToServerStats).ToList();
List<ServerStats> responding = stats.Where(static server => server.Received > 0).ToList();
// Only servers that answered at least once count toward maxLoss, so fully silent servers do not
// read as 100% loss.
double maxLoss = responding.Count != 0 ? responding.Max(static server => server.LossPercent) : 0d;
string summary = FormatServers(stats);
ProbeOutcome? outcome = null;
string skipReason = null;
// The route test is skipped while connected or when the installation check warned; outcome then
// stays null and the skipped text shows skipReason.
if (context.IsConnected())
{
skipReason = StringTable.ConnectedReason();
}
else if (installationCheck != null && installationCheck.State == CheckState.Warning)
{
skipReason = StringTable.InstallationWarningReason();
}
else
{
check.Progress = 50.0;
check.Detail = summary + StringTable.RouteCheckText();
try
{
// WaitAsync gives up after 75 seconds and throws TimeoutException, which becomes TimedOut.
// Cancellation throws OperationCanceledException, which propagates. Only Reachable and Unreachable
// map to an outcome.
RouteProbeOutcome route = await NetworkCheck.RouteServersAsync(context.Api, context.AccessToken, servers).WaitAsync(TimeSpan.FromSeconds(75.0), cancellation.Token);
outcome = route switch { RouteProbeOutcome.Reachable => ProbeOutcome.Reachable, RouteProbeOutcome.Unreachable => ProbeOutcome.Blocked, _ => null };
if (route == RouteProbeOutcome.WireSockUnavailable) skipReason = StringTable.InstallationWarningReason();
}catch(TimeoutException)
{
FileLogger.LogWarning(StringTable.LoadCachedString761(), StringTable.RouteTimeoutLog(), null, null);
outcome = ProbeOutcome.TimedOut;
}
}
check.Progress = null;
string outcomeText;
switch (outcome)
{
case ProbeOutcome.Reachable:
outcomeText = StringTable.ReachableOutcomeText();
break;
case ProbeOutcome.Restricted:
outcomeText = StringTable.RestrictedOutcomeText();
break;
case ProbeOutcome.Blocked:
outcomeText = StringTable.BlockedOutcomeText();
break;
case ProbeOutcome.Degraded:
outcomeText = StringTable.DegradedOutcomeText();
break;
case ProbeOutcome.TimedOut:
outcomeText = StringTable.TimedOutOutcomeText();
break;
default:
outcomeText = StringTable.SkippedOutcomePrefix() + skipReason;
break;
}
check.Detail = summary + StringTable.TextAt9960() + outcomeText;
// A responding server with any loss counts as loss. For example, a worst loss of 30% gives Failed,
// while 10% gives Warning.
bool hasLoss = responding.Count > 0 && maxLoss > 0.0;
bool noneResponding = stats.Count > 0 && responding.Count == 0;
if (outcome == ProbeOutcome.Reachable)
{
if (hasLoss)
{
check.State = maxLoss >= 25.0 ? CheckState.Failed : CheckState.Warning;
check.Note = StringTable.ReachableLossNote();
}
else
{
check.State = CheckState.Passed;
check.Note = string.Empty;
}
}
else if (outcome == ProbeOutcome.Restricted)
{
check.State = CheckState.Warning;
if (noneResponding || stats.Count == 0)
{
check.Note = StringTable.RestrictedNoResponseNote();
}else if (hasLoss)
{
check.Note = StringTable.RestrictedLossNote();
}else{
check.Note = StringTable.RestrictedNote();
}
}
else if (outcome is ProbeOutcome.Blocked or ProbeOutcome.Degraded or ProbeOutcome.TimedOut)
{
check.State = outcome == ProbeOutcome.Blocked ? CheckState.Failed : CheckState.Warning;
check.Note = hasLoss ? StringTable.LossNote() : string.Empty;
}
else if (hasLoss)
{
check.State = maxLoss >= 25.0 ? CheckState.Failed : CheckState.Warning;
check.Note = StringTable.LossNote();
}else{
// With no route outcome and no loss, the check passes only if some server answered; otherwise it
// is Skipped.
check.State = responding.Count > 0 ? CheckState.Passed : CheckState.Skipped;
check.Note = string.Empty;
}
if (noneResponding && outcome == ProbeOutcome.Reachable)
{
check.Note = string.Empty;
}
}
private async Task CheckHostsAsync(DiagnosticCheck check)
{
try
{
// No pending lines means nothing to apply. Otherwise the check fails with CanFix set, so the fix
// button runs those lines.
if ((await NetworkCheck.GetOutputLinesAsync()).Count == 0)
{
check.State = CheckState.Passed;
check.Detail = StringTable.NoPendingEntriesText();
check.CanFix = false;
return;
}
check.State = CheckState.Failed;
check.Detail = StringTable.PendingEntriesText();
check.CanFix = true;
}
catch(Exception ex)
{
FileLogger.LogWarning(StringTable.LoadCachedString761(), StringTable.EntriesCheckFailedLog(), ex.GetType().Name, null);
check.State = CheckState.Failed;
check.Detail = StringTable.EntriesCheckFailedText();
}
}
private async Task SaveCompletionAsync()
{
// Saves only when this version is not yet recorded. Save errors are swallowed, and hasCompleted is
// already set before this call.
if (context.Settings.DiagnosticsCompletedVersion == StringTable.DiagnosticsVersion())
return;
context.Settings.DiagnosticsCompletedVersion = StringTable.DiagnosticsVersion();
try
{
await SettingsStore.SaveAsync(context.Settings);
}catch{}
}
private async void Window_Loaded(object sender, RoutedEventArgs e)
{
await RunAllAsync();
}
private async Task RunAllAsync()
{
// Blocks a second run while a run or a fix is in progress, because both share the checks and the
// buttons.
if (isBusy)
{
return;
}
isBusy = true;
RerunButton.IsEnabled = false;
CloseButton.IsEnabled = false;
SummaryText.Text = string.Empty;
// Rebuilding the list resets every check's state, detail and fix flag for the new run.
CreateChecks();
try
{
foreach (DiagnosticCheck check in checks)
{
await RunCheckAsync(check);
}
// Set only after every check has been awaited, which is what lets a required window close.
hasCompleted = true;
await SaveCompletionAsync();
}catch(OperationCanceledException){
// Cancellation comes from closing the window, so it returns without updating the summary or the
// buttons.
return;
}finally{
isBusy = false;
}
UpdateSummary();
RerunButton.IsEnabled = true;
CloseButton.IsEnabled = true;
}
private async Task RunCheckAsync(DiagnosticCheck check)
{
// Resets the check before it runs. Any error other than cancellation marks it Failed and clears
// its progress, so the rest of the run continues.
check.State = CheckState.Running;
check.Detail = StringTable.CheckingText();
check.Note = string.Empty;
check.CanFix = false;
try
{
await check.CheckAsync(check);
}catch(OperationCanceledException){throw;}catch(Exception ex)
{
FileLogger.LogWarning(StringTable.LoadCachedString761(), StringTable.CheckErrorLog(), check.Title + StringTable.TextAt13138() + ex.GetType().Name, null);
check.Progress = null;
check.State = CheckState.Failed;
check.Detail = StringTable.CheckErrorText();
}
}
/// <summary>
/// Returns null when the fix is blocked while connected or the user declines, meaning nothing was
/// tried; otherwise it returns whether the install succeeded.
/// </summary>
private async Task<bool?> ConfirmFixAsync(DiagnosticCheck check)
{
if (context.IsConnected())
{
MessageBoxHelper.Show(StringTable.FixBlockedText(),
StringTable.CaptionText(),
MessageBoxButton.OK,
MessageBoxImage.Information,
null);
return null;
}
if (MessageBoxHelper.Show(StringTable.ConfirmFixText(),
StringTable.CaptionText(),
MessageBoxButton.YesNo,
MessageBoxImage.Question,
null) != MessageBoxResult.Yes)
{
return null;
}
check.Detail = StringTable.FixingText();
bool installed = await NetworkCheck.IsInstallSuccessfulAsync();
return installed;
}
private async void FixButton_Click(object sender, RoutedEventArgs e)
{
// The clicked button's Tag carries the check it belongs to. Clicks are ignored during a run or
// another fix.
if (isBusy || !(sender is FrameworkElement element) || !(element.Tag is DiagnosticCheck check) || check.FixAsync == null)
{
return;
}
isBusy = true;
RerunButton.IsEnabled = false;
CloseButton.IsEnabled = false;
check.FixBusy = true;
try
{
bool? fixResult = await check.FixAsync(check);
// Reruns the check so its state reflects the system after the fix, not the fix's own return value.
await RunCheckAsync(check);
if (fixResult == false && (check.State is CheckState.Warning or CheckState.Failed))
{
check.Note = StringTable.FixFailedNote();
}
}catch(OperationCanceledException){
return;
}catch(Exception ex)
{
FileLogger.LogWarning(StringTable.LoadCachedString761(), StringTable.FixErrorLog(), check.Title + StringTable.TextAt13138() + ex.GetType().Name, null);
check.Note = StringTable.FixErrorNote();
}finally{
check.FixBusy = false;
isBusy = false;
}
UpdateSummary();
RerunButton.IsEnabled = true;
// A required window can close only once a full run has completed.
CloseButton.IsEnabled = hasCompleted || !isRequired;
}
private async void RerunButton_Click(object sender, RoutedEventArgs e)
{
await RunAllAsync();
}
private void CloseButton_Click(object sender, RoutedEventArgs e)
{
Close();
}
private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
if (e.ButtonState != MouseButtonState.Pressed)
{
return;
}
// Any exception from DragMove is swallowed.
try
{DragMove();}catch{}}
protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
// A required window stays open until a full run has completed.
if (isRequired && !hasCompleted) {
e.Cancel = true;
return;
}
// Cancels the shared token so any in-flight probe or API call stops after the window is gone.
cancellation.Cancel();
base.OnClosing(e);
}
private void UpdateSummary()
{
// Only Warning and Failed count as problems; Skipped checks do not.
int problems = checks.Count(static check => check.State is CheckState.Warning or CheckState.Failed);
SummaryText.Foreground = problems == 0 ? ThemeBrushes.Success : ThemeBrushes.Warning;
SummaryText.Text = problems == 0
? StringTable.TextAt10163()
: ToPersianDigits(problems) + StringTable.TextAt10119();
}
/// <summary>
/// Formats the number with the invariant culture, then swaps each ASCII digit for the Unicode
/// character at 1776 (U+06F0) plus its value. Other characters, such as a minus sign, are copied
/// unchanged, so -25 becomes "-۲۵".
/// </summary>
internal static string ToPersianDigits(long value)
{
string af = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
System.Text.StringBuilder ab = new System.Text.StringBuilder(af.Length);
string ac = af;
int ad = 0;
while (ad < ac.Length) {
char ae = ac[ad];
ab.Append(ae >= '0' && ae <= '9' ? (char)(1776 + (ae - '0')) : ae);
ad++;
}
return ab.ToString();
}
}
}
