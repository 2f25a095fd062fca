/*
 * Drives the console-sharing screens (hotspot and LAN) and the game connect flow inside the main
 * window. ConnectGameAsync turns a game profile and extra process names into a tunnel connection,
 * then probes paths and fills the connected page. RefreshHotspotAsync and RefreshLanAsync rescan
 * the network and update the device cards, each guarded by its own busy flag so overlapping clicks
 * or timer ticks do not run it twice. The mode buttons set isTunnelHealthy before refreshing, and
 * that flag later decides which status and reachability checks apply. The lobby handlers hand API
 * calls to RunConnection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Models;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
	/// <summary>
	/// Busy flag for RefreshLanAsync: set on entry and cleared in finally, so a second call while a
	/// scan is pending returns at once.
	/// </summary>
	private bool isHotspotMode;

	/// <summary>
	/// Busy flag for RefreshHotspotAsync, used the same way as isHotspotMode.
	/// </summary>
	private bool isSubscribed;

	/// <summary>
	/// Holds the address chosen by FindFreeAddressAsync, kept across LAN refreshes while it still
	/// falls inside the current adapter's subnet.
	/// </summary>
	private string? lastErrorMessage;

	/// <summary>
	/// Server passed to CreateLobbyAsync; while it is null, CreateLobby does nothing.
	/// </summary>
	private GameInfo? serverCatalog;

	private GameInfo? selectedRegions;

	/// <summary>
	/// Returns false without touching the UI unless the Discord engine is selected and
	/// activityDetails is non-blank. It also returns false when no usable process name remains. A
	/// true result covers both a normal connect and the isLanguageChanged case, where the tunnel is
	/// stopped again right away.
	/// </summary>
	private async Task<bool> ConnectGameAsync(GameInfo profile, IEnumerable<string> extraProcesses)
	{
		bool result;
		if (!IsDiscordEngineSelected() || string.IsNullOrWhiteSpace(activityDetails))
		{
			result = false;
		}
		else
		{
			// Merges the profile's processes with the extras, drops blanks and GTA5.exe, and
			// removes duplicates ignoring case. For example, {"a.exe","A.EXE"," ","gta5.exe"}
			// becomes {"a.exe"}.
			List<string> list = (profile?.Processes ?? new List<string>()).Concat(extraProcesses).Where((string p) => !string.IsNullOrWhiteSpace(p)).Where((string p) => !string.Equals(p, "GTA5.exe", StringComparison.OrdinalIgnoreCase))
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.ToList();
			if (list.Count == 0)
			{
				result = false;
			}
			else
			{
				if (profile == null)
				{
					GameInfo game = new GameInfo();
					game.Name = string.Join(StringTable.TextAt20504(), AppEntries.Where((Application2 n) => n.Enabled).Select((Application2 n) => n.Name).Where((string n) => !string.IsNullOrWhiteSpace(n)));
					game.Processes = list;
					profile = game;
				}
				ShowConnectingPage();
				SetConnectProgress(15, StringTable.ConnectStartText(), 1);
				bool connected;
				try
				{
					// Any exception here is logged by type name only and treated like a failed
					// connect, so the home page is shown again.
					connected = await TunnelManager.ConnectAsync(ApiClient, activityDetails, settings, list, null, default(CancellationToken), null, null, 0, null);
				}
				catch (Exception ex)
				{
					FileLogger.LogError(StringTable.TextAt13032(), StringTable.ConnectFailedLogText(), ex.GetType().Name, null);
					connected = false;
				}
				if (connected)
				{
					// When isLanguageChanged is set, a successful connect is torn down at once and
					// the window returns home, yet the method still reports true.
					if (isLanguageChanged)
					{
						await TunnelManager.StopAllAsync(ApiClient, activityDetails, true);
						ShowHomeAndRefresh();
						result = true;
					}
					else
					{
						discordConnected = true;
						selectedRegions = profile;
						StartTrafficMonitoring();
						isDownloadMode = false;
						isClosingToTray = false;
						SetConnectProgress(65, StringTable.ConnectRoutesText(), 3);
						// Path probing runs only after the tunnel is up and the monitoring state
						// is set.
						List<TunnelManager.PathSample> samples = await ProbePathsAsync(null);
						// Picks the reachable sample with the lowest control latency, treating a
						// missing latency as int.MaxValue. For samples A (reachable, 40 ms), B
						// (reachable, none) and C (unreachable, 10 ms), A wins. If no sample is
						// reachable, best is null.
						TunnelManager.PathSample best = samples.Where((TunnelManager.PathSample n) => n.Reachable).OrderBy((TunnelManager.PathSample n) => n.ControlLatencyMs ?? int.MaxValue).FirstOrDefault();
						RouteEntry route = CreateMultipathRoute(best, samples.Count);
						SetConnectionStatus(StringTable.TextAt12791(), ThemePalette.SuccessHex, StringTable.ConnectedExitPrefix() + TunnelManager.LastExitName + StringTable.ConnectedRouteSeparator() + samples.Count + StringTable.TextAt9417());
						VirtualAdapterText.Text = string.Empty;
						SetConnectProgress(100, StringTable.ConnectDoneText(), 4);
						ShowConnectedPage(profile, route);
						ShowMultipathStats(best, samples);
						UpdateSidebarStatusDot();
						StartRefreshTimer();
						FileLogger.LogWarning(StringTable.TextAt13032(), StringTable.ConnectedLogText(), StringTable.GetString6441() + TunnelManager.ActiveDriver + StringTable.RouteCountSeparator() + samples.Count, null);
						NotifyConnected(profile.Name ?? StringTable.EmptyTextAt9382(), TunnelManager.LastExitName, route.LatencyMs);
						result = true;
					}
				}
				else
				{
					FileLogger.LogWarning(StringTable.TextAt13032(), StringTable.GetString6440(), null, null);
					ShowHomeAndRefresh();
					result = false;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// async void, so callers cannot await the save or see its errors. Nothing is saved while
	/// isRewardsLoaded is true.
	/// </summary>
	private async void SaveTunnelSettings()
	{
		if (!isRewardsLoaded)
		{
			SaveSettingsFromUi();
			UpdateTunnelMethodHint();
			FileLogger.LogWarning(StringTable.SettingsLogCategory(), StringTable.GetString6442(), StringTable.TextAt11497() + settings.TunnelMethod, null);
			await SettingsStore.SaveAsync(settings);
		}
	}

	private async Task RefreshHotspotAsync()
	{
		if (isSubscribed)
		{
			return;
		}
		isSubscribed = true;
		try
		{
			// With no preferred address, the card shows "unavailable" and the method returns
			// before any neighbor scan.
			AdapterInfo hotspot = NetworkScanner.GetPreferredAddress();
			if (hotspot == null)
			{
				ConsoleHotspotStatusText.Text = StringTable.HotspotUnavailableText();
				ConsoleDeviceDot.Fill = ThemeBrushes.Muted;
				ConsoleDeviceTitleText.Text = StringTable.NoDeviceTitleText();
				ConsoleDeviceDetailText.Text = StringTable.NoDeviceDetailText();
				// While paused, losing the hotspot sets isNotified. The check further down uses it
				// to show the warning status instead of success.
				if (isPaused)
				{
					isNotified = true;
					SetStatus(StringTable.HotspotOffStatusText(), ThemeBrushes.Warning);
				}
				return;
			}
			IReadOnlyList<string> dhcpClients = await NetworkScanner.FindNeighborsAsync(hotspot);
			// The neighbor list is stored in ActiveFilters and bound straight to the
			// connected-apps list, so both views show the same clients.
			ActiveFilters = dhcpClients;
			UpdateConnectedApps();
			ConsoleHotspotStatusText.Text = StringTable.GetString6443() + hotspot.LocalAddress + StringTable.LoadString5320();
			if (dhcpClients.Count == 0)
			{
				ConsoleDeviceDot.Fill = ThemeBrushes.Warning;
				ConsoleDeviceTitleText.Text = StringTable.WaitingDeviceTitleText();
				ConsoleDeviceDetailText.Text = StringTable.WaitingDeviceDetailText();
			}
			else
			{
				ConsoleDeviceDot.Fill = ThemeBrushes.Success;
				// Uses singular text for exactly one client, otherwise the count plus a suffix,
				// for example 3 followed by the plural text.
				ConsoleDeviceTitleText.Text = ((dhcpClients.Count == 1) ? StringTable.GetString6445() : (dhcpClients.Count + StringTable.GetString6444()));
				ConsoleDeviceDetailText.Text = string.Join(StringTable.TextAt20504(), dhcpClients) + StringTable.GetString6446();
			}
			// A warning is shown only when paused, after a loss has been noted, and in hotspot
			// mode (isTunnelHealthy false). Otherwise a paused session gets the success status.
			if (isPaused && isNotified && !isTunnelHealthy)
			{
				SetStatus(StringTable.GetString6447(), ThemeBrushes.Warning);
				DownloadConnectedQualityText.Text = StringTable.DeviceLostQualityText();
			}
			else if (isPaused)
			{
				SetStatus(StringTable.TextAt12791(), ThemeBrushes.Success);
			}
		}
		catch (Exception ex)
		{
			FileLogger.LogError(StringTable.TextAt11475(), StringTable.GetString6448(), StringTable.TextAt12339() + ex.GetType().Name, null);
		}
		finally
		{
			isSubscribed = false;
		}
	}

	private async Task RefreshLanAsync()
	{
		// Skipped while paused as well as while another LAN refresh is running.
		if (isHotspotMode || isPaused)
		{
			return;
		}
		isHotspotMode = true;
		try
		{
			AdapterInfo2 networkAdapter = NetworkScanner.GetBestInterface();
			// activeTunnel is updated even when no adapter is found, so it becomes null in that
			// case.
			activeTunnel = networkAdapter;
			if (networkAdapter == null)
			{
				ConsoleLanAdapterText.Text = StringTable.NoLanAdapterText();
				ConsoleLanIpText.Text = (ConsoleLanMaskText.Text = (ConsoleLanGatewayText.Text = StringTable.TextAt12313()));
				ConsoleLanDeviceDot.Fill = ThemeBrushes.Warning;
				ConsoleLanDeviceTitleText.Text = StringTable.NoLanDeviceTitleText();
				ConsoleLanDeviceDetailText.Text = StringTable.NoLanDeviceDetailText();
				return;
			}
			ConsoleLanAdapterText.Text = $"{networkAdapter.Kind}{StringTable.TextAt13138()}{networkAdapter.Name}{StringTable.GetString6449()}{networkAdapter.Ip}{StringTable.GetString6450()}{networkAdapter.Gateway}{StringTable.LanAdapterSuffix()}";
			// Reuses the cached address only if it still parses and lies in the adapter's subnet.
			// Otherwise a new free address is looked up, which may come back null.
			if (lastErrorMessage == null || !IsAddressInSubnet(lastErrorMessage, networkAdapter))
			{
				lastErrorMessage = await NetworkScanner.FindFreeAddressAsync(networkAdapter, null);
			}
			ConsoleLanIpText.Text = lastErrorMessage ?? StringTable.TextAt12313();
			ConsoleLanMaskText.Text = networkAdapter.Mask.ToString();
			ConsoleLanGatewayText.Text = networkAdapter.Ip.ToString();
			ConsoleLanDnsText.Text = StringTable.TextAt11468();
			if (lastErrorMessage == null)
			{
				ConsoleLanDeviceDot.Fill = ThemeBrushes.Warning;
				ConsoleLanDeviceTitleText.Text = StringTable.NoLanAddressTitleText();
				ConsoleLanDeviceDetailText.Text = StringTable.NoLanAddressDetailText();
				return;
			}
			// In hotspot mode isTunnelHealthy is false, so the ping is skipped and the card always
			// shows "waiting". In LAN mode the device must answer at the cached address.
			if (!isTunnelHealthy || !(await NetworkScanner.IsHostReachableAsync(networkAdapter, lastErrorMessage)))
			{
				ConsoleLanDeviceDot.Fill = ThemeBrushes.Warning;
				ConsoleLanDeviceTitleText.Text = StringTable.WaitingDeviceTitleText();
				string text = NetworkScanner.FindGatewaylessInterfaceName(networkAdapter);
				// When an interface without a gateway is found, its name goes into the hint.
				// Otherwise a shorter message with just the address is used.
				ConsoleLanDeviceDetailText.Text = ((text != null) ? (StringTable.GetString6453() + lastErrorMessage + StringTable.GetString6454() + text + StringTable.GetString6455() + networkAdapter.Name + StringTable.GetString6456()) : (StringTable.GetString6457() + lastErrorMessage + StringTable.GetString6458()));
			}
			else
			{
				ConsoleLanDeviceDot.Fill = ThemeBrushes.Success;
				ConsoleLanDeviceTitleText.Text = StringTable.LanDeviceReadyTitleText();
				ConsoleLanDeviceDetailText.Text = StringTable.GetString6451() + lastErrorMessage + StringTable.GetString6452();
			}
		}
		catch (Exception ex)
		{
			FileLogger.LogError(StringTable.TextAt11475(), StringTable.GetString6459(), StringTable.TextAt12339() + ex.GetType().Name, null);
		}
		finally
		{
			isHotspotMode = false;
		}
	}

	private async void OnDiagnosticsLoadedAsync(object sender, RoutedEventArgs e)
	{
		VlanBrowsePanel.Visibility = Visibility.Collapsed;
		VlanLobbyPanel.Visibility = Visibility.Collapsed;
		VlanBanPanel.Visibility = Visibility.Visible;
		VlanBanSearchBox.Text = string.Empty;
		await LoadBanEntriesAsync();
	}

	private async void ConnectToLobby(object sender, RoutedEventArgs e)
	{
		// Trimmed and upper-cased, so " ab12 " is sent as "AB12". An empty code returns without
		// calling the API.
		string code = VlanCodeBox.Text.Trim().ToUpperInvariant();
		if (code.Length == 0)
		{
			return;
		}
		await RunConnection((string session, CancellationToken token) => ApiClient.JoinLobbyAsync(activityDetails, session, code, token), true, false);
	}

	private async void CreateLobby(object sender, RoutedEventArgs e)
	{
		// Copied to a local so the lambda sees the value checked for null even if the field
		// changes later.
		var server = serverCatalog;
		if (server == null)
		{
			return;
		}
		// The cast truncates the slider value, so 7.9 becomes capacity 7.
		int capacity = (int)VlanCapacitySlider.Value;
		bool isPublic = VlanPublicCheck.IsChecked == true;
		await RunConnection((string session, CancellationToken token) => ApiClient.CreateLobbyAsync(activityDetails, session, server, capacity, isPublic, token), false, true);
	}

	private void NotifyConnected(string game, string exit, long? latencyMs)
	{
		// The latency part, including its separator, is appended only when a value is present.
		ShowToast(Localizer.TranslateText(StringTable.TextAt12791()) + StringTable.TextAt13138() + game + StringTable.ConnectedRouteSeparator() + exit + (latencyMs.HasValue ? StringTable.ConnectedRouteSeparator() + latencyMs + StringTable.TextAt12666() : string.Empty));
	}

	private void UpdateConnectedApps()
	{
		DownloadConnectedAppsList.ItemsSource = ActiveFilters;
	}

	private bool IsAddressInSubnet(string address, AdapterInfo2 adapter)
	{
		// An address that does not parse is treated as outside the subnet, so RefreshLanAsync
		// picks a new one.
		return System.Net.IPAddress.TryParse(address, out var ip) && NetworkScanner.IsInSubnet(ip, adapter.Ip, adapter.Mask);
	}

	private async void OnHotspotModeClick(object sender, RoutedEventArgs e)
	{
		// Mode switches are ignored while paused or during a connect, so the shown steps cannot
		// change under an active session.
		if (isPaused || isConnecting)
		{
			return;
		}
		CurrentTitle = StringTable.DefaultTitle();
		// Hotspot mode clears isTunnelHealthy, while LAN mode sets it. Both refresh methods branch
		// on this flag.
		isTunnelHealthy = false;
		ConsoleHotspotSteps.Visibility = Visibility.Visible;
		ConsoleLanSteps.Visibility = Visibility.Collapsed;
		ConsoleMethodHotspotButton.Foreground = ThemeBrushes.Text;
		ConsoleMethodLanButton.Foreground = ThemeBrushes.Muted;
		await RefreshHotspotAsync();
	}

	private async void OnLanModeClick(object sender, RoutedEventArgs e)
	{
		if (isPaused || isConnecting)
		{
			return;
		}
		CurrentTitle = "lan";
		isTunnelHealthy = true;
		ConsoleHotspotSteps.Visibility = Visibility.Collapsed;
		ConsoleLanSteps.Visibility = Visibility.Visible;
		ConsoleMethodHotspotButton.Foreground = ThemeBrushes.Muted;
		ConsoleMethodLanButton.Foreground = ThemeBrushes.Text;
		await RefreshLanAsync();
	}

	private async void OnSetupClickAsync(object sender, RoutedEventArgs e)
	{
		await RefreshLanAsync();
	}

	private void OnCopyLanValueClick(object sender, RoutedEventArgs e)
	{
		if ((sender as FrameworkElement)?.Tag is string value && value.Length > 0)
		{
			try
			{
				// Clipboard.SetText can throw when another process holds the clipboard. The
				// failure is swallowed so a copy click never crashes the window.
				Clipboard.SetText(value);
			}
			catch
			{
			}
		}
	}
}
