/*
 * Builds and runs the per-game region latency check in the analyzer view. ShowGame turns a game's
 * ping targets, or a built-in fallback list picked by matching the game's name and slug, into one
 * checkbox row per region and keeps those checkboxes in FilterCheckBoxes. UpdatePingButton and the
 * select-all handler keep the ping button and the select-all box in step with those checkboxes,
 * using isPcBoostApplied as a guard so that their changes to each other don't bounce back and
 * forth. The ping handler collects the endpoints of the checked regions, pings them all at once,
 * and shows one result card per region, best region first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using ApiModels;
using App.Applications;
using Resources;
namespace Nordevio.Client;
public partial class MainWindow : Window
{
/// <summary>
/// Guard flag that is true while code sets checkbox states itself. While it is set, the select-all
/// handler returns at once and UpdatePingButton leaves the select-all box alone, so neither handler
/// undoes what the other just did.
/// </summary>
private bool isPcBoostApplied;
private void ShowGame(GameInfo game)
{
// The region list is stored before the rows are built because the subtitle count, the rows and the
// later ping all read PendingRequests.
PendingRequests = GetRegionsForGame(game);
// The old checkboxes are dropped here, so any selection from a previous game is lost and the ping
// button starts with nothing checked.
FilterCheckBoxes.Clear();
// Resetting select-all raises its Changed event. The guard makes that handler return, so it
// doesn't walk a checkbox list that is being rebuilt.
isPcBoostApplied = true;
AnalyzerGameSelectAllCheckBox.IsChecked = false;
isPcBoostApplied = false;
AnalyzerGameRegionsPanel.Children.Clear();
AnalyzerGameRegionsTitle.Text = game.Name;
AnalyzerHomeChangeGameButton.Visibility = Visibility.Visible;
// The plural suffix is added for every count except 1: for example 1 gives no suffix, while 0 or 3
// get one. With 0, the branch below overwrites this text anyway.
AnalyzerGameRegionsSubtitle.Text=$"{PendingRequests.Count}{StringTable.LoadCachedString804()}{(PendingRequests.Count==1?string.Empty:StringTable.PluralSuffix())}";
AnalyzerSelectedGameImage.Source = game.IconImage;
// The button starts disabled because no region is checked yet. It is only enabled again through
// UpdatePingButton once a checkbox is ticked.
AnalyzerGamePingButton.IsEnabled = false;
AnalyzerGamePingButton.Content = StringTable.TextAt10512();
// With no regions, a single info card replaces the rows and no checkboxes are created, so the ping
// button can't be enabled for this game.
if (PendingRequests.Count == 0)
{
AnalyzerGameRegionsSubtitle.Text = StringTable.LoadCachedString805();
AnalyzerGameRegionsPanel.Children.Add(BuildInfoCard(StringTable.LoadCachedString806(), StringTable.LoadCachedString807()));
AnalyzerGameTargetText.Text = StringTable.LoadCachedString808();
}
else
{
foreach (var region in PendingRequests)
{
// Each row is a three-column grid of 48 px, 230 px and the remaining width. The checkbox gets no
// column setting, so it stays in column 0, with the name in column 1 and the endpoint list in
// column 2.
var row = new System.Windows.Controls.Grid
{
MinHeight = 56,
Margin = new Thickness(0,0,0,1),
Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(9, 29, 34))
};
row.ColumnDefinitions.Add(new() { Width = new GridLength(48) });
row.ColumnDefinitions.Add(new(){Width = new GridLength(230)});
row.ColumnDefinitions.Add(new() { Width = new GridLength(1, GridUnitType.Star) });
var checkBox = new System.Windows.Controls.CheckBox
{
Width = 18,
Height = 18,
Tag = region,
Style = (Style)FindResource(StringTable.CheckBoxStyleKey()),
VerticalAlignment = VerticalAlignment.Center,
HorizontalAlignment = System.Windows.HorizontalAlignment.Center
};
// Both Checked and Unchecked go to the same handler, which recounts every box rather than tracking
// changes one at a time.
checkBox.Checked += UpdatePingButton;
checkBox.Unchecked += UpdatePingButton;
FilterCheckBoxes.Add(checkBox);
var nameText = new System.Windows.Controls.TextBlock
{
Text = region.Name,
Foreground = System.Windows.Media.Brushes.White,
FontWeight=FontWeights.SemiBold,
VerticalAlignment=VerticalAlignment.Center
};
// The endpoint names are joined into one line that is cut off with an ellipsis when too long. The
// same text is set as the tooltip so the full list can still be read.
var endpointNames= string.Join(StringTable.TextAt20504(), region.Endpoints.Select(endpoint=>endpoint.Name));
var endpointsText = new System.Windows.Controls.TextBlock
{
Text = endpointNames,
Foreground = ThemeBrushes.Text,
VerticalAlignment = VerticalAlignment.Center,
TextTrimming = TextTrimming.CharacterEllipsis,
ToolTip = endpointNames
};
System.Windows.Controls.Grid.SetColumn(nameText,1);
System.Windows.Controls.Grid.SetColumn(endpointsText,2);
row.Children.Add(checkBox);
row.Children.Add(nameText);
row.Children.Add(endpointsText);
AnalyzerGameRegionsPanel.Children.Add(row);
}
AnalyzerGameTargetText.Text = StringTable.LoadCachedString809();
}
AnalyzerGameHomePanel.Visibility=Visibility.Collapsed;
AnalyzerGameRegionPage.Visibility=Visibility.Visible;
}
/// <summary>
/// Recounts the checked boxes and sets the button from that count. For example, 2 checked boxes
/// give an enabled button whose label is the prefix text, then 2, then the suffix text, while 0
/// gives the disabled default label.
/// </summary>
private void UpdatePingButton(object sender,RoutedEventArgs e)
{
var checkedCount = FilterCheckBoxes.Count(box => box.IsChecked == true);
AnalyzerGamePingButton.IsEnabled = checkedCount>0;
AnalyzerGamePingButton.Content = checkedCount<=0?StringTable.TextAt10512() : $"{StringTable.LoadCachedString810()}{checkedCount}{StringTable.TextAt13058()}";
// Select-all is ticked only when every box is checked. For example, 3 of 3 ticks it and 2 of 3
// clears it. Setting it under the guard stops its Changed handler from then pushing that value
// onto every checkbox.
if (!isPcBoostApplied && FilterCheckBoxes.Count > 0)
{
isPcBoostApplied=true;
AnalyzerGameSelectAllCheckBox.IsChecked = checkedCount == FilterCheckBoxes.Count;
isPcBoostApplied=false;
}
}
/// <summary>
/// Pushes the select-all state onto every region checkbox. An indeterminate (null) state is treated
/// as unchecked.
/// </summary>
private void AnalyzerGameSelectAllCheckBox_Changed(object sender,RoutedEventArgs e)
{
if (isPcBoostApplied)
{
return;
}
// Each IsChecked assignment in the loop fires UpdatePingButton. Because of the guard, those calls
// update the button but don't write back to select-all halfway through the loop.
isPcBoostApplied=true;
var selectAll =AnalyzerGameSelectAllCheckBox.IsChecked==true;
foreach (var checkBox in FilterCheckBoxes)
{
checkBox.IsChecked=selectAll;
}
isPcBoostApplied=false;
// The count and label are worked out again once the guard is cleared, so the button shows the
// final state after all boxes have changed.
var checkedCount = FilterCheckBoxes.Count(box=>box.IsChecked==true);
AnalyzerGamePingButton.IsEnabled = checkedCount>0;
AnalyzerGamePingButton.Content = checkedCount<=0?StringTable.TextAt10512() : $"{StringTable.LoadCachedString810()}{checkedCount}{StringTable.TextAt13058()}";
}
/// <summary>
/// Every checked region's endpoints are flattened into one list through the DelegateCache2
/// delegates. If that list is empty, the handler returns before touching any UI.
/// </summary>
private async void AnalyzerGamePingButton_Click(object sender,RoutedEventArgs e)
{
var endpoints = FilterCheckBoxes.Where(DelegateCache2.Instance.IsCheckBoxCheckedThird).Select(DelegateCache2.Instance.GetCheckBoxTagRegion).Where(DelegateCache2.Instance.HasRegionValue).SelectMany(DelegateCache2.Instance.GetRegionEndpoints).ToList();
if (endpoints.Count == 0)
{
return;
}
// The button is disabled during the run so a second click can't start an overlapping batch. The
// finally block always restores it from the current checkbox state.
AnalyzerGamePingButton.IsEnabled = false;
AnalyzerGamePingButton.Content = "Pinging...";
try
{
// All pings run at the same time and are awaited together. If any of them throws, the await
// rethrows that exception: the results panel is then not cleared and the old cards stay, the
// finally block still runs, and the exception leaves this async void handler.
var results = await System.Threading.Tasks.Task.WhenAll(endpoints.Select(DelegateCache2.Instance.PingEndpointAsync));
AnalyzerGameResultsPanel.Children.Clear();
// Results are grouped by region, and the groups are ordered by the smallest value each group gets
// from GetAverageOrMax, so the region with the best single endpoint comes first.
foreach (var region in results.GroupBy(DelegateCache2.Instance.GetResultRegion).OrderBy(group=>group.Min(DelegateCache2.Instance.GetAverageOrMax)))
{
// Within a region, only the endpoint that comes first when sorted by the second key delegate is
// shown.
var best = region.OrderBy(DelegateCache2.Instance.GetAverageOrMaxAlt).First();
// When the best endpoint has an average, the card shows its name, the milliseconds and the packet
// loss with one decimal place. When it has none, the card shows a fixed fallback text.
AnalyzerGameResultsPanel.Children.Add(BuildInfoCard(region.Key, best.Stats.AverageMs is long ms ? $"{best.Endpoint.Name}: {ms}{StringTable.TextAt12666()}, {best.Stats.PacketLossPercent.ToString(StringTable.OneDecimalFormat())}{StringTable.TextAt12669()} loss" : StringTable.TextAt17060()));
}
AnalyzerGameEmptyResultText.Text = "No region answered.";
// The no-answer card is shown only when none of the results passes HasAverageMs. One answering
// endpoint anywhere is enough to hide it.
AnalyzerGameEmptyResultCard.Visibility = results.Any(DelegateCache2.Instance.HasAverageMs) ? Visibility.Collapsed : Visibility.Visible;
// pcBoostCatalog may be null. The null-conditional then gives a null image source and a null name
// text rather than throwing.
AnalyzerLastGameImage.Source = pcBoostCatalog?.IconImage;
AnalyzerLastGameNameText.Text = pcBoostCatalog?.Name;
AnalyzerGameLastRunText.Text = "Last run " + DateTime.Now.ToString(StringTable.LoadCachedString783());
ShowGameHomePanel();
}
finally
{
// Runs on both success and failure, passing on the click's own sender and args, to re-enable the
// button and rewrite its label from however many boxes are still checked.
UpdatePingButton(sender, e);
}
}
/// <summary>
/// Builds the rounded card used both for the no-regions notice and for each region's result: a
/// white semibold title above a wrapping body in the muted theme brush.
/// </summary>
private System.Windows.Controls.Border BuildInfoCard(string title,string body)
{
var panel = new System.Windows.Controls.StackPanel();
panel.Children.Add(new System.Windows.Controls.TextBlock
{
Text=title,
Foreground=System.Windows.Media.Brushes.White,
FontWeight=FontWeights.SemiBold
});
panel.Children.Add(new System.Windows.Controls.TextBlock
{
Text=body,
Margin=new Thickness(0,5,0,0),
Foreground=ThemeBrushes.Muted,
TextWrapping=TextWrapping.Wrap
});
return new System.Windows.Controls.Border
{
Margin=new Thickness(6),
Padding=new Thickness(16),
Background=new SolidColorBrush(System.Windows.Media.Color.FromRgb(9,23,28)),
CornerRadius=new CornerRadius(8),
Child=panel
};
}
/// <summary>
/// Returns the game's own ping targets grouped into regions when any remain after filtering. Only
/// if none remain does it fall back to the built-in tables below.
/// </summary>
private static List<AnalyzerCheckBox> GetRegionsForGame(GameInfo game)
{
// A null PingTargets is treated as an empty list. Region keys are grouped, and region names
// sorted, ignoring case, so two spellings of a region that differ only in case become one row.
var regions = (game.PingTargets ?? new List<ServerInfo>()).Where(DelegateCache2.Instance.HasHost).Select(DelegateCache2.Instance.BuildEndpointFromHost).GroupBy(DelegateCache2.Instance.GetRegion,StringComparer.OrdinalIgnoreCase).Select(DelegateCache2.Instance.BuildRegionGroup).OrderBy(DelegateCache2.Instance.GetRegionName,StringComparer.OrdinalIgnoreCase).ToList();
if (regions.Count>0)
{
return regions;
}
string key=(game.Name+StringTable.TextAt7070()+game.Slug).ToLowerInvariant();
if (key.Contains(StringTable.LoadCachedString811()))
{
// Fixed table with per-endpoint hosts. Some endpoints pass a port of 27015 and others use the
// four-argument constructor with no port.
return new List<AnalyzerCheckBox>
{
new(StringTable.LoadCachedString812(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString812(),StringTable.LoadCachedString813(),StringTable.LoadCachedString814(),StringTable.LoadCachedString815(),27015)
}),
new(StringTable.LoadCachedString816(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString816(),StringTable.LoadCachedString817(),StringTable.LoadCachedString818(),StringTable.LoadCachedString815(),27015),
new(StringTable.LoadCachedString816(),StringTable.LoadCachedString819(),StringTable.LoadCachedString820(),StringTable.LoadCachedString821()),
new(StringTable.LoadCachedString816(),StringTable.LoadCachedString822(),StringTable.LoadCachedString823(),StringTable.LoadCachedString815(),27015)
}),
new(StringTable.LoadCachedString824(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString825(),StringTable.LoadCachedString826(),StringTable.LoadCachedString821()),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString827(),StringTable.LoadCachedString828(),StringTable.LoadCachedString815(),27015),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString829(),StringTable.LoadCachedString830(),StringTable.LoadCachedString821()),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString831(),StringTable.LoadCachedString832(),StringTable.LoadCachedString821()),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString833(),StringTable.LoadCachedString834(),StringTable.LoadCachedString815(),27015)
}),
new(StringTable.LoadCachedString835(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString835(),StringTable.LoadCachedString836(),StringTable.LoadCachedString837(),StringTable.LoadCachedString815(),27015),
new(StringTable.LoadCachedString835(),StringTable.LoadCachedString838(),StringTable.LoadCachedString839(),StringTable.LoadCachedString815(),27015),
new(StringTable.LoadCachedString835(),StringTable.LoadCachedString840(),StringTable.LoadCachedString841(),StringTable.LoadCachedString815(),27015)
}),
new(StringTable.LoadCachedString842(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString842(),StringTable.LoadCachedString843(),StringTable.LoadCachedString844(),StringTable.LoadCachedString821())
}),
new(StringTable.LoadCachedString845(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString845(),StringTable.LoadCachedString846(),StringTable.LoadCachedString847(),StringTable.LoadCachedString815(),27015),
new(StringTable.LoadCachedString845(),StringTable.LoadCachedString848(),StringTable.LoadCachedString849(),StringTable.LoadCachedString821())
})
};
}
// Any one of three needles selects this smaller table. It reuses region, name and host strings
// from the table above.
if (key.Contains(StringTable.LoadCachedString850())||key.Contains(StringTable.LoadCachedString851())||key.Contains(StringTable.LoadCachedString852()))
{
return new List<AnalyzerCheckBox>
{
new(StringTable.LoadCachedString824(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString825(),StringTable.LoadCachedString826(),StringTable.LoadCachedString821()),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString827(),StringTable.LoadCachedString828(),StringTable.LoadCachedString815(),27015),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString829(),StringTable.LoadCachedString830(),StringTable.LoadCachedString821()),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString831(),StringTable.LoadCachedString832(),StringTable.LoadCachedString821())
}),
new(StringTable.LoadCachedString816(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString816(),StringTable.LoadCachedString817(),StringTable.LoadCachedString818(),StringTable.LoadCachedString815(),27015),
new(StringTable.LoadCachedString816(),StringTable.LoadCachedString819(),StringTable.LoadCachedString820(),StringTable.LoadCachedString821())
}),
new(StringTable.LoadCachedString835(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString835(),StringTable.LoadCachedString836(),StringTable.LoadCachedString837(),StringTable.LoadCachedString815(),27015),
new(StringTable.LoadCachedString835(),StringTable.LoadCachedString838(),StringTable.LoadCachedString839(),StringTable.LoadCachedString815(),27015)
}),
new(StringTable.LoadCachedString842(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString842(),StringTable.LoadCachedString843(),StringTable.LoadCachedString844(),StringTable.LoadCachedString821())
}),
new(StringTable.LoadCachedString845(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString845(),StringTable.LoadCachedString846(),StringTable.LoadCachedString847(),StringTable.LoadCachedString815(),27015)
})
};
}
// In this table each region has exactly one endpoint, and all three share the same fourth
// argument.
if (key.Contains(StringTable.LoadCachedString853()))
{
return new List<AnalyzerCheckBox>
{
new(StringTable.LoadCachedString854(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString854(),StringTable.LoadCachedString854(),StringTable.LoadCachedString855(),StringTable.LoadCachedString856())
}),
new(StringTable.LoadCachedString816(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString816(),StringTable.LoadCachedString817(),StringTable.LoadCachedString857(),StringTable.LoadCachedString856())
}),
new(StringTable.LoadCachedString824(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString825(),StringTable.LoadCachedString858(),StringTable.LoadCachedString856())
})
};
}
// Most endpoints in this table pass port 443. The first two use the four-argument form with a
// different fourth argument.
if (key.Contains(StringTable.LoadCachedString859()))
{
return new List<AnalyzerCheckBox>
{
new(StringTable.LoadCachedString860(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString860(),StringTable.LoadCachedString817(),StringTable.LoadCachedString861(),StringTable.LoadCachedString862()),
new(StringTable.LoadCachedString860(),StringTable.LoadCachedString863(),StringTable.LoadCachedString864(),StringTable.LoadCachedString862()),
new(StringTable.LoadCachedString860(),StringTable.LoadCachedString819(),StringTable.LoadCachedString865(),StringTable.LoadCachedString866(),443),
new(StringTable.LoadCachedString860(),StringTable.LoadCachedString822(),StringTable.LoadCachedString867(),StringTable.LoadCachedString866(),443),
new(StringTable.LoadCachedString860(),StringTable.LoadCachedString843(),StringTable.LoadCachedString868(),StringTable.LoadCachedString866(),443)
}),
new(StringTable.LoadCachedString824(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString827(),StringTable.LoadCachedString869(),StringTable.LoadCachedString870(),443),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString833(),StringTable.LoadCachedString871(),StringTable.LoadCachedString870(),443),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString872(),StringTable.LoadCachedString873(),StringTable.LoadCachedString870(),443),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString831(),StringTable.LoadCachedString874(),StringTable.LoadCachedString870(),443),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString875(),StringTable.LoadCachedString876(),StringTable.LoadCachedString870(),443)
}),
new(StringTable.LoadCachedString877(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString877(),StringTable.LoadCachedString878(),StringTable.LoadCachedString879(),StringTable.LoadCachedString870(),443),
new(StringTable.LoadCachedString877(),StringTable.LoadCachedString880(),StringTable.LoadCachedString881(),StringTable.LoadCachedString870(),443)
}),
new(StringTable.LoadCachedString835(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString835(),StringTable.LoadCachedString882(),StringTable.LoadCachedString883(),StringTable.LoadCachedString870(),443),
new(StringTable.LoadCachedString835(),StringTable.LoadCachedString884(),StringTable.LoadCachedString885(),StringTable.LoadCachedString870(),443)
}),
new(StringTable.LoadCachedString845(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString845(),StringTable.LoadCachedString846(),StringTable.LoadCachedString886(),StringTable.LoadCachedString870(),443)
})
};
}
// Two regions with three and two endpoints. Each region's endpoints share their own fourth
// argument.
if (key.Contains(StringTable.LoadCachedString887())||key.Contains(StringTable.LoadCachedString888()))
{
return new List<AnalyzerCheckBox>
{
new(StringTable.LoadCachedString824(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString889(),StringTable.LoadCachedString890(),StringTable.LoadCachedString891()),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString892(),StringTable.LoadCachedString893(),StringTable.LoadCachedString891()),
new(StringTable.LoadCachedString824(),StringTable.LoadCachedString894(),StringTable.LoadCachedString895(),StringTable.LoadCachedString891())
}),
new(StringTable.LoadCachedString835(),new List<ServerEndpoint>
{
new(StringTable.LoadCachedString835(),StringTable.LoadCachedString896(),StringTable.LoadCachedString897(),StringTable.LoadCachedString898()),
new(StringTable.LoadCachedString835(),StringTable.LoadCachedString884(),StringTable.LoadCachedString899(),StringTable.LoadCachedString898())
})
};
}
// From here on, the tables are built through CreateRegionGroups, which gives every endpoint in the
// table the same provider string.
if (key.Contains(StringTable.LoadCachedString900()) || key.Contains(StringTable.LoadCachedString901()))
{
return CreateRegionGroups(StringTable.LoadCachedString902(), new[]{(StringTable.LoadCachedString835(),StringTable.LoadCachedString882(),StringTable.LoadCachedString883()),(StringTable.LoadCachedString835(),StringTable.LoadCachedString903(),StringTable.LoadCachedString904()),(StringTable.LoadCachedString835(),StringTable.LoadCachedString884(),StringTable.LoadCachedString885()),(StringTable.LoadCachedString835(),StringTable.LoadCachedString905(),StringTable.LoadCachedString906()),(StringTable.LoadCachedString824(),StringTable.LoadCachedString833(),StringTable.LoadCachedString871()),(StringTable.LoadCachedString824(),StringTable.LoadCachedString827(),StringTable.LoadCachedString869()),(StringTable.LoadCachedString824(),StringTable.LoadCachedString872(),StringTable.LoadCachedString873()),(StringTable.LoadCachedString907(),StringTable.LoadCachedString878(),StringTable.LoadCachedString879()),(StringTable.LoadCachedString816(),StringTable.LoadCachedString819(),StringTable.LoadCachedString865()),(StringTable.LoadCachedString816(),StringTable.LoadCachedString908(),StringTable.LoadCachedString909()),(StringTable.LoadCachedString816(),StringTable.LoadCachedString817(),StringTable.LoadCachedString910()),(StringTable.LoadCachedString842(),StringTable.LoadCachedString843(),StringTable.LoadCachedString868()),(StringTable.LoadCachedString845(),StringTable.LoadCachedString846(),StringTable.LoadCachedString886())});
}
if (key.Contains(StringTable.LoadCachedString911())||key.Contains(StringTable.LoadCachedString912())||key.Contains(StringTable.LoadCachedString913()))
{
return CreateRegionGroups(StringTable.LoadCachedString914(), new[]{(StringTable.LoadCachedString835(),StringTable.LoadCachedString915(),StringTable.LoadCachedString883()),(StringTable.LoadCachedString835(),StringTable.LoadCachedString916(),StringTable.LoadCachedString904()),(StringTable.LoadCachedString835(),StringTable.LoadCachedString917(),StringTable.LoadCachedString885()),(StringTable.LoadCachedString824(),StringTable.LoadCachedString827(),StringTable.LoadCachedString869()),(StringTable.LoadCachedString824(),StringTable.LoadCachedString833(),StringTable.LoadCachedString871()),(StringTable.LoadCachedString824(),StringTable.LoadCachedString918(),StringTable.LoadCachedString919()),(StringTable.LoadCachedString907(),StringTable.LoadCachedString878(),StringTable.LoadCachedString879()),(StringTable.LoadCachedString812(),StringTable.LoadCachedString920(),StringTable.LoadCachedString921()),(StringTable.LoadCachedString816(),StringTable.LoadCachedString819(),StringTable.LoadCachedString865()),(StringTable.LoadCachedString816(),StringTable.LoadCachedString822(),StringTable.LoadCachedString867()),(StringTable.LoadCachedString816(),StringTable.LoadCachedString817(),StringTable.LoadCachedString910()),(StringTable.LoadCachedString842(),StringTable.LoadCachedString843(),StringTable.LoadCachedString868()),(StringTable.LoadCachedString845(),StringTable.LoadCachedString846(),StringTable.LoadCachedString886())});
}
// The last few matches differ only in the provider string. They all use the same default target
// list.
if (key.Contains(StringTable.LoadCachedString922()))
{
return CreateRegionGroups(StringTable.LoadCachedString923(),DefaultRegionTargets());
}
if (key.Contains(StringTable.LoadCachedString924()))
{
return CreateRegionGroups(StringTable.LoadCachedString925(),DefaultRegionTargets());
}
if (key.Contains(StringTable.LoadCachedString926()) || key.Contains(StringTable.LoadCachedString927()))
{
return CreateRegionGroups(StringTable.LoadCachedString928(),DefaultRegionTargets());
}
if (key.Contains(StringTable.LoadCachedString929()))
{
return CreateRegionGroups(StringTable.LoadCachedString930(),DefaultRegionTargets());
}
// When no needle matches, the result is still non-empty: the default targets with a default
// provider string. So ShowGame's empty-list path is reached only through the earlier branches.
return CreateRegionGroups(StringTable.LoadCachedString866(),DefaultRegionTargets());
}
/// <summary>
/// Makes one endpoint per tuple, all with the given provider, and groups them by region ignoring
/// case. Groups keep the order in which each region first appears, for example (A,x),(B,y),(a,z)
/// gives A with two endpoints, then B. Unlike the PingTargets path, they are not sorted by name.
/// </summary>
private static List<AnalyzerCheckBox> CreateRegionGroups(string provider,IEnumerable<(string Region,string Name,string Host)> targets)=>targets.Select(target=>new ServerEndpoint(target.Region,target.Name,target.Host,provider)).GroupBy(endpoint=>endpoint.Region,StringComparer.OrdinalIgnoreCase).Select(group=>new AnalyzerCheckBox(group.Key,group.ToList())).ToList();
/// <summary>
/// The shared fallback list of tuples. Two tuples share each of the first two region keys and the
/// next-to-last one, so CreateRegionGroups turns the nine tuples into six rows.
/// </summary>
private static IEnumerable<(string Region,string Name,string Host)> DefaultRegionTargets()=>new[]{(StringTable.LoadCachedString835(),StringTable.LoadCachedString882(),StringTable.LoadCachedString883()),(StringTable.LoadCachedString835(),StringTable.LoadCachedString884(),StringTable.LoadCachedString885()),(StringTable.LoadCachedString824(),StringTable.LoadCachedString827(),StringTable.LoadCachedString869()),(StringTable.LoadCachedString824(),StringTable.LoadCachedString833(),StringTable.LoadCachedString871()),(StringTable.LoadCachedString907(),StringTable.LoadCachedString878(),StringTable.LoadCachedString879()),(StringTable.LoadCachedString816(),StringTable.LoadCachedString819(),StringTable.LoadCachedString865()),(StringTable.LoadCachedString816(),StringTable.LoadCachedString817(),StringTable.LoadCachedString910()),(StringTable.LoadCachedString842(),StringTable.LoadCachedString843(),StringTable.LoadCachedString868()),(StringTable.LoadCachedString845(),StringTable.LoadCachedString846(),StringTable.LoadCachedString886())};
/// <summary>
/// Scrolls the results list by the raw wheel delta. For example, an offset of 300 and a delta of
/// 120 give 180, and the ScrollViewer keeps the offset within its scroll range.
/// </summary>
private void AnalyzerGameResultsScroll_PreviewMouseWheel(object sender,MouseWheelEventArgs e)
{
// When the sender is not a ScrollViewer or has nothing to scroll, the event is left unhandled so
// the default wheel handling applies.
if (sender is not System.Windows.Controls.ScrollViewer scrollViewer||scrollViewer.ScrollableHeight<=0)
{
return;
}
scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset-e.Delta);
// Marking the preview event handled stops the default wheel scroll, so the list is moved only once
// per notch.
e.Handled=true;
}
}
