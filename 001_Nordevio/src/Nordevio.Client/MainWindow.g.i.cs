namespace Nordevio.Client {
    
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            ((System.Windows.Controls.Border)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.TitleBar_MouseLeftButtonDown);
            return;
            case 2:
            this.LanguageButton = ((System.Windows.Controls.Button)(target));
            this.LanguageButton.Click += new System.Windows.RoutedEventHandler(this.OnLanguageClick);
            return;
            case 3:
            this.SaveLogsButton = ((System.Windows.Controls.Button)(target));
            this.SaveLogsButton.Click += new System.Windows.RoutedEventHandler(this.SaveLogsButton_Click);
            return;
            case 4:
            this.DiagnosticsButton = ((System.Windows.Controls.Button)(target));
            this.DiagnosticsButton.Click += new System.Windows.RoutedEventHandler(this.DiagnosticsButton_Click);
            return;
            case 5:
            this.ServerStatusButton = ((System.Windows.Controls.Button)(target));
            this.ServerStatusButton.Click += new System.Windows.RoutedEventHandler(this.ServerStatusButton_Click);
            return;
            case 6:
            this.TopCoinButton = ((System.Windows.Controls.Button)(target));
            this.TopCoinButton.Click += new System.Windows.RoutedEventHandler(this.TopCoinButton_Click);
            return;
            case 7:
            this.TopCoinBalanceText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 8:
            this.RequestGameAppButton = ((System.Windows.Controls.Button)(target));
            this.RequestGameAppButton.Click += new System.Windows.RoutedEventHandler(this.RequestGameAppButton_Click);
            return;
            case 9:
            this.NotificationsButton = ((System.Windows.Controls.Button)(target));
            this.NotificationsButton.Click += new System.Windows.RoutedEventHandler(this.NotificationsButton_Click);
            return;
            case 10:
            this.NotificationUnreadDot = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 11:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.MinimizeWindowButton_Click);
            return;
            case 12:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CloseWindowButton_Click);
            return;
            case 13:
            this.AuthShell = ((System.Windows.Controls.Grid)(target));
            return;
            case 14:
            this.ApiStatusDot = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 15:
            this.ApiStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 16:
            this.LoginTextBox = ((System.Windows.Controls.TextBox)(target));
            this.LoginTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.LoginTextBox_TextChanged);
            return;
            case 17:
            this.LoginPlaceholder = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 18:
            this.LoginPasswordBox = ((System.Windows.Controls.PasswordBox)(target));
            this.LoginPasswordBox.PasswordChanged += new System.Windows.RoutedEventHandler(this.LoginPasswordBox_PasswordChanged);
            return;
            case 19:
            this.LoginPasswordVisibleTextBox = ((System.Windows.Controls.TextBox)(target));
            this.LoginPasswordVisibleTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.LoginPasswordVisibleTextBox_TextChanged);
            return;
            case 20:
            this.LoginPasswordPlaceholder = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 21:
            this.ToggleLoginPasswordButton = ((System.Windows.Controls.Button)(target));
            this.ToggleLoginPasswordButton.Click += new System.Windows.RoutedEventHandler(this.ToggleLoginPasswordButton_Click);
            return;
            case 22:
            this.RememberMeCheckBox = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 23:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ForgotPassword_Click);
            return;
            case 24:
            this.LoginButton = ((System.Windows.Controls.Button)(target));
            this.LoginButton.Click += new System.Windows.RoutedEventHandler(this.LoginButton_Click);
            return;
            case 25:
            this.LoginMessage = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 26:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AuthSwitchToRegister_Click);
            return;
            case 27:
            this.DashboardShell = ((System.Windows.Controls.Grid)(target));
            return;
            case 28:
            this.SidebarColumn = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 29:
            this.SidebarPanel = ((System.Windows.Controls.Border)(target));
            this.SidebarPanel.MouseEnter += new System.Windows.Input.MouseEventHandler(this.SidebarPanel_MouseEnter);
            this.SidebarPanel.MouseLeave += new System.Windows.Input.MouseEventHandler(this.SidebarPanel_MouseLeave);
            return;
            case 30:
            this.SidebarRootGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 31:
            this.SidebarBrandStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 32:
            this.SidebarCollapseButton = ((System.Windows.Controls.Button)(target));
            this.SidebarCollapseButton.Click += new System.Windows.RoutedEventHandler(this.SidebarCollapseButton_Click);
            return;
            case 33:
            this.SidebarNavStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 34:
            this.HomeNavButton = ((System.Windows.Controls.Button)(target));
            this.HomeNavButton.Click += new System.Windows.RoutedEventHandler(this.HomeNavButton_Click);
            return;
            case 35:
            this.DownloadNavButton = ((System.Windows.Controls.Button)(target));
            this.DownloadNavButton.Click += new System.Windows.RoutedEventHandler(this.DownloadNavButton_Click);
            return;
            case 36:
            this.ConsoleNavButton = ((System.Windows.Controls.Button)(target));
            this.ConsoleNavButton.Click += new System.Windows.RoutedEventHandler(this.OnConnectClick);
            return;
            case 37:
            this.DnsNavButton = ((System.Windows.Controls.Button)(target));
            this.DnsNavButton.Click += new System.Windows.RoutedEventHandler(this.OnWindowLoaded);
            return;
            case 38:
            this.VlanNavButton = ((System.Windows.Controls.Button)(target));
            this.VlanNavButton.Click += new System.Windows.RoutedEventHandler(this.OnVlanNavClick);
            return;
            case 39:
            this.NetworkAnalyzerNavButton = ((System.Windows.Controls.Button)(target));
            this.NetworkAnalyzerNavButton.Click += new System.Windows.RoutedEventHandler(this.NetworkAnalyzerNavButton_Click);
            return;
            case 40:
            this.PcBoostNavButton = ((System.Windows.Controls.Button)(target));
            this.PcBoostNavButton.Click += new System.Windows.RoutedEventHandler(this.PcBoostNavButton_Click);
            return;
            case 41:
            this.RewardsNavButton = ((System.Windows.Controls.Button)(target));
            this.RewardsNavButton.Click += new System.Windows.RoutedEventHandler(this.RewardsNavButton_Click);
            return;
            case 42:
            this.ProfileNavButton = ((System.Windows.Controls.Button)(target));
            this.ProfileNavButton.Click += new System.Windows.RoutedEventHandler(this.ProfileNavButton_Click);
            return;
            case 43:
            this.SettingsNavButton = ((System.Windows.Controls.Button)(target));
            this.SettingsNavButton.Click += new System.Windows.RoutedEventHandler(this.SettingsNavButton_Click);
            return;
            case 44:
            this.AboutNavButton = ((System.Windows.Controls.Button)(target));
            this.AboutNavButton.Click += new System.Windows.RoutedEventHandler(this.AboutNavButton_Click);
            return;
            case 45:
            this.SidebarUserCard = ((System.Windows.Controls.Button)(target));
            this.SidebarUserCard.Click += new System.Windows.RoutedEventHandler(this.SidebarUserCard_Click);
            return;
            case 46:
            this.SidebarUserCardGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 47:
            this.SidebarUserAvatarCircle = ((System.Windows.Controls.Border)(target));
            return;
            case 48:
            this.SidebarConnectionStatusDot = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 49:
            this.SidebarUserDetailsGrid = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 50:
            this.SidebarUsernameText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 51:
            this.SidebarSubscriptionText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 52:
            this.SidebarAvatarBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 53:
            this.SidebarUserInitialText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 54:
            this.SidebarConnectionStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 55:
            this.HomePage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 56:
            this.SystemProxyNotice = ((System.Windows.Controls.Border)(target));
            return;
            case 57:
            this.GameSearchTextBox = ((System.Windows.Controls.TextBox)(target));
            this.GameSearchTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.GameSearchTextBox_TextChanged);
            return;
            case 58:
            this.GameSearchPlaceholder = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 59:
            this.VisibleGamesListBox = ((System.Windows.Controls.ListBox)(target));
            this.VisibleGamesListBox.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.VisibleGamesListBox_PreviewMouseLeftButtonDown);
            this.VisibleGamesListBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.VisibleGamesListBox_SelectionChanged);
            return;
            case 61:
            this.GameComboBox = ((System.Windows.Controls.ComboBox)(target));
            this.GameComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.GameComboBox_SelectionChanged);
            return;
            case 62:
            this.GameSearchResultsListBox = ((System.Windows.Controls.ListBox)(target));
            this.GameSearchResultsListBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.GameSearchResultsListBox_SelectionChanged);
            return;
            case 63:
            this.SelectedGameIconImage = ((System.Windows.Controls.Image)(target));
            return;
            case 64:
            this.SelectedGameNameText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 65:
            this.AppSearchTextBox = ((System.Windows.Controls.TextBox)(target));
            this.AppSearchTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.AppSearchTextBox_TextChanged);
            return;
            case 66:
            this.AppSearchPlaceholder = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 67:
            this.AppCountNumberText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 68:
            this.AppsListBox = ((System.Windows.Controls.ItemsControl)(target));
            return;
            case 71:
            this.ContinueToServerButton = ((System.Windows.Controls.Button)(target));
            this.ContinueToServerButton.Click += new System.Windows.RoutedEventHandler(this.ContinueToServerButton_Click);
            return;
            case 72:
            this.ServerPage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 73:
            this.BackToStep1Button = ((System.Windows.Controls.Button)(target));
            this.BackToStep1Button.Click += new System.Windows.RoutedEventHandler(this.BackToStep1Button_Click);
            return;
            case 74:
            this.CurrentConnectionButton = ((System.Windows.Controls.Button)(target));
            this.CurrentConnectionButton.Click += new System.Windows.RoutedEventHandler(this.CurrentConnectionButton_Click);
            return;
            case 75:
            this.ServerModeAutoCard = ((System.Windows.Controls.Border)(target));
            this.ServerModeAutoCard.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.ServerModeAutoCard_Click);
            return;
            case 76:
            this.ServerModeAutoRing = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 77:
            this.ServerModeAutoDot = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 78:
            this.ServerModeManualCard = ((System.Windows.Controls.Border)(target));
            this.ServerModeManualCard.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.ServerModeManualCard_Click);
            return;
            case 79:
            this.ServerModeManualRing = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 80:
            this.ServerModeManualDot = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 81:
            this.ServerAutoTestStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 82:
            this.TestAllServersButton = ((System.Windows.Controls.Button)(target));
            this.TestAllServersButton.Click += new System.Windows.RoutedEventHandler(this.TestAllServersButton_Click);
            return;
            case 83:
            this.TestServersProgressText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 84:
            this.ServerRegionBackButton = ((System.Windows.Controls.Button)(target));
            this.ServerRegionBackButton.Click += new System.Windows.RoutedEventHandler(this.ServerRegionBackButton_Click);
            return;
            case 85:
            this.ServerSearchTextBox = ((System.Windows.Controls.TextBox)(target));
            this.ServerSearchTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.ServerSearchTextBox_TextChanged);
            return;
            case 86:
            this.ServerSearchHint = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 87:
            this.ServerListHeaderRow = ((System.Windows.Controls.Grid)(target));
            return;
            case 88:
            this.ServersListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 90:
            this.ServerRegionListBox = ((System.Windows.Controls.ListBox)(target));
            this.ServerRegionListBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.ServerRegionListBox_SelectionChanged);
            return;
            case 91:
            this.ServerCountryFilterComboBox = ((System.Windows.Controls.ComboBox)(target));
            this.ServerCountryFilterComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.ServerCountryFilterComboBox_SelectionChanged);
            return;
            case 92:
            this.ServerPageSelectedGameImage = ((System.Windows.Controls.Image)(target));
            return;
            case 93:
            this.ServerPageSelectedGameText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 94:
            this.ServerPageSelectedAppsCountText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 95:
            this.ServerPageSelectedAppsList = ((System.Windows.Controls.ItemsControl)(target));
            return;
            case 97:
            this.ConnectButton = ((System.Windows.Controls.Button)(target));
            this.ConnectButton.Click += new System.Windows.RoutedEventHandler(this.ConnectButton_Click);
            return;
            case 98:
            this.TunnelTestStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 99:
            this.ConnectingPage = ((System.Windows.Controls.Grid)(target));
            return;
            case 100:
            this.ConnectProgressArc = ((System.Windows.Shapes.Path)(target));
            return;
            case 101:
            this.ConnectProgressText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 102:
            this.ForceDisconnectButton = ((System.Windows.Controls.Button)(target));
            this.ForceDisconnectButton.Click += new System.Windows.RoutedEventHandler(this.ForceDisconnectButton_Click);
            return;
            case 103:
            this.ConnectStageText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 104:
            this.ConnectStepPrepareText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 105:
            this.ConnectStepServerText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 106:
            this.ConnectStepOptimizeText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 107:
            this.ConnectStepFinalizeText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 108:
            this.ConnectedPage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 109:
            this.ConnectedBrowseButton = ((System.Windows.Controls.Button)(target));
            this.ConnectedBrowseButton.Click += new System.Windows.RoutedEventHandler(this.ChangeServerButton_Click);
            return;
            case 110:
            this.ConnectedPopoutButton = ((System.Windows.Controls.Button)(target));
            this.ConnectedPopoutButton.Click += new System.Windows.RoutedEventHandler(this.OnConnectButtonClick);
            return;
            case 111:
            this.ConnectedHeroBannerBorder = ((System.Windows.Controls.Border)(target));
            this.ConnectedHeroBannerBorder.SizeChanged += new System.Windows.SizeChangedEventHandler(this.ConnectedHeroBannerBorder_SizeChanged);
            return;
            case 112:
            this.ConnectedHeroBannerContent = ((System.Windows.Controls.Grid)(target));
            return;
            case 113:
            this.ConnectedGameBannerImage = ((System.Windows.Controls.Image)(target));
            return;
            case 114:
            this.ConnectedGameImage = ((System.Windows.Controls.Image)(target));
            return;
            case 115:
            this.ConnectedGameNameText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 116:
            this.ConnectedUptimeText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 117:
            this.RiotFriendListPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 118:
            this.RiotFriendListCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.RiotFriendListCheckBox.Checked += new System.Windows.RoutedEventHandler(this.RiotFriendListCheckBox_Changed);
            this.RiotFriendListCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.RiotFriendListCheckBox_Changed);
            return;
            case 119:
            this.ConnectedGraphYTopText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 120:
            this.ConnectedGraphYUpperText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 121:
            this.ConnectedGraphYMiddleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 122:
            this.ConnectedGraphYLowerText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 123:
            this.ConnectedGraphYBottomText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 124:
            this.ConnectedGraphCanvas = ((System.Windows.Controls.Canvas)(target));
            return;
            case 125:
            this.ConnectedPingPolyline = ((System.Windows.Shapes.Polyline)(target));
            return;
            case 126:
            this.ConnectedLossPolyline = ((System.Windows.Shapes.Polyline)(target));
            return;
            case 127:
            this.ConnectedJitterPolyline = ((System.Windows.Shapes.Polyline)(target));
            return;
            case 128:
            this.ConnectedPingText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 129:
            this.ConnectedLossText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 130:
            this.ConnectedJitterText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 131:
            this.ConnectedQualityText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 132:
            this.ConnectedHealthText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 133:
            this.ConnectedInternetHealthText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 134:
            this.ConnectedTunnelHealthText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 135:
            this.ConnectedGameRouteHealthText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 136:
            this.ConnectedServerFlagImage = ((System.Windows.Controls.Image)(target));
            return;
            case 137:
            this.ConnectedServerNameText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 138:
            this.ConnectedServerRegionText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 139:
            this.ConnectedTransportText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 140:
            this.ConnectedIranPingText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 141:
            this.ConnectedTunnelPingText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 142:
            this.ConnectedDownloadText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 143:
            this.ConnectedUploadText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 144:
            this.ConnectedTotalDownloadText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 145:
            this.ConnectedTotalUploadText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 146:
            this.TrafficStatusButton = ((System.Windows.Controls.Button)(target));
            this.TrafficStatusButton.Click += new System.Windows.RoutedEventHandler(this.TrafficStatusButton_Click);
            return;
            case 147:
            this.ConnectedDisconnectButton = ((System.Windows.Controls.Button)(target));
            this.ConnectedDisconnectButton.Click += new System.Windows.RoutedEventHandler(this.ConnectedDisconnectButton_Click);
            return;
            case 148:
            this.ConnectedAppsList = ((System.Windows.Controls.ItemsControl)(target));
            return;
            case 149:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ManageAppsButton_Click);
            return;
            case 150:
            this.DiagnosticsTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 151:
            this.VirtualAdapterText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 152:
            this.ConnectionStateDot = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 153:
            this.ConnectionStateText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 154:
            this.ConnectionDetailsText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 155:
            this.EmergencyDisconnectButton = ((System.Windows.Controls.Button)(target));
            this.EmergencyDisconnectButton.Click += new System.Windows.RoutedEventHandler(this.EmergencyDisconnectButton_Click);
            return;
            case 156:
            this.DownloadConnectedPage = ((System.Windows.Controls.Grid)(target));
            return;
            case 157:
            this.DownloadConnectedSubtitleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 158:
            this.DownloadConnectedUptimeText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 159:
            this.DownloadConnectedPopoutButton = ((System.Windows.Controls.Button)(target));
            this.DownloadConnectedPopoutButton.Click += new System.Windows.RoutedEventHandler(this.OnConnectButtonClick);
            return;
            case 160:
            this.DownloadConnectedGraphYTopText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 161:
            this.DownloadConnectedGraphYUpperText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 162:
            this.DownloadConnectedGraphYMiddleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 163:
            this.DownloadConnectedGraphYLowerText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 164:
            this.DownloadConnectedGraphYBottomText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 165:
            this.DownloadConnectedGraphCanvas = ((System.Windows.Controls.Canvas)(target));
            return;
            case 166:
            this.DownloadConnectedPingPolyline = ((System.Windows.Shapes.Polyline)(target));
            return;
            case 167:
            this.DownloadConnectedLossPolyline = ((System.Windows.Shapes.Polyline)(target));
            return;
            case 168:
            this.DownloadConnectedJitterPolyline = ((System.Windows.Shapes.Polyline)(target));
            return;
            case 169:
            this.DownloadConnectedPingText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 170:
            this.DownloadConnectedLossText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 171:
            this.DownloadConnectedJitterText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 172:
            this.DownloadConnectedQualityText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 173:
            this.DownloadConnectedServerFlagImage = ((System.Windows.Controls.Image)(target));
            return;
            case 174:
            this.DownloadConnectedServerNameText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 175:
            this.DownloadConnectedServerRegionText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 176:
            this.DownloadConnectedDownloadText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 177:
            this.DownloadConnectedUploadText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 178:
            this.DownloadConnectedTotalDownloadText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 179:
            this.DownloadConnectedTotalUploadText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 180:
            this.DownloadConnectedDisconnectButton = ((System.Windows.Controls.Button)(target));
            this.DownloadConnectedDisconnectButton.Click += new System.Windows.RoutedEventHandler(this.ConnectedDisconnectButton_Click);
            return;
            case 181:
            this.DownloadConnectedAppsTitleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 182:
            this.DownloadConnectedAppsSubtitleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 183:
            this.DownloadConnectedAppsList = ((System.Windows.Controls.ItemsControl)(target));
            return;
            case 184:
            this.ConsoleRoutePage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 185:
            this.ConsolePickerView = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 186:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSetupOptionClick);
            return;
            case 187:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSetupOptionClick);
            return;
            case 188:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSetupOptionClick);
            return;
            case 189:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSetupOptionClick);
            return;
            case 190:
            this.ConsoleSetupView = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 191:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSetupBackClick);
            return;
            case 192:
            this.ConsoleSetupTitleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 193:
            this.ConsoleStatusDot = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 194:
            this.ConsoleStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 195:
            this.ConsoleStepsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 196:
            this.ConsoleMethodHotspotButton = ((System.Windows.Controls.Button)(target));
            this.ConsoleMethodHotspotButton.Click += new System.Windows.RoutedEventHandler(this.OnHotspotModeClick);
            return;
            case 197:
            this.ConsoleMethodLanButton = ((System.Windows.Controls.Button)(target));
            this.ConsoleMethodLanButton.Click += new System.Windows.RoutedEventHandler(this.OnLanModeClick);
            return;
            case 198:
            this.ConsoleHotspotSteps = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 199:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnOpenHelpClick);
            return;
            case 200:
            this.ConsoleHotspotStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 201:
            this.ConsoleInstructionText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 202:
            this.ConsoleHotspotPathText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 203:
            this.ConsoleDeviceDot = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 204:
            this.ConsoleDeviceTitleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 205:
            this.ConsoleDeviceDetailText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 206:
            this.ConsoleLanSteps = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 207:
            this.ConsoleLanAdapterText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 208:
            this.ConsoleLanPathText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 209:
            this.ConsoleLanInstructionText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 210:
            this.ConsoleLanIpText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 211:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnCopyLanValueClick);
            return;
            case 212:
            this.ConsoleLanMaskText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 213:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnCopyLanValueClick);
            return;
            case 214:
            this.ConsoleLanGatewayText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 215:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnCopyLanValueClick);
            return;
            case 216:
            this.ConsoleLanDnsText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 217:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnCopyLanValueClick);
            return;
            case 218:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSetupClickAsync);
            return;
            case 219:
            this.ConsoleLanDeviceDot = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 220:
            this.ConsoleLanDeviceTitleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 221:
            this.ConsoleLanDeviceDetailText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 222:
            this.ConsolePickerSlots = ((System.Windows.Controls.Grid)(target));
            return;
            case 223:
            this.ConsolePickerTop = ((System.Windows.Controls.Grid)(target));
            return;
            case 224:
            this.ConsoleTestAllServersButton = ((System.Windows.Controls.Button)(target));
            this.ConsoleTestAllServersButton.Click += new System.Windows.RoutedEventHandler(this.OnRetryClickAsync);
            return;
            case 225:
            this.ConsoleTestServersProgressText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 226:
            this.ConsoleServerCountryFilterComboBox = ((System.Windows.Controls.ComboBox)(target));
            this.ConsoleServerCountryFilterComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnCountryFilterChanged);
            return;
            case 227:
            this.ConsolePickerList = ((System.Windows.Controls.Grid)(target));
            return;
            case 228:
            this.ConsoleServersListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 230:
            this.ConsolePicker = ((Nordevio.Client.Controls.ServerPicker)(target));
            return;
            case 231:
            this.ConsoleConnectButton = ((System.Windows.Controls.Button)(target));
            this.ConsoleConnectButton.Click += new System.Windows.RoutedEventHandler(this.OnStartClickAsync);
            return;
            case 232:
            this.ConsoleRouteInfoText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 233:
            this.DownloadPage = ((System.Windows.Controls.Grid)(target));
            return;
            case 234:
            this.DownloadPickerSlots = ((System.Windows.Controls.Grid)(target));
            return;
            case 235:
            this.DownloadPickerTop = ((System.Windows.Controls.Grid)(target));
            return;
            case 236:
            this.DownloadTestAllServersButton = ((System.Windows.Controls.Button)(target));
            this.DownloadTestAllServersButton.Click += new System.Windows.RoutedEventHandler(this.DownloadTestAllServersButton_Click);
            return;
            case 237:
            this.DownloadTestServersProgressText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 238:
            this.DownloadServerCountryFilterComboBox = ((System.Windows.Controls.ComboBox)(target));
            this.DownloadServerCountryFilterComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.DownloadServerCountryFilterComboBox_SelectionChanged);
            return;
            case 239:
            this.DownloadPickerList = ((System.Windows.Controls.Grid)(target));
            return;
            case 240:
            this.DownloadServersListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 242:
            this.DownloadPicker = ((Nordevio.Client.Controls.ServerPicker)(target));
            return;
            case 243:
            this.DownloadAppSearchTextBox = ((System.Windows.Controls.TextBox)(target));
            this.DownloadAppSearchTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.AppSearchTextBox_TextChanged);
            return;
            case 244:
            this.DownloadAppSearchPlaceholder = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 245:
            this.DownloadAppCountNumberText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 246:
            this.DownloadAppsListBox = ((System.Windows.Controls.ItemsControl)(target));
            return;
            case 249:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.DownloadConnectButton_Click);
            return;
            case 250:
            this.ProfilePage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 251:
            this.ProfileInitialText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 252:
            this.ProfileUsernameText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 253:
            this.ProfileEmailText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 254:
            this.ProfileDeviceText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 255:
            this.ProfileSubscriptionStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 256:
            this.ProfileSubscriptionRemainingText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 257:
            this.ProfileSubscriptionExpiresText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 258:
            this.ProfileReferralLinkText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 259:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CopyReferralLinkButton_Click);
            return;
            case 260:
            this.ProfileReferralRegisteredText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 261:
            this.ProfileReferralRewardedText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 262:
            this.ProfileReferralEarnedText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 263:
            this.ProfileReferralStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 264:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.LogoutButton_Click);
            return;
            case 265:
            this.RewardsPage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 266:
            this.RewardsHeroBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 267:
            this.RewardsBalanceText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 268:
            this.RewardsNextUnlockText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 269:
            this.RewardsNextUnlockProgress = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 270:
            this.RewardsEquippedTitleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 271:
            this.RewardsDailyClaimButton = ((System.Windows.Controls.Button)(target));
            this.RewardsDailyClaimButton.Click += new System.Windows.RoutedEventHandler(this.RewardsDailyClaimButton_Click);
            return;
            case 272:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OpenRewardsShopButton_Click);
            return;
            case 273:
            this.RewardsDailyText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 274:
            this.RewardsLifetimeEarnedText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 275:
            this.RewardsLifetimeSpentText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 276:
            this.RewardsStreakText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 277:
            this.RewardsCommunityContainer = ((System.Windows.Controls.Border)(target));
            return;
            case 278:
            this.RewardsCommunityPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 279:
            this.RewardsCampaignsContainer = ((System.Windows.Controls.Border)(target));
            return;
            case 280:
            this.RewardsCampaignsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 281:
            this.RewardsEarnSourcesPanel = ((System.Windows.Controls.Primitives.UniformGrid)(target));
            return;
            case 282:
            this.RewardsClaimAllButton = ((System.Windows.Controls.Button)(target));
            this.RewardsClaimAllButton.Click += new System.Windows.RoutedEventHandler(this.RewardsClaimAllButton_Click);
            return;
            case 283:
            this.RewardsQuestTabsGrid = ((System.Windows.Controls.Primitives.UniformGrid)(target));
            return;
            case 284:
            this.RewardsEventQuestsTabButton = ((System.Windows.Controls.Button)(target));
            this.RewardsEventQuestsTabButton.Click += new System.Windows.RoutedEventHandler(this.RewardsEventQuestsTabButton_Click);
            return;
            case 285:
            this.RewardsMonthlyQuestsTabButton = ((System.Windows.Controls.Button)(target));
            this.RewardsMonthlyQuestsTabButton.Click += new System.Windows.RoutedEventHandler(this.RewardsMonthlyQuestsTabButton_Click);
            return;
            case 286:
            this.RewardsWeeklyQuestsTabButton = ((System.Windows.Controls.Button)(target));
            this.RewardsWeeklyQuestsTabButton.Click += new System.Windows.RoutedEventHandler(this.RewardsWeeklyQuestsTabButton_Click);
            return;
            case 287:
            this.RewardsDailyQuestsTabButton = ((System.Windows.Controls.Button)(target));
            this.RewardsDailyQuestsTabButton.Click += new System.Windows.RoutedEventHandler(this.RewardsDailyQuestsTabButton_Click);
            return;
            case 288:
            this.RewardsGameQuestsTabButton = ((System.Windows.Controls.Button)(target));
            this.RewardsGameQuestsTabButton.Click += new System.Windows.RoutedEventHandler(this.RewardsGameQuestsTabButton_Click);
            return;
            case 289:
            this.RewardsDailyQuestsView = ((System.Windows.Controls.Grid)(target));
            return;
            case 290:
            this.RewardsDailyQuestsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 291:
            this.RewardsWeeklyQuestsView = ((System.Windows.Controls.Grid)(target));
            return;
            case 292:
            this.RewardsWeeklyQuestsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 293:
            this.RewardsMonthlyQuestsView = ((System.Windows.Controls.Grid)(target));
            return;
            case 294:
            this.RewardsMonthlyQuestsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 295:
            this.RewardsEventQuestsView = ((System.Windows.Controls.Grid)(target));
            return;
            case 296:
            this.RewardsEventQuestsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 297:
            this.RewardsGameQuestsView = ((System.Windows.Controls.Grid)(target));
            return;
            case 298:
            this.RewardsGameQuestsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 299:
            this.RewardsClockText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 300:
            this.RewardsResetCountdownText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 301:
            this.RewardsInlineStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 302:
            this.RewardsWeeklyChestButton = ((System.Windows.Controls.Button)(target));
            this.RewardsWeeklyChestButton.Click += new System.Windows.RoutedEventHandler(this.RewardsWeeklyChestButton_Click);
            return;
            case 303:
            this.RewardsWeeklyChestText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 304:
            this.RewardsWeeklyChestProgress = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 305:
            this.RewardsDailyComboButton = ((System.Windows.Controls.Button)(target));
            this.RewardsDailyComboButton.Click += new System.Windows.RoutedEventHandler(this.RewardsDailyComboButton_Click);
            return;
            case 306:
            this.RewardsDailyComboText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 307:
            this.RewardsDailyComboProgress = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 308:
            this.RewardsSeasonTierText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 309:
            this.RewardsSeasonCoinsText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 310:
            this.RewardsSeasonTitleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 311:
            this.RewardsSeasonProgress = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 312:
            this.RewardsSeasonTiersPanel = ((System.Windows.Controls.WrapPanel)(target));
            return;
            case 313:
            this.RewardsWeekSummaryText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 314:
            this.RewardsMonthSummaryText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 315:
            this.RewardsLeaderboardMeText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 316:
            this.RewardsLeaderboardPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 317:
            this.RewardsCosmeticsPanel = ((System.Windows.Controls.WrapPanel)(target));
            return;
            case 318:
            this.RewardsInventoryPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 319:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OpenRewardsAchievementsButton_Click);
            return;
            case 320:
            this.RewardsRedemptionsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 321:
            this.RewardsTransactionsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 322:
            this.RewardsAchievementsPage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 323:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CloseRewardsAchievementsButton_Click);
            return;
            case 324:
            this.RewardsAchievementsSummaryText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 325:
            this.RewardsAchievementsPanel = ((System.Windows.Controls.Primitives.UniformGrid)(target));
            return;
            case 326:
            this.RewardsShopPage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 327:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CloseRewardsShopButton_Click);
            return;
            case 328:
            this.RewardsShopBalanceText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 329:
            this.RewardsShopCategoryCombo = ((System.Windows.Controls.ComboBox)(target));
            this.RewardsShopCategoryCombo.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.RewardsShopCategoryCombo_SelectionChanged);
            return;
            case 330:
            this.RewardsShopPanel = ((System.Windows.Controls.Primitives.UniformGrid)(target));
            return;
            case 331:
            this.RewardsShopEmptyText = ((System.Windows.Controls.Border)(target));
            return;
            case 332:
            this.SettingsPage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 333:
            this.ConnectionEngineComboBox = ((System.Windows.Controls.ComboBox)(target));
            this.ConnectionEngineComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.RoutingProtocolComboBox_SelectionChanged);
            return;
            case 334:
            this.PlexaCaptureDriverComboBox = ((System.Windows.Controls.ComboBox)(target));
            this.PlexaCaptureDriverComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.RoutingProtocolComboBox_SelectionChanged);
            return;
            case 335:
            this.PlexaTunnelDnsCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.PlexaTunnelDnsCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.PlexaTunnelDnsCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 336:
            this.StartWithWindowsCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.StartWithWindowsCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.StartWithWindowsCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 337:
            this.MinimizeToTrayCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.MinimizeToTrayCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.MinimizeToTrayCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 338:
            this.RememberApplicationsCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.RememberApplicationsCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.RememberApplicationsCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 339:
            this.RoutingProtocolComboBox = ((System.Windows.Controls.ComboBox)(target));
            this.RoutingProtocolComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.RoutingProtocolComboBox_SelectionChanged);
            return;
            case 340:
            this.TunnelMethodHintText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 341:
            this.TunnelMethodComboBox = ((System.Windows.Controls.ComboBox)(target));
            this.TunnelMethodComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.TunnelMethodComboBox_SelectionChanged);
            return;
            case 342:
            this.PulseCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.PulseCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.PulseCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 343:
            this.ConsoleCaptureEngineComboBox = ((System.Windows.Controls.ComboBox)(target));
            this.ConsoleCaptureEngineComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.RoutingProtocolComboBox_SelectionChanged);
            return;
            case 344:
            this.AutoReconnectCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.AutoReconnectCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.AutoReconnectCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 345:
            this.KillSwitchCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.KillSwitchCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.KillSwitchCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 346:
            this.BlockIpv6CheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.BlockIpv6CheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.BlockIpv6CheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 347:
            this.SiteRoutingCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.SiteRoutingCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.SiteRoutingCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 348:
            this.AutoSwitchCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.AutoSwitchCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.AutoSwitchCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 349:
            this.AutoSwitchLossCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.AutoSwitchLossCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.AutoSwitchLossCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 350:
            this.AutoSwitchLossTextBox = ((System.Windows.Controls.TextBox)(target));
            this.AutoSwitchLossTextBox.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.AutoSwitchLossTextBox_PreviewTextInput);
            this.AutoSwitchLossTextBox.LostFocus += new System.Windows.RoutedEventHandler(this.AutoSwitchLossTextBox_LostFocus);
            this.AutoSwitchLossTextBox.KeyDown += new System.Windows.Input.KeyEventHandler(this.AutoSwitchLossTextBox_KeyDown);
            return;
            case 351:
            this.AutoSwitchModeComboBox = ((System.Windows.Controls.ComboBox)(target));
            this.AutoSwitchModeComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.AutoSwitchModeComboBox_SelectionChanged);
            return;
            case 352:
            this.AutoMtuCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.AutoMtuCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.AutoMtuCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 353:
            this.AutoLinkedAppsCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.AutoLinkedAppsCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.AutoLinkedAppsCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 354:
            this.DiscordStatusCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.DiscordStatusCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.DiscordStatusCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 355:
            this.BasicAnalyticsCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.BasicAnalyticsCheckBox.Checked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            this.BasicAnalyticsCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.SettingsCheckBox_Changed);
            return;
            case 356:
            this.ThemeComboBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 357:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AccentColorButton_Click);
            return;
            case 358:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AccentColorButton_Click);
            return;
            case 359:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AccentColorButton_Click);
            return;
            case 360:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AccentColorButton_Click);
            return;
            case 361:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AccentColorButton_Click);
            return;
            case 362:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AccentColorButton_Click);
            return;
            case 363:
            this.WireSockStatusDot = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 364:
            this.WireSockStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 365:
            this.WireSockStatusDetailText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 366:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CheckWireSockButton_Click);
            return;
            case 367:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ReinstallWireSockButton_Click);
            return;
            case 368:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.RestoreDefaultsButton_Click);
            return;
            case 369:
            this.DnsPage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 370:
            this.DnsPulseA = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 371:
            this.DnsPulseAScale = ((System.Windows.Media.ScaleTransform)(target));
            return;
            case 372:
            this.DnsPulseB = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 373:
            this.DnsPulseBScale = ((System.Windows.Media.ScaleTransform)(target));
            return;
            case 374:
            this.DnsPowerButton = ((System.Windows.Controls.Button)(target));
            this.DnsPowerButton.Click += new System.Windows.RoutedEventHandler(this.OnPowerButtonClickAsync);
            return;
            case 375:
            this.DnsPowerScale = ((System.Windows.Media.ScaleTransform)(target));
            return;
            case 376:
            this.DnsStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 377:
            this.DnsDetailText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 378:
            this.DnsRouteDefaultCard = ((System.Windows.Controls.Border)(target));
            this.DnsRouteDefaultCard.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.DnsRouteCard_Click);
            return;
            case 379:
            this.DnsRouteRelayCard = ((System.Windows.Controls.Border)(target));
            this.DnsRouteRelayCard.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.DnsRouteCard_Click);
            return;
            case 380:
            this.DnsRouteDirectCard = ((System.Windows.Controls.Border)(target));
            this.DnsRouteDirectCard.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.DnsRouteCard_Click);
            return;
            case 381:
            this.DnsRelayPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 382:
            this.DnsRelayList = ((System.Windows.Controls.WrapPanel)(target));
            return;
            case 383:
            this.DnsServer1Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 384:
            this.DnsServer2Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 385:
            this.DnsIpText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 386:
            this.VlanPage = ((System.Windows.Controls.Grid)(target));
            return;
            case 387:
            this.VlanBrowsePanel = ((System.Windows.Controls.Grid)(target));
            return;
            case 388:
            this.VlanModeConnectButton = ((System.Windows.Controls.Button)(target));
            this.VlanModeConnectButton.Click += new System.Windows.RoutedEventHandler(this.OnConnectModeClick);
            return;
            case 389:
            this.VlanModeCreateButton = ((System.Windows.Controls.Button)(target));
            this.VlanModeCreateButton.Click += new System.Windows.RoutedEventHandler(this.OnCreateModeClick);
            return;
            case 390:
            this.VlanBanListButton = ((System.Windows.Controls.Button)(target));
            this.VlanBanListButton.Click += new System.Windows.RoutedEventHandler(this.OnDiagnosticsLoadedAsync);
            return;
            case 391:
            this.VlanConnectPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 392:
            this.VlanCodeBox = ((System.Windows.Controls.TextBox)(target));
            this.VlanCodeBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnLobbyCodeTextChanged);
            this.VlanCodeBox.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnLobbyCodeKeyDown);
            return;
            case 393:
            this.VlanConnectError = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 394:
            this.VlanConnectButton = ((System.Windows.Controls.Button)(target));
            this.VlanConnectButton.Click += new System.Windows.RoutedEventHandler(this.ConnectToLobby);
            return;
            case 395:
            this.VlanCreatePanel = ((System.Windows.Controls.Grid)(target));
            return;
            case 396:
            this.VlanGameSearchBox = ((System.Windows.Controls.TextBox)(target));
            this.VlanGameSearchBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnGameSearchTextChanged);
            return;
            case 397:
            this.VlanGameList = ((System.Windows.Controls.ListBox)(target));
            this.VlanGameList.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnGameSelectionChanged);
            return;
            case 398:
            this.VlanCapacityText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 399:
            this.VlanCapacitySlider = ((System.Windows.Controls.Slider)(target));
            this.VlanCapacitySlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.OnCapacitySliderChanged);
            return;
            case 400:
            this.VlanPublicCheck = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 401:
            this.VlanCreateButton = ((System.Windows.Controls.Button)(target));
            this.VlanCreateButton.Click += new System.Windows.RoutedEventHandler(this.CreateLobby);
            return;
            case 402:
            this.VlanLobbyCountText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 403:
            this.VlanRefreshText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 404:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnActionButtonClickAsync);
            return;
            case 405:
            this.VlanLobbySearchBox = ((System.Windows.Controls.TextBox)(target));
            this.VlanLobbySearchBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnSearchTextChanged);
            return;
            case 406:
            this.VlanLobbyList = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 407:
            this.VlanLobbyEmptyText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 408:
            this.VlanBanPanel = ((System.Windows.Controls.Grid)(target));
            return;
            case 409:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.UpdateVlanPanelVisibility);
            return;
            case 410:
            this.VlanBanSearchBox = ((System.Windows.Controls.TextBox)(target));
            this.VlanBanSearchBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnBanSearchTextChanged);
            return;
            case 411:
            this.VlanBanList = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 412:
            this.VlanBanEmptyText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 413:
            this.VlanLobbyPanel = ((System.Windows.Controls.Grid)(target));
            return;
            case 414:
            this.VlanLobbyTitleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 415:
            this.VlanLobbyCodeText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 416:
            this.VlanCodeEyeButton = ((System.Windows.Controls.Button)(target));
            this.VlanCodeEyeButton.Click += new System.Windows.RoutedEventHandler(this.OnCodeEyeClick);
            return;
            case 417:
            this.VlanCodeEyeIcon = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 418:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnCopyAddressClick);
            return;
            case 419:
            this.VlanLobbyIpText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 420:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnCopyAddressClick);
            return;
            case 421:
            this.VlanLobbyTimeText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 422:
            this.VlanOwnerTools = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 423:
            this.VlanPublicToggle = ((System.Windows.Controls.CheckBox)(target));
            this.VlanPublicToggle.Click += new System.Windows.RoutedEventHandler(this.OnSecondaryActionClick);
            return;
            case 424:
            this.VlanRotateButton = ((System.Windows.Controls.Button)(target));
            this.VlanRotateButton.Click += new System.Windows.RoutedEventHandler(this.OnPrimaryActionClick);
            return;
            case 425:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSettingsClickAsync);
            return;
            case 426:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnDiagnosticsLoadedAsync);
            return;
            case 427:
            this.VlanMemberCountText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 428:
            this.VlanMemberList = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 429:
            this.VlanAloneText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 430:
            this.VlanBusyOverlay = ((System.Windows.Controls.Grid)(target));
            return;
            case 431:
            this.VlanSpinRotate = ((System.Windows.Media.RotateTransform)(target));
            return;
            case 432:
            this.VlanBusyTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 433:
            this.VlanBusySteps = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 434:
            this.NetworkAnalyzerPage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 435:
            this.AnalyzerRealtimeTabButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerRealtimeTabButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerRealtimeTabButton_Click);
            return;
            case 436:
            this.AnalyzerScannerTabButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerScannerTabButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerScannerTabButton_Click);
            return;
            case 437:
            this.AnalyzerGamesTabButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerGamesTabButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerGamesTabButton_Click);
            return;
            case 438:
            this.AnalyzerToolsTabButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerToolsTabButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerToolsTabButton_Click);
            return;
            case 439:
            this.AnalyzerRealtimePanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 440:
            this.AnalyzerTargetInternetButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerTargetInternetButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerTargetButton_Click);
            return;
            case 441:
            this.AnalyzerTargetGatewayButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerTargetGatewayButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerTargetButton_Click);
            return;
            case 442:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AnalyzerSettingsButton_Click);
            return;
            case 443:
            this.AnalyzerWindowCombo = ((System.Windows.Controls.ComboBox)(target));
            this.AnalyzerWindowCombo.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.AnalyzerWindowCombo_SelectionChanged);
            return;
            case 444:
            this.AnalyzerRealtimeOffPanel = ((System.Windows.Controls.Border)(target));
            return;
            case 445:
            this.AnalyzerRealtimeToggleButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerRealtimeToggleButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerRealtimeToggleButton_Click);
            return;
            case 446:
            this.AnalyzerRealtimeOnPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 447:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AnalyzerViewLogsButton_Click);
            return;
            case 448:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AnalyzerRealtimeToggleButton_Click);
            return;
            case 449:
            this.AnalyzerHealthText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 450:
            this.AnalyzerLatencyText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 451:
            this.AnalyzerLossText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 452:
            this.AnalyzerJitterText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 453:
            this.AnalyzerSpikesText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 454:
            this.AnalyzerLegendCloudflareButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerLegendCloudflareButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerLegendButton_Click);
            return;
            case 455:
            this.AnalyzerLegendCloudflareDot = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 456:
            this.AnalyzerLegendCloudflareText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 457:
            this.AnalyzerLegendGoogleButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerLegendGoogleButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerLegendButton_Click);
            return;
            case 458:
            this.AnalyzerLegendGoogleDot = ((System.Windows.Shapes.Ellipse)(target));
            return;
            case 459:
            this.AnalyzerLegendGoogleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 460:
            this.AnalyzerChartCanvas = ((System.Windows.Controls.Canvas)(target));
            this.AnalyzerChartCanvas.SizeChanged += new System.Windows.SizeChangedEventHandler(this.AnalyzerChartCanvas_SizeChanged);
            this.AnalyzerChartCanvas.MouseMove += new System.Windows.Input.MouseEventHandler(this.AnalyzerChartCanvas_MouseMove);
            this.AnalyzerChartCanvas.MouseLeave += new System.Windows.Input.MouseEventHandler(this.AnalyzerChartCanvas_MouseLeave);
            return;
            case 461:
            this.AnalyzerLatencyPolyline = ((System.Windows.Shapes.Polyline)(target));
            return;
            case 462:
            this.AnalyzerSecondaryLatencyPolyline = ((System.Windows.Shapes.Polyline)(target));
            return;
            case 463:
            this.AnalyzerPacketLossPolyline = ((System.Windows.Shapes.Polyline)(target));
            return;
            case 464:
            this.AnalyzerChartHoverGuide = ((System.Windows.Shapes.Line)(target));
            return;
            case 465:
            this.AnalyzerChartHoverCard = ((System.Windows.Controls.Border)(target));
            return;
            case 466:
            this.AnalyzerChartHoverText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 467:
            this.AnalyzerChartStatsText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 468:
            this.AnalyzerUptimeLegendButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerUptimeLegendButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerMetricLegendButton_Click);
            return;
            case 469:
            this.AnalyzerLossLegendButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerLossLegendButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerMetricLegendButton_Click);
            return;
            case 470:
            this.AnalyzerScannerPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 471:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AnalyzerSaveScannerButton_Click);
            return;
            case 472:
            this.AnalyzerRunScannerButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerRunScannerButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerRunScannerButton_Click);
            return;
            case 473:
            this.AnalyzerScannerStateText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 474:
            this.ScannerInternetValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 475:
            this.ScannerGatewayValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 476:
            this.ScannerGatewayTarget = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 477:
            this.ScannerDnsValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 478:
            this.ScannerLossValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 479:
            this.ScannerJitterValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 480:
            this.ScannerMtuValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 481:
            this.ScannerDetailsText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 482:
            this.AnalyzerGamesPanel = ((System.Windows.Controls.Grid)(target));
            return;
            case 483:
            this.AnalyzerGameHomePanel = ((System.Windows.Controls.Grid)(target));
            return;
            case 484:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AnalyzerChooseGameButton_Click);
            return;
            case 485:
            this.AnalyzerLastGameImage = ((System.Windows.Controls.Image)(target));
            return;
            case 486:
            this.AnalyzerLastGameNameText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 487:
            this.AnalyzerGameLastRunText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 488:
            this.AnalyzerHomeChangeGameButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerHomeChangeGameButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerChooseGameButton_Click);
            return;
            case 489:
            this.AnalyzerGameEmptyResultCard = ((System.Windows.Controls.Border)(target));
            return;
            case 490:
            this.AnalyzerGameEmptyResultText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 491:
            this.AnalyzerGameResultsScroll = ((System.Windows.Controls.ScrollViewer)(target));
            this.AnalyzerGameResultsScroll.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.AnalyzerGameResultsScroll_PreviewMouseWheel);
            return;
            case 492:
            this.AnalyzerGameResultsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 493:
            this.AnalyzerGameRegionPage = ((System.Windows.Controls.Grid)(target));
            return;
            case 494:
            this.AnalyzerSelectedGameImage = ((System.Windows.Controls.Image)(target));
            return;
            case 495:
            this.AnalyzerGameRegionsTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 496:
            this.AnalyzerGameRegionsSubtitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 497:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AnalyzerChangeGameButton_Click);
            return;
            case 498:
            this.AnalyzerGameSelectAllCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.AnalyzerGameSelectAllCheckBox.Checked += new System.Windows.RoutedEventHandler(this.AnalyzerGameSelectAllCheckBox_Changed);
            this.AnalyzerGameSelectAllCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.AnalyzerGameSelectAllCheckBox_Changed);
            return;
            case 499:
            this.AnalyzerGameRegionsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 500:
            this.AnalyzerGameTargetText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 501:
            this.AnalyzerGamePingButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerGamePingButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerGamePingButton_Click);
            return;
            case 502:
            this.AnalyzerGameLibraryModal = ((System.Windows.Controls.Grid)(target));
            return;
            case 503:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AnalyzerGameLibraryClose_Click);
            return;
            case 504:
            this.AnalyzerGameSearchBox = ((System.Windows.Controls.TextBox)(target));
            this.AnalyzerGameSearchBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.AnalyzerGameSearchBox_TextChanged);
            return;
            case 505:
            this.AnalyzerGameSearchPlaceholder = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 506:
            this.AnalyzerGameLibraryPanel = ((System.Windows.Controls.WrapPanel)(target));
            return;
            case 507:
            this.AnalyzerToolsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 508:
            this.AnalyzerMtrRadio = ((System.Windows.Controls.RadioButton)(target));
            this.AnalyzerMtrRadio.Checked += new System.Windows.RoutedEventHandler(this.AnalyzerToolMode_Checked);
            return;
            case 509:
            this.AnalyzerPingRadio = ((System.Windows.Controls.RadioButton)(target));
            this.AnalyzerPingRadio.Checked += new System.Windows.RoutedEventHandler(this.AnalyzerToolMode_Checked);
            return;
            case 510:
            this.AnalyzerTcpPingRadio = ((System.Windows.Controls.RadioButton)(target));
            this.AnalyzerTcpPingRadio.Checked += new System.Windows.RoutedEventHandler(this.AnalyzerToolMode_Checked);
            return;
            case 511:
            this.AnalyzerToolTargetTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 512:
            this.AnalyzerTcpPortBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 513:
            this.AnalyzerTcpPortTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 514:
            this.AnalyzerToolStartButton = ((System.Windows.Controls.Button)(target));
            this.AnalyzerToolStartButton.Click += new System.Windows.RoutedEventHandler(this.AnalyzerToolStartButton_Click);
            return;
            case 515:
            this.AnalyzerToolAdapterText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 516:
            this.AnalyzerToolProviderText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 517:
            this.AnalyzerToolResultPanel = ((System.Windows.Controls.Grid)(target));
            return;
            case 518:
            this.AnalyzerToolStateText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 519:
            this.PcBoostPage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 520:
            this.PcSystemTabButton = ((System.Windows.Controls.Button)(target));
            this.PcSystemTabButton.Click += new System.Windows.RoutedEventHandler(this.PcSystemTabButton_Click);
            return;
            case 521:
            this.PcRamTabButton = ((System.Windows.Controls.Button)(target));
            this.PcRamTabButton.Click += new System.Windows.RoutedEventHandler(this.PcRamTabButton_Click);
            return;
            case 522:
            this.PcDnsTabButton = ((System.Windows.Controls.Button)(target));
            this.PcDnsTabButton.Click += new System.Windows.RoutedEventHandler(this.PcDnsTabButton_Click);
            return;
            case 523:
            this.PcSystemPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 524:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PcDefaultPreset_Click);
            return;
            case 525:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PcHighPreset_Click);
            return;
            case 526:
            this.ReduceInputLagCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.ReduceInputLagCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            this.ReduceInputLagCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            return;
            case 527:
            this.ReduceKeyboardCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.ReduceKeyboardCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            this.ReduceKeyboardCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            return;
            case 528:
            this.DisablePerfCountersCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.DisablePerfCountersCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            this.DisablePerfCountersCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            return;
            case 529:
            this.MaxGamePerfCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.MaxGamePerfCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            this.MaxGamePerfCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            return;
            case 530:
            this.MinBackgroundCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.MinBackgroundCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            this.MinBackgroundCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            return;
            case 531:
            this.DisableNetworkPowerCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.DisableNetworkPowerCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            this.DisableNetworkPowerCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            return;
            case 532:
            this.DisableGameBarCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.DisableGameBarCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            this.DisableGameBarCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            return;
            case 533:
            this.KeepCoresCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.KeepCoresCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            this.KeepCoresCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            return;
            case 534:
            this.DisableNtfsCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.DisableNtfsCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            this.DisableNtfsCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            return;
            case 535:
            this.DisableSysMainCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.DisableSysMainCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            this.DisableSysMainCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            return;
            case 536:
            this.DisableWindowsSearchCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.DisableWindowsSearchCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            this.DisableWindowsSearchCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            return;
            case 537:
            this.UltimatePerformanceCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.UltimatePerformanceCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            this.UltimatePerformanceCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcTweakToggle_Changed);
            return;
            case 538:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.RestorePcBoostButton_Click);
            return;
            case 539:
            this.PcBoostStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 540:
            this.PcRamPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 541:
            this.RamUsageArc = ((System.Windows.Shapes.Path)(target));
            return;
            case 542:
            this.RamUsagePercentText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 543:
            this.RamCleanerStateText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 544:
            this.RamUsageProgress = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 545:
            this.RamUsageText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 546:
            this.RamTotalText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 547:
            this.RamCleanResultText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 548:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.RamCleanButton_Click);
            return;
            case 549:
            this.AutoRamCleanCheckBox = ((System.Windows.Controls.CheckBox)(target));
            this.AutoRamCleanCheckBox.Checked += new System.Windows.RoutedEventHandler(this.PcBoostSettings_Changed);
            this.AutoRamCleanCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.PcBoostSettings_Changed);
            return;
            case 550:
            this.RamOnConnectRadio = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 551:
            this.RamNeedsCleaningRadio = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 552:
            this.RamIntervalCombo = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 553:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.RamAddAllowAppButton_Click);
            return;
            case 554:
            this.RamAllowListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 555:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.RamRemoveAllowAppButton_Click);
            return;
            case 556:
            this.PcDnsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 557:
            this.DnsUpdatedText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 558:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.DnsBenchmarkButton_Click);
            return;
            case 559:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.DnsResetButton_Click);
            return;
            case 560:
            this.DnsCurrentCard = ((System.Windows.Controls.Border)(target));
            return;
            case 561:
            this.DnsCurrentRankText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 562:
            this.DnsCurrentNameText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 563:
            this.DnsCurrentAddressText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 564:
            this.DnsCurrentLatencyText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 565:
            this.DnsResultsList = ((System.Windows.Controls.ListBox)(target));
            this.DnsResultsList.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.DnsResultsList_PreviewMouseWheel);
            return;
            case 567:
            this.AboutPage = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 568:
            this.AboutVersionButton = ((System.Windows.Controls.Button)(target));
            this.AboutVersionButton.Click += new System.Windows.RoutedEventHandler(this.AboutVersionButton_Click);
            return;
            case 569:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OpenExternalUrl_Click);
            return;
            case 570:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OpenExternalUrl_Click);
            return;
            case 571:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OpenExternalUrl_Click);
            return;
            case 572:
            ((System.Windows.Controls.Border)(target)).Loaded += new System.Windows.RoutedEventHandler(this.AboutGameIcon_Loaded);
            return;
            case 573:
            this.AboutSteamStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 574:
            this.AboutSteamLinkButton = ((System.Windows.Controls.Button)(target));
            this.AboutSteamLinkButton.Click += new System.Windows.RoutedEventHandler(this.AboutSteamLinkButton_Click);
            return;
            case 575:
            this.AboutSteamLinkButtonText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 576:
            this.AboutSteamDisconnectButton = ((System.Windows.Controls.Button)(target));
            this.AboutSteamDisconnectButton.Click += new System.Windows.RoutedEventHandler(this.AboutSteamDisconnectButton_Click);
            return;
            case 577:
            ((System.Windows.Controls.Border)(target)).Loaded += new System.Windows.RoutedEventHandler(this.AboutGameIcon_Loaded);
            return;
            case 578:
            this.AboutRiotStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 579:
            this.AboutRiotDisconnectButton = ((System.Windows.Controls.Button)(target));
            this.AboutRiotDisconnectButton.Click += new System.Windows.RoutedEventHandler(this.AboutRiotDisconnectButton_Click);
            return;
            case 580:
            this.AboutRiotLinkPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 581:
            this.AboutRiotIdRow = ((System.Windows.Controls.Grid)(target));
            return;
            case 582:
            this.AboutRiotStartButton = ((System.Windows.Controls.Button)(target));
            this.AboutRiotStartButton.Click += new System.Windows.RoutedEventHandler(this.AboutRiotStartButton_Click);
            return;
            case 583:
            this.AboutRiotIdBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 584:
            this.AboutRiotHintText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 585:
            this.AboutRiotVerifyButton = ((System.Windows.Controls.Button)(target));
            this.AboutRiotVerifyButton.Click += new System.Windows.RoutedEventHandler(this.AboutRiotVerifyButton_Click);
            return;
            case 586:
            ((System.Windows.Controls.Border)(target)).Loaded += new System.Windows.RoutedEventHandler(this.AboutGameIcon_Loaded);
            return;
            case 587:
            this.AboutLolStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 588:
            this.AboutLolDisconnectButton = ((System.Windows.Controls.Button)(target));
            this.AboutLolDisconnectButton.Click += new System.Windows.RoutedEventHandler(this.AboutLolDisconnectButton_Click);
            return;
            case 589:
            this.AboutLolLinkPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 590:
            this.AboutLolFormRow = ((System.Windows.Controls.Grid)(target));
            return;
            case 591:
            this.AboutLolIdBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 592:
            this.AboutLolPlatformBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 593:
            this.AboutLolStartButton = ((System.Windows.Controls.Button)(target));
            this.AboutLolStartButton.Click += new System.Windows.RoutedEventHandler(this.AboutLolStartButton_Click);
            return;
            case 594:
            this.AboutLolChallengePanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 595:
            this.AboutLolIconFill = ((System.Windows.Controls.Border)(target));
            return;
            case 596:
            this.AboutLolVerifyButton = ((System.Windows.Controls.Button)(target));
            this.AboutLolVerifyButton.Click += new System.Windows.RoutedEventHandler(this.AboutLolVerifyButton_Click);
            return;
            case 597:
            this.AboutLolExpiryText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 598:
            this.AboutLolHintText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 599:
            ((System.Windows.Controls.Border)(target)).Loaded += new System.Windows.RoutedEventHandler(this.AboutGameIcon_Loaded);
            return;
            case 600:
            this.AboutWowStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 601:
            this.AboutWowCharactersPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 602:
            this.AboutWowLinkPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 603:
            this.AboutWowFormRow = ((System.Windows.Controls.Grid)(target));
            return;
            case 604:
            this.AboutWowRegionBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 605:
            this.AboutWowRealmBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 606:
            this.AboutWowNameBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 607:
            this.AboutWowStartButton = ((System.Windows.Controls.Button)(target));
            this.AboutWowStartButton.Click += new System.Windows.RoutedEventHandler(this.AboutWowStartButton_Click);
            return;
            case 608:
            this.AboutWowHintText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 609:
            this.AboutWowChallengeButtons = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 610:
            this.AboutWowOpenRioButton = ((System.Windows.Controls.Button)(target));
            this.AboutWowOpenRioButton.Click += new System.Windows.RoutedEventHandler(this.AboutWowOpenRioButton_Click);
            return;
            case 611:
            this.AboutWowVerifyButton = ((System.Windows.Controls.Button)(target));
            this.AboutWowVerifyButton.Click += new System.Windows.RoutedEventHandler(this.AboutWowVerifyButton_Click);
            return;
            case 612:
            this.RewardsToastPanel = ((System.Windows.Controls.Border)(target));
            return;
            case 613:
            this.RewardsToastText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 614:
            this.NotificationCenterPanel = ((System.Windows.Controls.Border)(target));
            return;
            case 615:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CloseNotificationsButton_Click);
            return;
            case 616:
            this.NotificationEmptyText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 617:
            this.NotificationListItems = ((System.Windows.Controls.ItemsControl)(target));
            return;
            case 619:
            this.TrafficStatusOverlay = ((System.Windows.Controls.Grid)(target));
            this.TrafficStatusOverlay.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.TrafficStatusOverlay_MouseLeftButtonDown);
            return;
            case 620:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CloseTrafficStatusButton_Click);
            return;
            case 621:
            this.TrafficStatusEmptyText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 622:
            this.TrafficStatusList = ((System.Windows.Controls.ItemsControl)(target));
            return;
            case 623:
            this.GameAppRequestOverlay = ((System.Windows.Controls.Grid)(target));
            return;
            case 624:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CloseGameAppRequestButton_Click);
            return;
            case 625:
            this.GameAppRequestTypeCombo = ((System.Windows.Controls.ComboBox)(target));
            this.GameAppRequestTypeCombo.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.GameAppRequestTypeCombo_SelectionChanged);
            return;
            case 626:
            this.GameAppRequestNameTextBox = ((System.Windows.Controls.TextBox)(target));
            this.GameAppRequestNameTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.GameAppRequestNameTextBox_TextChanged);
            return;
            case 627:
            this.GameAppRequestSuggestionsBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 628:
            this.GameAppRequestSuggestionsHeader = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 629:
            this.GameAppRequestSuggestionsList = ((System.Windows.Controls.ItemsControl)(target));
            return;
            case 630:
            this.GameAppRequestLauncherTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 631:
            this.GameAppRequestExeTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 632:
            this.GameAppRequestLauncherExeTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 633:
            this.GameAppRequestFormStatus = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 634:
            this.SubmitGameAppRequestButton = ((System.Windows.Controls.Button)(target));
            this.SubmitGameAppRequestButton.Click += new System.Windows.RoutedEventHandler(this.SubmitGameAppRequestButton_Click);
            return;
            case 635:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.RefreshGameAppRequestsButton_Click);
            return;
            case 636:
            this.GameAppRequestsEmptyText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 637:
            this.GameAppRequestsScrollViewer = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 638:
            this.GameAppRequestsListItems = ((System.Windows.Controls.ItemsControl)(target));
            return;
            case 639:
            this.SessionReportOverlay = ((System.Windows.Controls.Grid)(target));
            return;
            case 640:
            this.SessionReportScrollViewer = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 641:
            this.SessionReportCard = ((System.Windows.Controls.Border)(target));
            return;
            case 642:
            this.SessionReportContextText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 643:
            this.SessionReportCloseButton = ((System.Windows.Controls.Button)(target));
            this.SessionReportCloseButton.Click += new System.Windows.RoutedEventHandler(this.CloseSessionReportButton_Click);
            return;
            case 644:
            this.SessionReportScoreText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 645:
            this.SessionReportRatingText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 646:
            this.SessionReportHealthText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 647:
            this.SessionReportNetworkText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 648:
            this.SessionReportDurationText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 649:
            this.SessionReportPingText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 650:
            this.SessionReportMinMaxPingText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 651:
            this.SessionReportJitterText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 652:
            this.SessionReportLossText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 653:
            this.SessionReportStabilityText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 654:
            this.SessionReportSpikesText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 655:
            this.SessionReportDisconnectsText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 656:
            this.SessionIssueButton = ((System.Windows.Controls.Button)(target));
            this.SessionIssueButton.Click += new System.Windows.RoutedEventHandler(this.SessionIssueButton_Click);
            return;
            case 657:
            this.SessionStar1 = ((System.Windows.Controls.Button)(target));
            this.SessionStar1.Click += new System.Windows.RoutedEventHandler(this.SessionStarButton_Click);
            return;
            case 658:
            this.SessionStar2 = ((System.Windows.Controls.Button)(target));
            this.SessionStar2.Click += new System.Windows.RoutedEventHandler(this.SessionStarButton_Click);
            return;
            case 659:
            this.SessionStar3 = ((System.Windows.Controls.Button)(target));
            this.SessionStar3.Click += new System.Windows.RoutedEventHandler(this.SessionStarButton_Click);
            return;
            case 660:
            this.SessionStar4 = ((System.Windows.Controls.Button)(target));
            this.SessionStar4.Click += new System.Windows.RoutedEventHandler(this.SessionStarButton_Click);
            return;
            case 661:
            this.SessionStar5 = ((System.Windows.Controls.Button)(target));
            this.SessionStar5.Click += new System.Windows.RoutedEventHandler(this.SessionStarButton_Click);
            return;
            case 662:
            this.SessionRatingThanksText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 663:
            this.SessionReportCopyButton = ((System.Windows.Controls.Button)(target));
            this.SessionReportCopyButton.Click += new System.Windows.RoutedEventHandler(this.CopySessionReportButton_Click);
            return;
            case 664:
            this.SessionReportSaveButton = ((System.Windows.Controls.Button)(target));
            this.SessionReportSaveButton.Click += new System.Windows.RoutedEventHandler(this.SaveSessionReportCardButton_Click);
            return;
            case 665:
            this.AnalyzerLogsOverlay = ((System.Windows.Controls.Grid)(target));
            return;
            case 666:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AnalyzerLogsCloseButton_Click);
            return;
            case 667:
            this.AnalyzerLogProtocolText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 668:
            this.AnalyzerLogTargetsText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 669:
            this.AnalyzerLogMaxText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 670:
            this.AnalyzerLogMinText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 671:
            this.AnalyzerLogAvgText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 672:
            this.AnalyzerLogEventCountText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 673:
            this.AnalyzerLogListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 674:
            this.AnalyzerSettingsOverlay = ((System.Windows.Controls.Grid)(target));
            return;
            case 675:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AnalyzerSettingsCloseButton_Click);
            return;
            case 676:
            this.AnalyzerProtocolCombo = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 677:
            this.AnalyzerHost1Combo = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 678:
            this.AnalyzerHost2Combo = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 679:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AnalyzerSettingsCloseButton_Click);
            return;
            case 680:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AnalyzerSettingsApplyButton_Click);
            return;
            }
            this.isComponentInitialized = true;
        }
    }
}
