/*
 * Dialog that lists the given reasons and can be closed or dragged by its title bar.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ApiModels
{
    public partial class ReasonsDialog : Window
    {
        public ReasonsDialog(IEnumerable<string> reasons)
        {
            InitializeComponent();
            ApiClient.PersianTextFixer.HookWindow(this);
            // The sequence is copied into a list once here, so later changes to the source are not
            // shown.
            ReasonsHost.ItemsSource = reasons.ToList();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                try { DragMove(); } catch { }
            }
        }
    }
}
