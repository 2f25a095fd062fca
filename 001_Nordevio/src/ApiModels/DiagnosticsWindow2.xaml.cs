/*
 * Code-behind for a window that is dragged by its title bar and only raises RestoreRequested or
 * DisconnectRequested when its buttons are clicked, leaving the real work to subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ApiModels
{
    public partial class DiagnosticsWindow2 : Window
    {
        public event EventHandler? RestoreRequested;
        public event EventHandler? DisconnectRequested;

        public DiagnosticsWindow2()
        {
            this.InitializeComponent();
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                // DragMove can throw if the button is released first, so the exception is
                // swallowed and the window just stays put.
                try { DragMove(); } catch { }
            }
        }

        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            RestoreRequested?.Invoke(this, EventArgs.Empty);
        }

        private void DisconnectButton_Click(object sender, RoutedEventArgs e)
        {
            DisconnectRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
