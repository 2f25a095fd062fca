/*
 * Lets the user pick a game for the analyzer from a searchable modal grid. Opening the modal
 * clears the search and rebuilds the grid from DownloadSnapshot, and each later edit of the search
 * box rebuilds it again using a case-insensitive substring filter. Each game becomes a button
 * whose Tag holds its GameInfo. Clicking one stores that game in pcBoostCatalog, closes the modal
 * and passes the game to ShowGame.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ApiModels;
using App.Applications;

namespace Nordevio.Client
{
    public partial class MainWindow
    {
        private GameInfo? pcBoostCatalog;

        /// <summary>
        /// Resets the games tab to its home state by hiding both the library modal and the region
        /// page.
        /// </summary>
        private void ShowGameHomePanel()
        {
            AnalyzerGameLibraryModal.Visibility = Visibility.Collapsed;
            AnalyzerGameRegionPage.Visibility = Visibility.Collapsed;
            AnalyzerGameHomePanel.Visibility = Visibility.Visible;
        }

        private void AnalyzerChooseGameButton_Click(object sender, RoutedEventArgs e)
        {
            // The explicit PopulateGameLibrary call below fills the grid with every game, whether
            // or not clearing the box raised TextChanged.
            NetworkAnalyzerPage.ScrollToTop();
            AnalyzerGameSearchBox.Text = string.Empty;
            PopulateGameLibrary(string.Empty);
            AnalyzerGameLibraryModal.Visibility = Visibility.Visible;
        }

        private void AnalyzerChangeGameButton_Click(object sender, RoutedEventArgs e)
        {
            // Changing the game reuses the same open path, so the search is reset each time.
            AnalyzerChooseGameButton_Click(sender, e);
        }

        private void AnalyzerGameLibraryClose_Click(object sender, RoutedEventArgs e)
        {
            AnalyzerGameLibraryModal.Visibility = Visibility.Collapsed;
        }


		private void AnalyzerGameSearchBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			// The null checks let this handler run while the named elements may not be assigned
			// yet, for example during window initialization.
			if (AnalyzerGameSearchPlaceholder != null)
			{
				AnalyzerGameSearchPlaceholder.Visibility = string.IsNullOrEmpty(AnalyzerGameSearchBox.Text)
					? Visibility.Visible
					: Visibility.Collapsed;
			}

			if (AnalyzerGameLibraryPanel != null)
			{
				PopulateGameLibrary(AnalyzerGameSearchBox.Text);
			}
		}

		private void PopulateGameLibrary(string query)
		{
			AnalyzerGameLibraryPanel.Children.Clear();
			// Null becomes empty and surrounding whitespace is trimmed, so a query of spaces lists
			// every game; "craft" matches "Minecraft" because IndexOf ignores case here.
			string q = (query ?? string.Empty).Trim();
			var matches = DownloadSnapshot
				.Where(game => string.IsNullOrEmpty(q) || game.Name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0)
				.OrderBy(game => game.Name, StringComparer.OrdinalIgnoreCase)
				.ToList();
			foreach (var game in matches)
			{
				// Tag carries the GameInfo so GameButton_Click can get the game back without a
				// lookup.
				var button = new System.Windows.Controls.Button
				{
					Width = 120,
					Height = 108,
					Margin = new Thickness(3, 5, 3, 7),
					Padding = new Thickness(4),
					Tag = game,
					Background = Brushes.Transparent,
					BorderBrush = Brushes.Transparent,
					BorderThickness = new Thickness(0),
					ToolTip = game.Name,
					Cursor = System.Windows.Input.Cursors.Hand
				};
				button.Click += GameButton_Click;

				var stack = new System.Windows.Controls.StackPanel { HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
				stack.Children.Add(new System.Windows.Controls.Image
				{
					Width = 58,
					Height = 58,
					Source = game.IconImage,
					Stretch = Stretch.Uniform,
					HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
					VerticalAlignment = System.Windows.VerticalAlignment.Center
				});
				stack.Children.Add(new TextBlock
				{
					Text = game.Name,
					Margin = new Thickness(0, 7, 0, 0),
					Foreground = Brushes.White,
					FontWeight = FontWeights.SemiBold,
					TextAlignment = TextAlignment.Center,
					TextWrapping = TextWrapping.Wrap,
					MaxWidth = 116,
					MaxHeight = 34
				});
				button.Content = stack;
				AnalyzerGameLibraryPanel.Children.Add(button);
			}

			// With no matches, the panel holds only this muted message.
			if (matches.Count == 0)
			{
				AnalyzerGameLibraryPanel.Children.Add(new TextBlock
				{
					Text = "No games match that search.",
					Margin = new Thickness(16),
					Foreground = ThemeBrushes.Muted
				});
			}
		}

		private void GameButton_Click(object sender, RoutedEventArgs e)
		{
			// Ignores clicks from any sender that is not a Button tagged with a GameInfo.
			if (!(sender is System.Windows.Controls.Button button) || !(button.Tag is GameInfo game))
			{
				return;
			}

			// The selection is stored before ShowGame runs.
			pcBoostCatalog = game;
			AnalyzerGameLibraryModal.Visibility = Visibility.Collapsed;
			ShowGame(game);
		}
	}
}
