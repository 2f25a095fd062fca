/*
 * Startup window that outside code drives: a status line and a progress bar that flips between an
 * open-ended mode without a caption and a fixed value with one.
 */
using System.Windows;
using ApiClient;

namespace Nordevio.Client;

public partial class StartupCheckWindow : Window
{
    public StartupCheckWindow()
    {
        InitializeComponent();

        // Called after InitializeComponent, so the loaded XAML content is in place when the window
        // is passed on.
        PersianTextFixer.HookWindow(this);
    }

    public void SetStatus(string status)
    {
        StatusText.Text = status;
    }

    public void ShowIndeterminate()
    {
        UpdateProgressBar.IsIndeterminate = true;
        UpdateProgressText.Visibility = Visibility.Collapsed;
        UpdateProgressText.Text = string.Empty;
    }

    public void SetProgress(double percent, string? detail = null)
    {
        UpdateProgressBar.IsIndeterminate = false;
        // Clamped before display, so 140 shows as 100; without a detail the caption uses this
        // clamped value, so 42.6 reads "43%".
        UpdateProgressBar.Value = Math.Clamp(percent, 0, 100);

        UpdateProgressText.Visibility = Visibility.Visible;
        UpdateProgressText.Text = string.IsNullOrWhiteSpace(detail)
            ? $"{UpdateProgressBar.Value:0}%"
            : detail;
    }
}
