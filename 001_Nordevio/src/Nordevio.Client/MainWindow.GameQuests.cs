/*
 * Builds the quest and reward pieces of the main window. It turns quest metrics, operators, game
 * keys and provider names into display text, and it overlays a prompt on reward cards whose quest
 * needs a linked account that is missing. BuildRewardCard chains RequiresRiotLink, GetProviderKey,
 * HasAccountProvider and HasGameAccount against TunnelList and LinkRecords to choose a plain card,
 * a captioned card or a card with a banner. BuildOptionsCard shows the focus-game choices as
 * buttons that share an OptionsCardContext. A choice takes two clicks within four seconds before
 * SetFocusGameAsync runs, and that method then reloads the rewards. Text goes through PickText and
 * Localize, which both depend on Localizer.IsPersian, and RtlFlow sets layout direction from the
 * same flag.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ApiClient;
using App.Models;
using Resources;

namespace Nordevio.Client;
public partial class MainWindow : Window
{
    /// <summary>
    /// Lower-cases the metric, with null treated as empty, and compares it with a fixed series of
    /// StringTable keys; the first match returns its paired label. Most labels pass through
    /// Localize, but one pairing returns its StringTable text as is. An unknown metric returns the
    /// argument itself with its original casing, so null comes back as null.
    /// </summary>
    private static string ResolveMetricLabel(string metric)
    {
        string key = (metric ?? string.Empty).ToLowerInvariant();
        if (key == StringTable.Ng()) return Localize(StringTable.mC());
        if (key == StringTable.NI()) return Localize(StringTable.NV());
        if (key == StringTable.Nj()) return Localize(StringTable.Nv());
        if (key == StringTable.Nk()) return Localize(StringTable.NW());
        if (key == StringTable.NN()) return Localize(StringTable.Nw());
        if (key == StringTable.NO()) return Localize(StringTable.NX());
        if (key == StringTable.Np()) return Localize(StringTable.Nx());
        if (key == StringTable.NQ()) return Localize(StringTable.NY());
        if (key == StringTable.No()) return Localize(StringTable.Ny());
        if (key == StringTable.NH()) return Localize(StringTable.NZ());
        if (key == StringTable.Nh()) return Localize(StringTable.Nz());
        if (key == StringTable.Nq()) return Localize(StringTable.nA());
        if (key == StringTable.NP()) return StringTable.na();
        if (key == StringTable.NL()) return Localize(StringTable.nB());
        if (key == StringTable.Ni()) return Localize(StringTable.nb());
        if (key == StringTable.NR()) return Localize(StringTable.nC());
        if (key == StringTable.NS()) return Localize(StringTable.nc());
        if (key == StringTable.Nr()) return Localize(StringTable.nD());
        if (key == StringTable.NJ()) return Localize(StringTable.nd());
        if (key == StringTable.Nt()) return Localize(StringTable.nE());
        if (key == StringTable.NU()) return Localize(StringTable.ne());
        if (key == StringTable.Nl()) return Localize(StringTable.nF());
        if (key == StringTable.Ns()) return Localize(StringTable.nf());
        if (key == StringTable.NT()) return Localize(StringTable.nG());
        if (key == StringTable.NK()) return Localize(StringTable.ng());
        if (key == StringTable.Nn()) return Localize(StringTable.nH());
        if (key == StringTable.NM()) return Localize(StringTable.nh());
        if (key == StringTable.Nm()) return Localize(StringTable.nI());
        if (key == StringTable.Nu()) return Localize(StringTable.ni());
        return metric;
    }

    /// <summary>
    /// The game fragment is localized here on its own and then localized again as part of the whole
    /// string. The Completed flag alone picks the branch: a quest showing 7 of 5 but not flagged
    /// complete still gets the counting form.
    /// </summary>
    private static string BuildProgressText(MetricProgress progress)
    {
        string label = ResolveMetricLabel(progress.Metric);
        // Negative values are clamped to zero before formatting. For example, Target -3 and
        // DisplayProgress 5 give target 0 and current 5.
        int target = Math.Max(0, progress.Target);
        int current = Math.Max(0, progress.DisplayProgress);
        string game = string.IsNullOrWhiteSpace(progress.GameKey) ? string.Empty : Localize(StringTable.nJ() + NormalizeGameKey(progress.GameKey));
        string operatorText = LocalizeOperator(progress.Operator);
        if (!progress.Completed)
        {
            // The same format string is used for all three numbers. Target appears twice: once
            // after the current count and once after the operator text.
            string numberFormat = StringTable.LoadCachedString996();
            string text = label
                + game
                + StringTable.LoadCachedString1035()
                + current.ToString(numberFormat)
                + StringTable.LoadCachedString1002()
                + target.ToString(numberFormat)
                + StringTable.LoadCachedString1035()
                + operatorText
                + StringTable.TextAt7070()
                + target.ToString(numberFormat);
            return Localize(text);
        }
        return Localize(label + game + StringTable.nj());
    }

    /// <summary>
    /// Comparison uses the trimmed, lower-cased key. Two aliases map to one shared result, and an
    /// unmatched key is returned in its original untrimmed form, with null becoming empty.
    /// </summary>
    private static string NormalizeGameKey(string key)
    {
        string normalized = (key ?? string.Empty).Trim().ToLowerInvariant();
        if (normalized == StringTable.LoadCachedString927()) return StringTable.nL();
        if (normalized == StringTable.LoadCachedString859()) return StringTable.nl();
        if (normalized == StringTable.LoadCachedString852()) return StringTable.nM();
        if (normalized == StringTable.nK() || normalized == StringTable.nk()) return StringTable.nm();
        if (normalized == StringTable.LoadCachedString888()) return StringTable.nN();
        return key ?? string.Empty;
    }

    /// <summary>
    /// Unlike metrics and game keys, operators are matched exactly and case-sensitively. An unknown
    /// operator is returned unchanged, and a null one concatenates as empty text in
    /// BuildProgressText.
    /// </summary>
    private static string LocalizeOperator(string operatorKey)
    {
        if (operatorKey == StringTable.nn()) return Localize(StringTable.nQ());
        if (operatorKey == StringTable.nO()) return Localize(StringTable.nq());
        if (operatorKey == StringTable.no()) return Localize(StringTable.nR());
        if (operatorKey == StringTable.nP()) return Localize(StringTable.nr());
        if (operatorKey == StringTable.np()) return Localize(StringTable.nS());
        return operatorKey;
    }

    /// <summary>
    /// A fixed set of metrics always needs the link, and each of them also has a label in
    /// ResolveMetricLabel.
    /// </summary>
    private static bool RequiresRiotLink(Quest quest)
    {
        string metric = (quest.Metric ?? string.Empty).ToLowerInvariant();
        if (metric == StringTable.No()
            || metric == StringTable.NP()
            || metric == StringTable.NH()
            || metric == StringTable.Nh()
            || metric == StringTable.NR()
            || metric == StringTable.Nr()
            || metric == StringTable.NQ()
            || metric == StringTable.Nq()
            || metric == StringTable.NL()
            || metric == StringTable.Ni()
            || metric == StringTable.NS())
        {
            return true;
        }
        // A null provider defaults to the same value it is then compared with. So a quest with a
        // GameKey but no Provider returns false, and one with a different provider returns true.
        string provider = (quest.Provider ?? StringTable.ns()).Trim().ToLowerInvariant();
        return !string.IsNullOrWhiteSpace(quest.GameKey) && provider != StringTable.ns();
    }

    /// <summary>
    /// A non-blank JSON string under the nT() metadata key takes priority and is returned trimmed
    /// and lower-cased without checking it against the known providers. Otherwise the Provider
    /// field is normalized: four aliases collapse to Lv(), two collapse to LZ(), and three map to
    /// themselves. Anything else returns null, which BuildRewardCard treats as needing no banner.
    /// </summary>
    private static string GetProviderKey(Quest quest)
    {
        if (quest.Metadata != null
            && quest.Metadata.TryGetValue(StringTable.nT(), out var value)
            && value.ValueKind == JsonValueKind.String
            && !string.IsNullOrWhiteSpace(value.GetString()))
        {
            return value.GetString().Trim().ToLowerInvariant();
        }
        string provider = (quest.Provider ?? string.Empty).Trim().ToLowerInvariant();
        if (provider == StringTable.Lz() || provider == StringTable.LT() || provider == StringTable.lA() || provider == StringTable.Lv()) return StringTable.Lv();
        if (provider == StringTable.Ly()) return StringTable.Ly();
        if (provider == StringTable.LZ() || provider == StringTable.LoadCachedString927()) return StringTable.LZ();
        if (provider == StringTable.LoadCachedString888()) return StringTable.LoadCachedString888();
        if (provider == StringTable.la()) return StringTable.la();
        return null;
    }

    /// <summary>
    /// Expects a key produced by GetProviderKey. A key taken from metadata that matches none of
    /// these is shown as its own label.
    /// </summary>
    private static string GetProviderLabel(string provider)
    {
        if (provider == StringTable.Lv()) return StringTable.LY();
        if (provider == StringTable.Ly()) return StringTable.nt();
        if (provider == StringTable.LZ()) return StringTable.nL();
        if (provider == StringTable.LoadCachedString888()) return StringTable.nN();
        if (provider == StringTable.la()) return StringTable.nU();
        return provider;
    }

    /// <summary>
    /// AccountFilter captures the provider so its Matches method can be passed to Any, and the
    /// match ignores case. For the LoadCachedString888 provider, TunnelList is not consulted: any
    /// entry in LinkRecords counts.
    /// </summary>
    private bool HasAccountProvider(string provider)
    {
        var filter = new AccountFilter();
        filter.Provider = provider;
        if (filter.Provider != StringTable.LoadCachedString888())
        {
            return TunnelList.Any(filter.Matches);
        }
        return LinkRecords.Count > 0;
    }

    /// <summary>
    /// Only the LoadCachedString852 game, compared ignoring case, can return true; every other game
    /// key returns false.
    /// </summary>
    private bool HasGameAccount(Quest quest)
    {
        if (string.Equals(quest.GameKey, StringTable.LoadCachedString852(), StringComparison.OrdinalIgnoreCase))
        {
            return TunnelList.Any(DelegateCache2.Instance.IsProviderAndStatusMatch);
        }
        return false;
    }

    /// <summary>
    /// The decision runs in order. No required link or no resolvable provider gives the bare card.
    /// The LoadCachedString888 provider with a link record gives the captioned card. An existing
    /// provider account without the game-account case gives the bare card. Everything else falls
    /// through to the banner overlay.
    /// </summary>
    private Border BuildRewardCard(Quest quest)
    {
        Border card = CreateRewardCard(quest);
        string provider = RequiresRiotLink(quest) ? GetProviderKey(quest) : null;
        // True only when the provider account exists and HasGameAccount also matches, so it
        // implies a known provider with an account present.
        bool needsGameAccount = provider != null && HasAccountProvider(provider) && HasGameAccount(quest);
        if (provider == StringTable.LoadCachedString888() && HasAccountProvider(StringTable.LoadCachedString888()))
        {
            return WrapWithCaption(card);
        }
        // The && binds tighter than ||. For example, provider Lv() with no matching TunnelList
        // account is not null and has no account, so the method continues to the banner.
        if (provider == null || HasAccountProvider(provider) && !needsGameAccount)
        {
            return card;
        }

        FontFamily font = (FontFamily)FindResource(StringTable.TextAt7317());
        string providerLabel = GetProviderLabel(provider);
        // Only the Lv() provider gets an enabled button with the LoadCachedString992 style. Every
        // other provider shows a disabled button with the alternate style, including the
        // game-account case.
        bool canLink = provider == StringTable.Lv();
        // The card's own margin is moved to the outer wrapper so that the card sits flush under
        // the banner while the whole unit keeps the original spacing.
        Thickness cardMargin = card.Margin;
        card.Margin = new Thickness(0);

        var message = new TextBlock
        {
            Text = needsGameAccount ? Localize(StringTable.nv()) : Localize(StringTable.nu() + providerLabel + StringTable.nV()),
            Foreground = Brushes.White,
            FontSize = 11.2,
            FontWeight = FontWeights.SemiBold,
            TextWrapping = TextWrapping.Wrap,
            FlowDirection = RtlFlow,
            TextAlignment = TextAlignment.Left,
            FontFamily = font,
            VerticalAlignment = VerticalAlignment.Center
        };
        var icon = new TextBlock
        {
            Text = StringTable.TextAt10600(),
            FontFamily = new FontFamily(StringTable.Ff()),
            FontSize = 20,
            Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(StringTable.LoadCachedString1022())),
            Margin = new Thickness(0, 0, 12, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        var actionButton = new Button
        {
            Width = 112,
            Height = 36,
            Margin = new Thickness(0, 0, 14, 0),
            FontFamily = font,
            FontSize = 10.5,
            FlowDirection = RtlFlow,
            VerticalAlignment = VerticalAlignment.Center,
            Content = needsGameAccount ? Localize(StringTable.nX()) : canLink ? Localize(StringTable.nw()) : Localize(StringTable.nW()),
            IsEnabled = canLink,
            Style = (Style)FindResource(canLink ? StringTable.LoadCachedString992() : StringTable.LoadCachedString991())
        };
        // The two cases attach different handlers. The game-account banner gets the shared
        // OpenLinkOnClick delegate and every other banner gets AboutSteamLinkButton_Click.
        if (needsGameAccount)
        {
            actionButton.Click += DelegateCache2.Instance.OpenLinkOnClick;
        }
        else
        {
            actionButton.Click += AboutSteamLinkButton_Click;
        }

        // The row is forced LeftToRight so the columns stay in the order button, message, icon
        // whatever the language. Only the message text itself follows RtlFlow.
        var row = new Grid { FlowDirection = FlowDirection.LeftToRight };
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        Grid.SetColumn(actionButton, 0);
        Grid.SetColumn(message, 1);
        Grid.SetColumn(icon, 2);
        row.Children.Add(actionButton);
        row.Children.Add(message);
        row.Children.Add(icon);

        var banner = new Border
        {
            Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(StringTable.nx())),
            CornerRadius = new CornerRadius(13),
            Padding = new Thickness(18, 10, 18, 10),
            Child = row
        };

        // A Grid with no row or column definitions puts both children in one cell. The banner is
        // added second, so it draws on top of the card.
        var overlay = new Grid();
        overlay.Children.Add(card);
        overlay.Children.Add(banner);

        return new Border
        {
            Child = overlay,
            Margin = cardMargin,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            FlowDirection = FlowDirection.LeftToRight
        };
    }

    /// <summary>
    /// Each card gets its own context, so the armed-button state of one options card never affects
    /// another. The first button carries a null key, which is passed to SetFocusGameAsync when
    /// confirmed. The remaining buttons follow Selection.Options in order. CreateButton disables
    /// every button when CanChange is false.
    /// </summary>
    private Border BuildOptionsCard(FocusGame game)
    {
        var context = new OptionsCardContext();
        context.Selection = game;
        context.Owner = this;
        context.ButtonFont = (FontFamily)FindResource(StringTable.TextAt7317());
        var optionsPanel = new WrapPanel
        {
            FlowDirection = RtlFlow,
            Margin = new Thickness(0, 8, 0, 0)
        };
        context.ActiveButton = null;
        context.ActiveLabel = string.Empty;
        context.Timer = null;
        optionsPanel.Children.Add(context.CreateButton(Localize(StringTable.nY()), null));
        foreach (GameOption option in context.Selection.Options)
        {
            optionsPanel.Children.Add(context.CreateButton(option.Label, option.Key));
        }

        // CanChange takes priority over Reason. Two known reasons get specific hints, and any
        // other reason, including null, gets the same OB() text that SetFocusGameAsync shows on
        // failure.
        string hint;
        if (context.Selection.CanChange)
        {
            hint = Localize(StringTable.ny());
        }
        else if (context.Selection.Reason == StringTable.nZ())
        {
            hint = Localize(StringTable.OA());
        }
        else if (context.Selection.Reason == StringTable.nz())
        {
            hint = Localize(StringTable.Oa());
        }
        else
        {
            hint = Localize(StringTable.OB());
        }

        var content = new StackPanel { FlowDirection = RtlFlow };
        content.Children.Add(new TextBlock
        {
            Text = Localize(StringTable.Ob()),
            Foreground = Brushes.White,
            FontSize = 13,
            FontWeight = FontWeights.Bold,
            FontFamily = context.ButtonFont
        });
        content.Children.Add(new TextBlock
        {
            Text = hint,
            Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(StringTable.OC())),
            FontSize = 10.5,
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 4, 0, 0),
            FontFamily = context.ButtonFont
        });
        content.Children.Add(optionsPanel);

        return new Border
        {
            Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(StringTable.Oc())),
            CornerRadius = new CornerRadius(13),
            Padding = new Thickness(16, 12, 16, 6),
            Margin = new Thickness(0, 0, 0, 10),
            Child = content
        };
    }

    /// <summary>
    /// Does nothing if the status text element is not present. The first TunnelList entry matching
    /// IsRiotAccount counts as the linked account. When the account exists but has a blank
    /// DisplayName, a fallback text is shown. When no account is linked, isRamAutoClean chooses the
    /// message and also swaps the ID row for the verify button.
    /// </summary>
    private void UpdateRiotStatusDisplay()
    {
        if (AboutRiotStatusText == null)
        {
            return;
        }
        LinkedAccount account = TunnelList.FirstOrDefault(DelegateCache2.Instance.IsRiotAccount);
        bool linked = account != null;
        AboutRiotStatusText.Text = linked
            ? (string.IsNullOrWhiteSpace(account.DisplayName) ? Localize(StringTable.OE()) : account.DisplayName)
            : isRamAutoClean ? Localize(StringTable.Od()) : Localize(StringTable.OD());
        AboutRiotDisconnectButton.Visibility = linked ? Visibility.Visible : Visibility.Collapsed;
        AboutRiotLinkPanel.Visibility = linked ? Visibility.Collapsed : Visibility.Visible;
        AboutRiotIdRow.Visibility = isRamAutoClean ? Visibility.Collapsed : Visibility.Visible;
        AboutRiotVerifyButton.Visibility = isRamAutoClean ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Two codes share one message. Any unknown or null code falls back to the generic OM()
    /// message.
    /// </summary>
    private static string LocalizeErrorMessage(string code)
    {
        if (code == StringTable.Oe()) return Localize(StringTable.Oi());
        if (code == StringTable.Of()) return Localize(StringTable.OJ());
        if (code == StringTable.OG()) return Localize(StringTable.Oj());
        if (code == StringTable.Og()) return Localize(StringTable.OK());
        if (code == StringTable.OF()) return Localize(StringTable.Ok());
        if (code == StringTable.OH()) return Localize(StringTable.OL());
        if (code == StringTable.Oh() || code == StringTable.OI()) return Localize(StringTable.Ol());
        return Localize(StringTable.OM());
    }

    /// <summary>
    /// When Localizer.IsPersian is false, the text goes through PersianTextConverter.Convert; when
    /// it is true, the text is returned unchanged.
    /// </summary>
    private static string Localize(string text)
    {
        if (!Localizer.IsPersian)
        {
            return PersianTextConverter.Convert(text);
        }
        return text;
    }

    /// <summary>
    /// The English text is used only when IsPersian is false and the English text is not blank. It
    /// is trimmed but not passed through Localize; for example, "  Win " becomes "Win". Otherwise
    /// the second argument is localized and returned.
    /// </summary>
    private static string PickText(string english, string persian)
    {
        if (Localizer.IsPersian || string.IsNullOrWhiteSpace(english))
        {
            return Localize(persian);
        }
        return english.Trim();
    }

    private static string GetTitle(Quest quest)
    {
        return PickText(quest.TitleEn, TrimOrDefaultTitle(quest.Key, quest.Title));
    }

    private static string GetDescription(Quest quest)
    {
        return PickText(quest.DescriptionEn, TrimOrDefaultCaption(quest.Key, quest.Description));
    }

    private static string GetOptionTitle(Achievement achievement)
    {
        return PickText(achievement.TitleEn, TrimOrDefaultTitle(achievement.Key, achievement.Title));
    }

    private static string GetOptionDescription(Achievement achievement)
    {
        return PickText(achievement.DescriptionEn, TrimOrDefaultCaption(achievement.Key, achievement.Description));
    }

    /// <summary>
    /// A blank title falls back to the key with underscores and hyphens turned into spaces, so
    /// "daily_win-3" becomes "daily win 3". If both are null the result is empty.
    /// </summary>
    private static string TrimOrDefaultTitle(string key, string title)
    {
        return string.IsNullOrWhiteSpace(title) ? (key ?? string.Empty).Replace('_', ' ').Replace('-', ' ').Trim() : title.Trim();
    }

    /// <summary>
    /// Unlike titles, a blank caption has no key-based fallback, so the key argument does not
    /// affect the result.
    /// </summary>
    private static string TrimOrDefaultCaption(string key, string caption)
    {
        return string.IsNullOrWhiteSpace(caption) ? string.Empty : caption.Trim();
    }

    /// <summary>
    /// RightToLeft only when Localizer.IsPersian is true; otherwise LeftToRight.
    /// </summary>
    private static FlowDirection RtlFlow
    {
        get
        {
            if (!Localizer.IsPersian)
            {
                return FlowDirection.LeftToRight;
            }
            return FlowDirection.RightToLeft;
        }
    }

    /// <summary>
    /// A failed call is logged and reported in the status text. LoadRewardsAsync(true) then runs on
    /// both paths, so the cards are rebuilt from a fresh load either way. Exceptions from the
    /// reload itself are not caught here.
    /// </summary>
    private async Task SetFocusGameAsync(string gameKey)
    {
        try
        {
            await ApiClient.SetFocusGameAsync(activityDetails, gameKey);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.og(), "rewards.focus_game_failed", ex, null, null);
            SetStatusText(Localize(StringTable.OB()));
        }
        await LoadRewardsAsync(true);
    }

    private sealed class AccountFilter
    {
        public string Provider;

        internal bool Matches(LinkedAccount account)
        {
            return string.Equals(account.Provider, Provider, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Holds the state that every button of one options card shares: at most one armed button, its
    /// original label, and the timer that disarms it.
    /// </summary>
    private sealed class OptionsCardContext
    {
        public FocusGame Selection;
        public MainWindow Owner;
        public FontFamily ButtonFont;
        public Button ActiveButton;
        public string ActiveLabel;
        public System.Windows.Threading.DispatcherTimer Timer;

        internal Button CreateButton(string label, string key)
        {
            var button = new Button
            {
                Content = label,
                Tag = key,
                IsEnabled = Selection.CanChange,
                MinWidth = 88,
                Height = 32,
                Margin = new Thickness(0, 0, 8, 8),
                FontFamily = ButtonFont,
                FontSize = 10.5,
                Style = (Style)Owner.FindResource(StringTable.LoadCachedString991())
            };
            button.Click += OnOptionClick;
            return button;
        }

        /// <summary>
        /// Clicks follow a two-step confirm. The first click on button A arms it, shows the prompt
        /// and starts a four-second timer. A second click on A within that time restores its label,
        /// disables it and sends its key. Clicking button B while A is armed disarms A and arms B
        /// instead. ResetActive runs before the branch so the previously armed label is restored on
        /// every path.
        /// </summary>
        private async void OnOptionClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            bool confirmed = ReferenceEquals(ActiveButton, button);
            ResetActive();
            if (!confirmed)
            {
                ActiveButton = button;
                // Stores the label only if Content is a string; otherwise null is saved and
                // written back on reset.
                ActiveLabel = button.Content as string;
                button.Content = Localize("Click again to confirm");
                Timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(4) };
                Timer.Tick += (_, _) => ResetActive();
                Timer.Start();
                return;
            }
            // The confirmed button is not re-enabled here, so a second request cannot be started
            // from it while the first is running.
            button.IsEnabled = false;
            await Owner.SetFocusGameAsync(button.Tag as string);
        }

        /// <summary>
        /// Stops the timer and drops it, so a tick from an earlier arming cannot reset a newer one.
        /// It also puts the saved label back on the armed button before clearing the state.
        /// </summary>
        private void ResetActive()
        {
            Timer?.Stop();
            if (ActiveButton != null)
            {
                ActiveButton.Content = ActiveLabel;
            }
            ActiveButton = null;
            ActiveLabel = string.Empty;
            Timer = null;
        }
    }
}
