namespace App.Models;

/// <summary>The log categories, log events and status texts of a button action that calls the API (MainWindow.RunButtonActionAsync).</summary>
public static class ActionText
{
    public const string LogCategory = "api";
    public const string ActionLogCategory = "ui";
    public const string ApiErrorMessage = "action.api_error";
    public const string StatusCodePrefix = "status=";
    public const string NetworkErrorMessage = "action.network_error";
    public const string NetworkErrorStatus = "The server can't be reached. Check your connection.";
    public const string TimeoutMessage = "action.timeout";
    public const string TimeoutStatus = "The server took too long to answer. Try again.";
    public const string ActionFailedMessage = "action.failed";
    public const string ActionFailedStatus = "Something went wrong. Try again.";
}
