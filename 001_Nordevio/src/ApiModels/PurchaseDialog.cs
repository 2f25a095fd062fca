/*
 * Modal purchase dialog for a ShopItem that decides in its constructor whether to show a recipient
 * section, a contact section or both, and sets its texts from StringTable. When both apply, the
 * recipient case sets the title, headline and description. ConfirmButton_Click validates only the
 * recipient name, stores it in RecipientUsername and closes with DialogResult true, while Cancel
 * closes with false. The caller should read RecipientUsername only after a true result.
 */
using System;
using System.Diagnostics;
using ApiModels;
using App.Models;
using Nordevio.Client;
using Resources;
using System.Windows;
using System.Windows.Input;

namespace ApiModels
{
    public partial class PurchaseDialog : Window
    {
        private readonly bool requiresRecipient;
        private readonly bool requiresContact;

        public string? RecipientUsername { get; private set; }

        public PurchaseDialog(ShopItem item, string? displayTitle = null)
        {
            InitializeComponent();
            ApiClient.PersianTextFixer.HookWindow(this);

            // Gift-only items also need a recipient, even when RequiresRecipient is false.
            requiresRecipient = item.RequiresRecipient || item.GiftOnly;
            requiresContact = item.RequiresShipping ||
                   item.ItemType.Equals(StringTable.LoadCachedString1085(), StringComparison.OrdinalIgnoreCase);

            GiftSection.Visibility = requiresRecipient ? Visibility.Visible : Visibility.Collapsed;
            ContactSection.Visibility = requiresContact ? Visibility.Visible : Visibility.Collapsed;

            if (requiresRecipient)
            {
                WindowTitleText.Text = StringTable.Rw();
                HeadlineText.Text    = StringTable.RX();
                // A null SubscriptionDays shows as 0 through GetValueOrDefault.
                DescriptionText.Text =
                    $"{item.SubscriptionDays.GetValueOrDefault().ToString(StringTable.LoadCachedString996())}{StringTable.Rx()}";

                RecipientUsernameTextBox.Focus();
            }
            else if (requiresContact)
            {
                WindowTitleText.Text = StringTable.lg();
                HeadlineText.Text    = StringTable.RY();
                // An empty or whitespace displayTitle falls back to the item name.
                string title = string.IsNullOrWhiteSpace(displayTitle) ? item.Name : displayTitle;
                DescriptionText.Text =
                    $"{StringTable.Ry()}{title}{StringTable.RZ()}{item.PriceCoins.ToString(StringTable.LoadCachedString996())}{StringTable.Rz()}";
                ConfirmButton.Content = StringTable.rA();
            }
        }

        private void ShowValidationError(string message)
        {
            ValidationText.Text = message;
            ValidationText.Visibility = Visibility.Visible;
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Clear any earlier error first so only the current attempt's message shows.
            ValidationText.Visibility = Visibility.Collapsed;

            if (requiresRecipient)
            {
                string username = RecipientUsernameTextBox.Text.Trim();
                // The name is trimmed first, so " a " becomes "a" with length 1 and is rejected.
                // The contact section has no check here.
                if (username.Length < 2)
                {
                    ShowValidationError(StringTable.ra());
                    RecipientUsernameTextBox.Focus();
                    return;
                }
                RecipientUsername = username;
            }

            DialogResult = true;
            Close();
        }

        private void OpenTelegramButton_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute lets the shell open the target rather than starting it as an
            // executable. A failure is only logged with its message.
            try { Process.Start(new ProcessStartInfo(StringTable.rB()) { UseShellExecute = true }); }
            catch (Exception ex)
            {
                ApiClient.FileLogger.LogError(StringTable.og(), StringTable.rb(), ex.Message, null);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed) DragMove();
        }
    }
}
