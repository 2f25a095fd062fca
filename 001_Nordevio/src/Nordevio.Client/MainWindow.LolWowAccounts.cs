/*
 * Manages the about section's account links for League of Legends, World of Warcraft and Steam,
 * and applies the language-dependent layout around them. Each layout change goes through
 * SetTrackedValue, which records the element's previous local value in WeakBindings, so
 * ApplyLanguageLayout can call RestoreTrackedValues to undo earlier changes before reapplying text
 * conversion, flow direction and quest tab order. The challenge and refresh handlers first call
 * RefreshLinkedAccountsAsync. That method needs a non-blank activityDetails, reloads TunnelList
 * and redraws the Steam, Riot, LoL and WoW status. The handlers then run the API call and refresh
 * again. WoW challenge state is kept in isSettingsLoaded, themeName and LinkRecords, which the
 * nested WowChallenge class changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ApiClient;
using App.Models;
using Resources;

namespace Nordevio.Client;

public partial class MainWindow
{
    /// <summary>
    /// Format string with one placeholder, filled with the numeric icon id in LoadIconAsync when
    /// the icon is in neither the memory cache nor the disk cache.
    /// </summary>
    private const string LolIconUrl = "https://raw.communitydragon.org/latest/plugins/rcp-be-lol-game-data/global/default/v1/profile-icons/{0}.jpg";
    /// <summary>
    /// SetQuestTabOrder sets this to the order it last applied: true after the Persian order, false
    /// after the default order.
    /// </summary>
    private bool isPcBoostRunning;
    /// <summary>
    /// True between a successful WoW StartAsync and a successful VerifyAsync, or until CallAsync
    /// receives WowErrorKey3. UpdateWowStatus uses it to switch between the form and the challenge
    /// buttons.
    /// </summary>
    private bool isSettingsLoaded;
    /// <summary>
    /// Only read in UpdateSteamStatus, where it chooses the "linking" text while no Steam account
    /// is linked.
    /// </summary>
    private bool isDnsTesting;
    /// <summary>
    /// Stored from the platform box at the start of each LoL start or verify click, before any API
    /// call runs.
    /// </summary>
    private string selectedLolPlatform;
    /// <summary>
    /// Holds the profile URL of the character from the last started WoW challenge;
    /// AboutWowOpenRioButton_Click opens it.
    /// </summary>
    private string themeName;
    /// <summary>
    /// Each handler copies this token at entry. The Riot disconnect handler uses
    /// CancellationToken.None instead.
    /// </summary>
    private CancellationToken shutdownToken;
    /// <summary>
    /// Expression-bodied, so every access builds a new AccountLinks; it holds only the owner
    /// reference, so nothing carries over between calls.
    /// </summary>
    private AccountLinks accountLinks => new(this);
    private WowChallenge wowChallenge => new(this);

    /// <summary>
    /// Restores every tracked value first, then reapplies the layout for the current language, so
    /// calling it repeatedly does not stack changes.
    /// </summary>
    private void ApplyLanguageLayout()
    {
        Resources[StringTable.FlowDirectionResourceKey()] = RtlFlow;
        bool isPersian = Localizer.IsPersian;
        // In Persian the first column is auto-sized and the second stretches, so the start button
        // moves to column 0 and the Riot ID box fills column 1. The 8-unit gap moves from the
        // button's left side to its right side.
        AboutRiotIdRow.ColumnDefinitions[0].Width = isPersian ? GridLength.Auto : new GridLength(1.0, GridUnitType.Star);
        AboutRiotIdRow.ColumnDefinitions[1].Width = isPersian ? new GridLength(1.0, GridUnitType.Star) : GridLength.Auto;
        Grid.SetColumn(AboutRiotStartButton, (!isPersian) ? 1 : 0);
        Grid.SetColumn(AboutRiotIdBox, (isPersian ? 1 : 0));
        AboutRiotStartButton.Margin = (isPersian ? new Thickness(0.0, 0.0, 8.0, 0.0) : new Thickness(8.0, 0.0, 0.0, 0.0));
        // Same swap for the LoL form row, using columns 0 and 2: the button and the ID box trade
        // places, and the box loses its right-hand gap in Persian.
        AboutLolFormRow.ColumnDefinitions[0].Width = (isPersian ? GridLength.Auto : new GridLength(1.0, GridUnitType.Star));
        AboutLolFormRow.ColumnDefinitions[2].Width = (isPersian ? new GridLength(1.0, GridUnitType.Star) : GridLength.Auto);
        Grid.SetColumn(AboutLolStartButton, isPersian ? 0 : 2);
        Grid.SetColumn(AboutLolIdBox, (isPersian ? 2 : 0));
        AboutLolIdBox.Margin = (isPersian ? new Thickness(0.0) : new Thickness(0.0, 0.0, 8.0, 0.0));
        // Must run before the reapplication steps below; otherwise their SetTrackedValue calls
        // would record already-converted values as the originals to restore.
        RestoreTrackedValues();
        // Text conversion runs only when Localizer.IsPersian is false.
        if (!isPersian)
        {
            ApplyPersianTextRecursive(this);
        }
        // Returns at once unless the language is Persian, so flow direction and tab order change
        // only in that case.
        ApplyRewardsLayout();
        // The rewards reload needs loaded quests and a session value. Its task is not awaited, so
        // this method returns before the reload finishes.
        if (isQuestsLoaded && !string.IsNullOrWhiteSpace(activityDetails))
        {
            LoadRewardsAsync(true);
        }
    }

/// <summary>
/// Records the weak target, the property, the current local value (UnsetValue when there is none)
/// and the optional expected value, then sets the new value. When the list grows past 20000
/// entries, for example on the 20001st add, entries whose targets were collected are pruned. Live
/// entries stay, so the prune repeats on every add while the list remains above that size.
/// </summary>
private void SetTrackedValue(DependencyObject obj, DependencyProperty dp, object persian, string expected = null)
{
    WeakBindings.Add((new WeakReference<DependencyObject>(obj), dp, obj.ReadLocalValue(dp), expected));
    obj.SetValue(dp, persian);
    if (WeakBindings.Count <= 20000)
    {
        return;
    }
    WeakBindings.RemoveAll(entry =>
    {
        entry.Item1.TryGetTarget(out var target);
        return target == null;
    });
}

	private void RestoreTrackedValues()
	{
		// Walks backwards so that when one property was recorded twice, the oldest saved value is
		// applied last and the original value wins.
		for (int i = WeakBindings.Count - 1; i >= 0; i--)
		{
			(WeakReference<DependencyObject>, DependencyProperty, object, string) tuple = WeakBindings[i];
			WeakReference<DependencyObject> item = tuple.Item1;
			DependencyProperty item2 = tuple.Item2;
			object item3 = tuple.Item3;
			string item4 = tuple.Item4;
			// Skips collected targets. When an expected string was recorded, the value is restored
			// only if the property still holds exactly that string, so text replaced by other code
			// after conversion is left alone.
			if (item.TryGetTarget(out var target) && (item4 == null || !(target.GetValue(item2) as string != item4)))
			{
				// UnsetValue means the property had no local value, so clearing it brings back the
				// inherited, styled or default value instead of pinning one.
				if (item3 == DependencyProperty.UnsetValue)
				{
					target.ClearValue(item2);
				}
				else
				{
					target.SetValue(item2, item3);
				}
			}
		}
		WeakBindings.Clear();
		// Clearing the visited set lets ApplyFlowDirectionRecursive process the same elements
		// again on the next pass.
		AttachedValues.Clear();
		// Puts the default tab order back if the Persian order is currently applied.
		if (isPcBoostRunning)
		{
			SetQuestTabOrder(false);
		}
	}
	
	/// <summary>
	/// Converts only local string values of TextBlock.Text, ContentControl.Content and ToolTip.
	/// Bound values read back as expressions, not strings, so they are skipped. A change is
	/// recorded only when conversion alters the text, with the converted text as the expected value
	/// for the later restore.
	/// </summary>
	private void ApplyPersianTextRecursive(DependencyObject element)
	{
		if (element is TextBlock textBlock && textBlock.ReadLocalValue(TextBlock.TextProperty) is string text && PersianTextConverter.IsConvertible(text))
		{
			string converted = PersianTextConverter.Convert(text);
			if (converted != text)
			{
				SetTrackedValue(textBlock, TextBlock.TextProperty, converted, converted);
			}
		}
		if (element is ContentControl contentControl && contentControl.ReadLocalValue(ContentControl.ContentProperty) is string content && PersianTextConverter.IsConvertible(content))
		{
			string converted = PersianTextConverter.Convert(content);
			if (converted != content)
			{
				SetTrackedValue(contentControl, ContentControl.ContentProperty, converted, converted);
			}
		}
		if (element is FrameworkElement frameworkElement && frameworkElement.ReadLocalValue(FrameworkElement.ToolTipProperty) is string toolTip && PersianTextConverter.IsConvertible(toolTip))
		{
			string converted = PersianTextConverter.Convert(toolTip);
			if (converted != toolTip)
			{
				SetTrackedValue(frameworkElement, FrameworkElement.ToolTipProperty, converted, converted);
			}
		}
		// Walks the logical tree, so elements that exist only inside control templates are not
		// reached.
		foreach (object child in LogicalTreeHelper.GetChildren(element))
		{
			if (child is DependencyObject dependencyObject)
			{
				ApplyPersianTextRecursive(dependencyObject);
			}
		}
	}
	private void ApplyRewardsLayout()
	{
		if (!Localizer.IsPersian)
		{
			return;
		}
		// Any page that has not been created yet is null and is skipped.
		DependencyObject[] pages = new DependencyObject[3] { RewardsPage, RewardsAchievementsPage, RewardsShopPage };
		foreach (DependencyObject dependencyObject in pages)
		{
			if (dependencyObject != null)
			{
				ApplyFlowDirectionRecursive(dependencyObject);
			}
		}
		// The Persian tab order is applied only if it is not already in place.
		if (!isPcBoostRunning)
		{
			SetQuestTabOrder(true);
		}
	}

	/// <summary>
	/// AttachedValues works as a visited set (its value is unused), so a second pass before a
	/// restore records nothing twice; children are still visited every time.
	/// </summary>
	private void ApplyFlowDirectionRecursive(DependencyObject obj)
	{
		if (obj is FrameworkElement frameworkElement && !AttachedValues.TryGetValue(frameworkElement, out var _))
		{
			AttachedValues.Add(frameworkElement, new object());
			object localFlowDirection = frameworkElement.ReadLocalValue(FrameworkElement.FlowDirectionProperty);
			// The quest tabs grid keeps its own flow direction, but its children are still
			// processed below.
			if (!ReferenceEquals(frameworkElement, RewardsQuestTabsGrid))
			{
				// A panel with an explicit LeftToRight local value is flipped to RightToLeft.
				if (frameworkElement is Panel && localFlowDirection is FlowDirection flowDirection && flowDirection == FlowDirection.LeftToRight)
				{
					SetTrackedValue(frameworkElement, FrameworkElement.FlowDirectionProperty, FlowDirection.RightToLeft);
				}
				else
				{
					// Everything else is pinned to LeftToRight when its local value is not already
					// LeftToRight and is not a binding expression, and it is one of the listed
					// leaf types or a button with string content. For example, a TextBlock with no
					// local value reads UnsetValue, qualifies and is pinned. A TextBlock set to
					// RightToLeft is pinned too. A panel with no local value matches no type here
					// and keeps inheriting.
					bool keepLeftToRight = (localFlowDirection is not FlowDirection flowDirection2 || flowDirection2 != FlowDirection.LeftToRight) && localFlowDirection is not Expression;
					if (keepLeftToRight)
					{
						keepLeftToRight = ((frameworkElement is TextBlock || frameworkElement is TextBox || frameworkElement is ProgressBar || frameworkElement is System.Windows.Controls.Image || frameworkElement is System.Windows.Shapes.Shape || frameworkElement is ComboBox) ? true : (frameworkElement is Button button && button.Content is string));
					}
					if (keepLeftToRight)
					{
						SetTrackedValue(frameworkElement, FrameworkElement.FlowDirectionProperty, FlowDirection.LeftToRight);
					}
				}
			}
		}
		foreach (object child in LogicalTreeHelper.GetChildren(obj))
		{
			if (child is DependencyObject childObject)
			{
				ApplyFlowDirectionRecursive(childObject);
			}
		}
	}
	/// <summary>
	/// Rebuilds the tab grid's child list in the order for the given language and records that
	/// order in isPcBoostRunning. Returns without changes while the grid does not exist.
	/// </summary>
	private void SetQuestTabOrder(bool persian)
	{
		if (RewardsQuestTabsGrid == null)
		{
			return;
		}
		FrameworkElement[] tabOrder = ((!persian) ? new FrameworkElement[5] { RewardsEventQuestsTabButton, RewardsMonthlyQuestsTabButton, RewardsWeeklyQuestsTabButton, RewardsDailyQuestsTabButton, RewardsGameQuestsTabButton } : new FrameworkElement[5] { RewardsDailyQuestsTabButton, RewardsWeeklyQuestsTabButton, RewardsMonthlyQuestsTabButton, RewardsEventQuestsTabButton, RewardsGameQuestsTabButton });
		RewardsQuestTabsGrid.Children.Clear();
		foreach (FrameworkElement child in tabOrder)
		{
			RewardsQuestTabsGrid.Children.Add(child);
		}
		isPcBoostRunning = persian;
	}

	/// <summary>
	/// Builds a per-user cache path under local application data, named by icon id plus the icon
	/// extension, and creates the folder if needed. Any failure returns null, which LoadIconAsync
	/// treats as having no disk cache.
	/// </summary>
	private static string BuildIconFilePath(int iconId)
	{
		try
		{
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.TextAt624(), StringTable.CacheFolderName(), StringTable.IconsFolderName());
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, iconId.ToString() + StringTable.IconFileExtension());
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// OnLoad reads the whole stream during EndInit, and Freeze makes the bitmap read-only so it
	/// can be shared from the cache. Undecodable data returns null and is neither cached nor
	/// written to disk.
	/// </summary>
	private static BitmapImage CreateFrozenBitmap(byte[] data)
	{
		try
		{
			BitmapImage bitmap = new BitmapImage();
			bitmap.BeginInit();
			bitmap.CacheOption = BitmapCacheOption.OnLoad;
			bitmap.StreamSource = new MemoryStream(data);
			bitmap.EndInit();
			bitmap.Freeze();
			return bitmap;
		}
		catch
		{
			return null;
		}
	}

	private string GetSelectedPlatform()
	{
		// Uses the selected item's string Tag, and falls back to the default platform when nothing
		// is selected or the Tag is not a string.
		return (AboutLolPlatformBox.SelectedItem as ComboBoxItem)?.Tag as string ?? StringTable.DefaultLolPlatform();
	}

	/// <summary>
	/// Loads the icon named by the Border's string Tag from the application's assets folder as the
	/// Border's background. A missing file or any load error leaves the background unchanged.
	/// </summary>
	private void AboutGameIcon_Loaded(object sender, RoutedEventArgs e)
	{
		if (sender is not Border border || border.Tag is not string iconName)
		{
			return;
		}
		try
		{
			string path = Path.Combine(AppContext.BaseDirectory, StringTable.AssetsFolderName(), StringTable.TextAt20374(), iconName + StringTable.IconFileExtension());
			if (!File.Exists(path))
			{
				return;
			}
			BitmapImage bitmap = new BitmapImage();
			bitmap.BeginInit();
			bitmap.CacheOption = BitmapCacheOption.OnLoad;
			bitmap.UriSource = new Uri(path);
			bitmap.EndInit();
			bitmap.Freeze();
			border.Background = new ImageBrush(bitmap)
			{
				Stretch = Stretch.UniformToFill
			};
		}
		catch
		{
		}
	}

	private void SetHintText(string text)
	{
		AboutLolHintText.Text = text;
	}

	/// <summary>
	/// Returns quietly while the status text control does not exist.
	/// </summary>
	private void UpdateLolStatus()
	{
		if (AboutLolStatusText == null)
		{
			return;
		}
		LinkedAccount account = TunnelList.FirstOrDefault(DelegateCache2.Instance.IsLeagueAccount);
		bool linked = account != null;
		// Text priority: the linked account's name (or a default name if it is blank), then the
		// active-challenge text when isDnsUpdated is set, then "not linked".
		AboutLolStatusText.Text = linked ? (string.IsNullOrWhiteSpace(account.DisplayName) ? StringTable.LolDefaultAccountName() : account.DisplayName) : (isDnsUpdated ? StringTable.LolChallengeActiveText() : StringTable.LolNotLinkedText());
		AboutLolDisconnectButton.Visibility = linked ? Visibility.Visible : Visibility.Collapsed;
		AboutLolLinkPanel.Visibility = linked ? Visibility.Collapsed : Visibility.Visible;
		// The form and the challenge panel follow isDnsUpdated alone, independent of whether an
		// account is linked.
		AboutLolFormRow.Visibility = isDnsUpdated ? Visibility.Collapsed : Visibility.Visible;
		AboutLolChallengePanel.Visibility = isDnsUpdated ? Visibility.Visible : Visibility.Collapsed;
	}

	/// <summary>
	/// Maps an API error key to its message; an unknown or null key gets the fallback text. Unlike
	/// LocalizeWowMessage, the result is not passed through Localize.
	/// </summary>
	private static string LocalizeLolKey(string key)
	{
		if (key == StringTable.LolErrorKey1())
		{
			return StringTable.LolErrorText1();
		}
		if (key == StringTable.LolErrorKey5())
		{
			return StringTable.LolErrorText5();
		}
		if (key == StringTable.SharedErrorKey1())
		{
			return StringTable.LolErrorText6();
		}
		if (key == StringTable.LolErrorKey2())
		{
			return StringTable.LolErrorText2();
		}
		if (key == StringTable.LolErrorKey3())
		{
			return StringTable.LolErrorText3();
		}
		if (key == StringTable.LolErrorKey4())
		{
			return StringTable.LolErrorText4();
		}
		if (key == StringTable.SharedErrorKey2())
		{
			return StringTable.LolErrorText7();
		}
		if (key == StringTable.SharedErrorKey3())
		{
			return StringTable.LolErrorText8();
		}
		if (key == StringTable.SharedErrorKey4())
		{
			return StringTable.LolErrorText9();
		}
		return StringTable.LolErrorFallback();
	}

	/// <summary>
	/// If the account refresh fails (no session value or an API error), the click does nothing
	/// visible. Otherwise both LoL buttons are disabled during the challenge call and re-enabled in
	/// finally. The catch block has no separate cancellation case, so a cancelled call also shows
	/// the error box.
	/// </summary>
	private async void AboutLolStartButton_Click(object sender, RoutedEventArgs e)
	{
		CancellationToken cancellationToken = shutdownToken;
		selectedLolPlatform = GetSelectedPlatform();
        if (!await RefreshLinkedAccountsAsync(false, cancellationToken))
        {
            return;
        }
        try
        {
            AboutLolStartButton.IsEnabled = false;
            AboutLolVerifyButton.IsEnabled = false;
            await StartLolChallengeAsync(cancellationToken);
            await RefreshLinkedAccountsAsync(false, cancellationToken);
            UpdateLolStatus();
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation("about:lol", "Failed to start game challenge", ex, null, null);
            MessageBox.Show(Localize("شروع چالش با خطا مواجه شد.") + Environment.NewLine + Environment.NewLine + ex.Message, "Nordevio - LoL", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            AboutLolStartButton.IsEnabled = true;
            AboutLolVerifyButton.IsEnabled = true;
        }
    }


    /// <summary>
    /// Follows the same sequence as the start click, but calls VerifyLolChallengeAsync instead.
    /// </summary>
    private async void AboutLolVerifyButton_Click(object sender, RoutedEventArgs e)
    {
        CancellationToken cancellationToken = shutdownToken;
        selectedLolPlatform = GetSelectedPlatform();
        if (!(await RefreshLinkedAccountsAsync(false, cancellationToken)))
        {
            return;
        }
        try
        {
            AboutLolStartButton.IsEnabled = false;
            AboutLolVerifyButton.IsEnabled = false;
            await VerifyLolChallengeAsync(cancellationToken);
            await RefreshLinkedAccountsAsync(false, cancellationToken);
            UpdateLolStatus();
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation("about:lol", "Failed to verify game challenge", ex, null, null);
            MessageBox.Show(Localize("تأیید چالش با خطا مواجه شد. لطفاً دوباره امتحان کنید.") + Environment.NewLine + Environment.NewLine + ex.Message, "Nordevio - LoL", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            AboutLolStartButton.IsEnabled = true;
            AboutLolVerifyButton.IsEnabled = true;
        }
    }


    private async void AboutLolDisconnectButton_Click(object sender, RoutedEventArgs e)
    {
        AboutLolDisconnectButton.IsEnabled = false;
        try
        {
            // DisconnectRiot blocks until the unlink finishes, so it runs on the thread pool. The
            // refresh afterwards also reloads rewards and cannot be cancelled.
            await Task.Run(() => accountLinks.DisconnectRiot("Riot disconnect requested by user"));
            await RefreshLinkedAccountsAsync(true, CancellationToken.None);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation("about:lol", "Failed to disconnect Riot", ex, null, null);
            MessageBox.Show(Localize("قطع اتصال Riot با خطا مواجه شد.") + Environment.NewLine + Environment.NewLine + ex.Message, "Nordevio - LoL", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            AboutLolDisconnectButton.IsEnabled = true;
        }
    }

private void UpdateWowStatus()
	{
		if (AboutWowStatusText == null)
		{
			return;
		}
		// Text priority: challenge active, then the count of saved characters (for example 3
		// records gives "3" followed by the suffix), then "not linked".
		AboutWowStatusText.Text = isSettingsLoaded ? Localize(StringTable.WowChallengeActiveText()) : ((LinkRecords.Count != 0) ? Localize($"{LinkRecords.Count}{StringTable.WowCharactersSavedSuffix()}") : Localize(StringTable.NotLinkedText()));
		AboutWowFormRow.Visibility = (isSettingsLoaded ? Visibility.Collapsed : Visibility.Visible);
		AboutWowChallengeButtons.Visibility = (isSettingsLoaded ? Visibility.Visible : Visibility.Collapsed);
		// With no challenge running, the link panel is hidden once five or more characters are
		// saved.
		AboutWowLinkPanel.Visibility = ((!isSettingsLoaded && LinkRecords.Count >= 5) ? Visibility.Collapsed : Visibility.Visible);
		// FindResource throws if the font resource is missing, before any rows are rebuilt.
		FontFamily fontFamily = (FontFamily)FindResource(StringTable.TextAt7317());
		// Rows are rebuilt from LinkRecords on every call; the old rows and their buttons are
		// dropped with the panel's children.
		AboutWowCharactersPanel.Children.Clear();
		foreach (WowCharacter character in LinkRecords)
		{
			List<string> list = new List<string>();
			// Only positive item levels and scores are shown; null or zero values are left out of
			// the line.
			if (character.ItemLevel.HasValue && character.ItemLevel > 0)
			{
				list.Add(Localize($"{StringTable.ItemLevelPrefix()}{character.ItemLevel}"));
			}
			if (character.MythicPlusScore.HasValue && character.MythicPlusScore > 0)
			{
				list.Add($"{StringTable.MythicScorePrefix()}{character.MythicPlusScore}");
			}
			Grid grid = new Grid
			{
				Margin = new Thickness(0.0, 0.0, 0.0, 6.0),
				FlowDirection = FlowDirection.LeftToRight
			};
			grid.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1.0, GridUnitType.Star)
			});
			grid.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = GridLength.Auto
			});
			grid.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = GridLength.Auto
			});
			// Example: a name with both values reads as the name, the separator, the item level
			// part, the separator and the score part. With neither value it is the bare name.
			TextBlock child = new TextBlock
			{
				Text = ((list.Count == 0) ? character.DisplayName : (character.DisplayName + StringTable.LoadCachedString1035() + string.Join(StringTable.LoadCachedString1035(), list))),
				Foreground = Brushes.White,
				FontSize = 12.0,
				TextTrimming = TextTrimming.CharacterEllipsis,
				VerticalAlignment = VerticalAlignment.Center,
				FontFamily = fontFamily
			};
			// The refresh button's Tag carries the character object, which
			// HandleCharacterRefreshClick reads back; it sits in column 2.
			Button button = new Button
			{
				Padding = new Thickness(12.0, 4.0, 12.0, 4.0),
				Margin = new Thickness(8.0, 0.0, 0.0, 0.0),
				Tag = character,
				Content = new TextBlock
				{
					Text = Localize(StringTable.RefreshCharacterText()),
					Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(StringTable.RefreshCharacterColor())),
					FontFamily = fontFamily,
					FontSize = 11.0
				}
			};
			button.Click += new RoutedEventHandler(HandleCharacterRefreshClick);
			Grid.SetColumn(button, 2);
			// The link button's Tag carries the profile URL, which OpenProfileLink reads back. It
			// is disabled when the URL is blank and sits in column 1; the name text stays in
			// column 0.
			Button button2 = new Button
			{
				Padding = new Thickness(12.0, 4.0, 12.0, 4.0),
				Margin = new Thickness(8.0, 0.0, 0.0, 0.0),
				Tag = character.ProfileUrl,
				ToolTip = StringTable.OpenProfileToolTip(),
				IsEnabled = !string.IsNullOrWhiteSpace(character.ProfileUrl),
				Content = new TextBlock
				{
					Text = "\u0644\u06cc\u0646\u06a9",
					Foreground = Brushes.White,
					FontFamily = fontFamily,
					FontSize = 11.0
				}
			};
			button2.Click += new RoutedEventHandler(OpenProfileLink);
			Grid.SetColumn(button2, 1);
			grid.Children.Add(child);
			grid.Children.Add(button2);
			grid.Children.Add(button);
			AboutWowCharactersPanel.Children.Add(grid);
		}
	}
	/// <summary>
	/// Maps a WoW API error key to a localized message; an unknown key gets the fallback.
	/// SharedErrorKey3 and SharedErrorKey4 both map to WowErrorText9.
	/// </summary>
	private static string LocalizeWowMessage(string spinner)
	{
		string text;
		if (spinner == StringTable.WowErrorKey1())
		{
			text = StringTable.WowErrorText1();
		}
		else if (spinner == StringTable.SharedErrorKey3())
		{
			text = StringTable.WowErrorText9();
		}
		else if (spinner == StringTable.WowErrorKey2())
		{
			text = StringTable.WowErrorText2();
		}
		else if (spinner == StringTable.WowErrorKey5())
		{
			text = StringTable.WowErrorText5();
		}
		else if (spinner == StringTable.WowErrorKey6())
		{
			text = StringTable.WowErrorText6();
		}
		else if (spinner == StringTable.SharedErrorKey1())
		{
			text = StringTable.WowErrorText7();
		}
		else if (spinner == StringTable.WowErrorKey3())
		{
			text = StringTable.WowErrorText3();
		}
		else if (spinner == StringTable.WowErrorKey4())
		{
			text = StringTable.WowErrorText4();
		}
		else if (spinner == StringTable.SharedErrorKey2())
		{
			text = StringTable.WowErrorText8();
		}
		else if (spinner == StringTable.SharedErrorKey4())
		{
			text = StringTable.WowErrorText9();
		}
		else
		{
			text = StringTable.WowErrorFallback();
		}
		return Localize(text);
	}
	/// <summary>
	/// Cancellation is swallowed without a message. The finally block redraws the status even after
	/// a failure, so hint text and flags set by CallAsync become visible.
	/// </summary>
	private async void AboutWowStartButton_Click(object sender, RoutedEventArgs e)
	{
		CancellationToken cancellationToken = shutdownToken;
		if (!(await RefreshLinkedAccountsAsync(false, cancellationToken)))
		{
			return;
		}
		try
		{
			AboutWowStartButton.IsEnabled = false;
			await wowChallenge.StartAsync(cancellationToken);
			await RefreshLinkedAccountsAsync(false, cancellationToken);
			UpdateWowStatus();
		}
		catch (OperationCanceledException)
		{
		}
		catch (Exception ex)
		{
			FileLogger.LogEventInformation("about:wow", "Failed to start Blizzard challenge", ex, null, null);
			MessageBox.Show(Localize("شروع چالش Blizzard با خطا مواجه شد. اتصال Blizzard و در صورت نیاز Warcraft Logs را بررسی کنید و دوباره امتحان کنید.") + Environment.NewLine + Environment.NewLine + ex.Message, "Nordevio - WoW", MessageBoxButton.OK, MessageBoxImage.Error);
		}
		finally
		{
			AboutWowStartButton.IsEnabled = true;
			UpdateWowStatus();
		}
	}
	/// <summary>
	/// Hides the profile button while verifying. On failure, the message box shows only the
	/// exception message.
	/// </summary>
	private async void AboutWowVerifyButton_Click(object sender, RoutedEventArgs e)
	{
		CancellationToken cancellationToken = shutdownToken;
		if (!(await RefreshLinkedAccountsAsync(false, cancellationToken)))
		{
			return;
		}
		try
		{
			AboutWowStartButton.IsEnabled = false;
			AboutWowVerifyButton.IsEnabled = false;
			AboutWowOpenRioButton.Visibility = Visibility.Collapsed;
			await wowChallenge.VerifyAsync(cancellationToken);
			await RefreshLinkedAccountsAsync(false, cancellationToken);
			UpdateWowStatus();
		}
		catch (OperationCanceledException)
		{
		}
		catch (Exception ex)
		{
			FileLogger.LogEventInformation("about:wow", "Failed to verify Blizzard challenge", ex, null, null);
			MessageBox.Show(ex.Message, "Nordevio - WoW", MessageBoxButton.OK, MessageBoxImage.Error);
		}
		finally
		{
			AboutWowStartButton.IsEnabled = true;
			AboutWowVerifyButton.IsEnabled = true;
			UpdateWowStatus();
		}
	}
	/// <summary>
	/// Opens themeName only when it starts with the profile URL prefix (ordinal comparison).
	/// UseShellExecute passes the URL to the system's default handler, and failures are only
	/// logged.
	/// </summary>
	private void AboutWowOpenRioButton_Click(object sender, RoutedEventArgs e)
	{
		string url = themeName;
		if (url == null || !url.StartsWith(StringTable.ProfileUrlPrefix(), StringComparison.Ordinal))
		{
			return;
		}
		try
		{
			Process.Start(new ProcessStartInfo(url)
			{
				UseShellExecute = true
			});
		}
		catch (Exception ex)
		{
			FileLogger.LogEventInformation(StringTable.WowLogSource(), StringTable.OpenProfileFailedText(), ex, null, null);
		}
	}
	/// <summary>
	/// Applies the same prefix check to the URL held in the clicked button's Tag.
	/// </summary>
	private void OpenProfileLink(object sender, RoutedEventArgs e)
	{
		if (sender is not Button button || button.Tag is not string url || !url.StartsWith(StringTable.ProfileUrlPrefix(), StringComparison.Ordinal))
		{
			return;
		}
		try
		{
			Process.Start(new ProcessStartInfo(url)
			{
				UseShellExecute = true
			});
		}
		catch (Exception ex)
		{
			FileLogger.LogEventInformation(StringTable.WowLogSource(), StringTable.OpenProfileFailedText(), ex, null, null);
		}
	}
	/// <summary>
	/// The character comes from the refresh button's Tag. The refresh is requested by display name
	/// only, and only after the linked accounts reload successfully.
	/// </summary>
	private async void HandleCharacterRefreshClick(object sender, RoutedEventArgs e)
	{
		if (sender is Button { Tag: WowCharacter character })
		{
			CancellationToken cancellationToken = shutdownToken;
			if (!(await RefreshLinkedAccountsAsync(false, cancellationToken)))
			{
				return;
			}
			await RefreshWowCharacterAsync(character.DisplayName, cancellationToken);
		}
	}
	/// <summary>
	/// Moves the child's margin to the new outer Border so the spacing is kept while the caption
	/// sits directly under the child.
	/// </summary>
	private Border WrapWithCaption(Border child)
	{
		FontFamily fontFamily = (FontFamily)FindResource(StringTable.TextAt7317());
		Thickness margin = child.Margin;
		child.Margin = new Thickness(0.0);
		StackPanel stackPanel = new StackPanel();
		stackPanel.Children.Add(child);
		stackPanel.Children.Add(new TextBlock
		{
			Text = Localize(StringTable.CaptionText()),
			Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(StringTable.CaptionColor())),
			FontSize = 10.5,
			TextWrapping = TextWrapping.Wrap,
			FlowDirection = RtlFlow,
			Margin = new Thickness(8.0, 4.0, 8.0, 0.0),
			FontFamily = fontFamily
		});
		return new Border
		{
			Child = stackPanel,
			Margin = margin
		};
	}
	/// <summary>
	/// Also redraws the Riot, LoL and WoW status first, so it is the single redraw called after
	/// each account refresh. The null checks for the Steam controls come only after that.
	/// </summary>
	private void UpdateSteamStatus()
	{
		UpdateRiotStatusDisplay();
		UpdateLolStatus();
		UpdateWowStatus();
		if (AboutSteamStatusText == null || AboutSteamLinkButtonText == null)
		{
			return;
		}
		// Uses the first linked Steam account. Its name, or a default name if the name is blank,
		// is shown, and the button offers relinking.
		if (TunnelList.FirstOrDefault(DelegateCache2.Instance.IsSteamAccount) is { } obj)
		{
			AboutSteamStatusText.Text = (string.IsNullOrWhiteSpace(obj.DisplayName) ? Localize(StringTable.SteamDefaultAccountName()) : obj.DisplayName);
			AboutSteamLinkButtonText.Text = Localize(StringTable.SteamRelinkText());
			if (AboutSteamDisconnectButton != null)
			{
				AboutSteamDisconnectButton.Visibility = Visibility.Visible;
			}
		}
		else
		{
			AboutSteamStatusText.Text = (isDnsTesting ? Localize(StringTable.SteamLinkingText()) : Localize(StringTable.NotLinkedText()));
			AboutSteamLinkButtonText.Text = Localize(StringTable.SteamLinkText());
			if (AboutSteamDisconnectButton != null)
			{
				AboutSteamDisconnectButton.Visibility = Visibility.Collapsed;
			}
		}
	}

	/// <summary>
	/// Returns false without a request when activityDetails is blank. On an API error or
	/// cancellation it logs, returns false and leaves TunnelList unchanged. On success it redraws
	/// all status areas and, if asked, awaits the rewards reload before returning true.
	/// </summary>
	private async Task<bool> RefreshLinkedAccountsAsync(bool reloadRewards, CancellationToken cancellationToken)
	{
		if (string.IsNullOrWhiteSpace(activityDetails))
		{
			return false;
		}
		try
		{
			TunnelList = (await ApiClient.GetLinkedAccountsAsync(activityDetails, cancellationToken)).Accounts;
		}
		catch (Exception ex)
		{
			FileLogger.LogEventInformation(StringTable.LogCategory(), "account.refresh_failed", ex, null, null);
			return false;
		}
		UpdateSteamStatus();
		if (reloadRewards)
		{
			await LoadRewardsAsync(true);
		}
		return true;
	}

	/// <summary>
	/// Looks in the memory cache first, then the disk file, then downloads. For example, the first
	/// request for an icon downloads it and writes the file, and later requests in the same run
	/// come from memory. A file is written only after the bytes decode. If that write fails, the
	/// method returns null, but the bitmap is already in the memory cache.
	/// </summary>
	private async Task<BitmapImage> LoadIconAsync(int iconId)
	{
		if (iconCache.TryGetValue(iconId, out BitmapImage cached))
		{
			return cached;
		}
		string path = BuildIconFilePath(iconId);
		try
		{
			bool isCached = path != null && File.Exists(path);
			byte[] data = isCached ? await File.ReadAllBytesAsync(path) : await httpClient.GetByteArrayAsync(string.Format(LolIconUrl, iconId));
			BitmapImage bitmap = CreateFrozenBitmap(data);
			if (bitmap != null)
			{
				iconCache[iconId] = bitmap;
				if (!isCached && path != null)
				{
					await File.WriteAllBytesAsync(path, data);
				}
			}
			return bitmap;
		}
		catch (Exception ex)
		{
			FileLogger.LogEventInformation(StringTable.LogCategory(), "account.lol_icon_failed", ex, null, null);
			return null;
		}
	}

	private async Task RefreshWowCharacterAsync(string name, CancellationToken cancellationToken)
	{
		try
		{
			WowCharacter character = await ApiClient.RefreshWowCharacterAsync(activityDetails, name, cancellationToken);
			ClickContext context = new ClickContext { Target = character };
			// Keeps the records for which context.IsNotTarget is true, then appends the fresh
			// character, so the refreshed row moves to the end of the list.
			LinkRecords = LinkRecords.Where(context.IsNotTarget).Append(character).ToList();
		}
		catch (ApiException ex)
		{
			// API errors appear as a localized hint; any other error is only logged. The status is
			// redrawn in every case.
			AboutWowHintText.Text = LocalizeWowMessage(ex.ErrorCode);
		}
		catch (Exception ex)
		{
			FileLogger.LogEventInformation(StringTable.WowLogSource(), "account.wow_refresh_failed", ex, null, null);
		}
		UpdateWowStatus();
	}

	private sealed class AccountLinks(MainWindow owner)
	{
		/// <summary>
		/// Logs the reason, then blocks the calling thread on the unlink call with a default token,
		/// so shutdown cannot cancel it.
		/// </summary>
		public void DisconnectRiot(string reason)
		{
			FileLogger.LogInformation(StringTable.LogCategory(), "account.riot_disconnect", reason);
			owner.ApiClient.UnlinkRiotAsync(owner.activityDetails, default).GetAwaiter().GetResult();
		}
	}

	private sealed class WowChallenge(MainWindow owner)
	{
		public async Task StartAsync(CancellationToken cancellationToken)
		{
			// Region comes from the selected item's string Tag and falls back to "eu". Realm and
			// name are trimmed before sending.
			string region = (owner.AboutWowRegionBox.SelectedItem as ComboBoxItem)?.Tag as string ?? "eu";
			WowCharacter character = await CallAsync(() => owner.ApiClient.StartWowLinkAsync(owner.activityDetails, region, owner.AboutWowRealmBox.Text.Trim(), owner.AboutWowNameBox.Text.Trim(), cancellationToken));
			// A null character means CallAsync already handled an API error, so the challenge
			// state is left as it was.
			if (character != null)
			{
				owner.isSettingsLoaded = true;
				owner.themeName = character.ProfileUrl;
				owner.AboutWowHintText.Text = character.DisplayName;
			}
		}

		public async Task VerifyAsync(CancellationToken cancellationToken)
		{
			WowCharacter character = await CallAsync(() => owner.ApiClient.VerifyWowLinkAsync(owner.activityDetails, cancellationToken));
			if (character != null)
			{
				owner.isSettingsLoaded = false;
				// Append does not check for an existing entry with the same character.
				owner.LinkRecords = owner.LinkRecords.Append(character).ToList();
				owner.AboutWowHintText.Text = string.Empty;
			}
		}

		/// <summary>
		/// Turns an ApiException into a null result and a localized hint; WowErrorKey3 also ends
		/// the challenge state. Other exceptions, including cancellation, propagate to the click
		/// handler.
		/// </summary>
		private async Task<WowCharacter> CallAsync(Func<Task<WowCharacter>> call)
		{
			try
			{
				return await call();
			}
			catch (ApiException ex)
			{
				if (ex.ErrorCode == StringTable.WowErrorKey3())
				{
					owner.isSettingsLoaded = false;
				}
				owner.AboutWowHintText.Text = LocalizeWowMessage(ex.ErrorCode);
				return null;
			}
		}
	}
}
