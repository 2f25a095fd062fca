/*
 * Shows modal application dialogs in place of the standard message box. Each public method builds
 * an AppDialogWindow, configures its content, attaches an owner and blocks until the dialog
 * closes. The owner is the caller's window when one is given; otherwise it is the first visible
 * application window that is not the dialog. With no owner found, the dialog is centred on screen.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using Nordevio.Client;
using Resources;

namespace ApiModels;

// Global dialog/message box helper.
// Just add: using ApiModels;
public static class MessageBoxHelper
{
	/// <summary>
	/// The caption defaults to "Nordevio" and the buttons to OK, and the content is shown as
	/// passed, with no further setup.
	/// </summary>
	public static MessageBoxResult Show(string message, string caption = "Nordevio", MessageBoxButton button = MessageBoxButton.OK,
		MessageBoxImage image = MessageBoxImage.None, Window owner = null)
	{
		var dialog = new AppDialogWindow(message, caption, button, image);

		// Application.Current is accessed null-conditionally, so with no running WPF application
		// the search yields null and the screen-centred branch is taken.
		var ownerWindow = owner ??
				  Application.Current?.Windows
					  .OfType<Window>()
					  .FirstOrDefault(w => w.IsVisible && w != dialog);

		if (ownerWindow is not null)
		{
			dialog.Owner = ownerWindow;
			dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}
		else
		{
			dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		// ShowDialog blocks the caller until the dialog closes, so Result is read only after the
		// user has answered.
		dialog.ShowDialog();
		return dialog.Result;
	}

	/// <summary>
	/// Follows the same flow as Show, except that InitializeWindow is called on the dialog before
	/// an owner is chosen.
	/// </summary>
	public static MessageBoxResult ShowPrepared(string message, string caption, MessageBoxButton button, MessageBoxImage image, Window owner = null)
	{
		var dialog = new AppDialogWindow(message, caption, button, image);
		dialog.InitializeWindow();

		var ownerWindow = owner ??
				 Application.Current?.Windows
					 .OfType<Window>()
					 .FirstOrDefault(w => w.IsVisible && w != dialog);

		if (ownerWindow is not null)
		{
			dialog.Owner = ownerWindow;
			dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}
		else
		{
			dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		dialog.ShowDialog();
		return dialog.Result;
	}

	public static MessageBoxResult ShowConfirm(string header, string message, string primaryText, string? secondaryText = null,
		MessageBoxImage image = MessageBoxImage.Warning, Window? owner = null)
	{
		// The caption comes from the string table, while ConfigureCustomButtons sets the header,
		// the message and the button labels.
		var dialog = new AppDialogWindow(message, StringTable.TextAt7788(), MessageBoxButton.YesNo, image);
		dialog.ConfigureCustomButtons(header, message, primaryText, secondaryText);

		var ownerWindow = owner ??
				 Application.Current?.Windows
					 .OfType<Window>()
					 .FirstOrDefault(w => w.IsVisible && w != dialog);

		if (ownerWindow is not null)
		{
			dialog.Owner = ownerWindow;
			dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}
		else
		{
			dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		dialog.ShowDialog();
		// Any result other than Yes, such as Cancel or None, is reported as No, so callers only
		// ever see two outcomes.
		return dialog.Result == MessageBoxResult.Yes ? MessageBoxResult.Yes : MessageBoxResult.No;
	}

	public static MessageBoxResult ShowInformation(string details, Window? owner = null)
	{
		// The message is left empty and the text is passed to ShowErrorDetails instead.
		var dialog = new AppDialogWindow(string.Empty, StringTable.TextAt7534(), MessageBoxButton.OK, MessageBoxImage.Information);
		dialog.ShowErrorDetails(details);

		var ownerWindow = owner ??
				 Application.Current?.Windows
					 .OfType<Window>()
					 .FirstOrDefault(w => w.IsVisible && w != dialog);

		if (ownerWindow is not null)
		{
			dialog.Owner = ownerWindow;
			dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}
		else
		{
			dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		dialog.ShowDialog();
		return dialog.Result;
	}

	public static void ShowNotice(string message, string caption)
	{
		// Delegates entirely to AppDialogWindow.ShowMessage, so no owner lookup happens here and
		// no result is returned.
		AppDialogWindow.ShowMessage(message, caption);
	}

	public static MessageBoxResult ShowTitled(string header, string message, Window? owner = null)
	{
		var dialog = new AppDialogWindow(message, StringTable.TextAt7297(), MessageBoxButton.OK, MessageBoxImage.Information);
		dialog.ConfigureHeaderText(header);

		var ownerWindow = owner ??
				 Application.Current?.Windows
					 .OfType<Window>()
					 .FirstOrDefault(w => w.IsVisible && w != dialog);

		if (ownerWindow is not null)
		{
			dialog.Owner = ownerWindow;
			dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}
		else
		{
			dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		dialog.ShowDialog();
		return dialog.Result;
	}
}
