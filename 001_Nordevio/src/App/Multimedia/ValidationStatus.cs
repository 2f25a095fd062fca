namespace App.Multimedia;

/// <summary>The outcome of checking a game server before the connect.</summary>
public enum ValidationStatus
{
    Success,
    AuthError,
    Timeout,
    Error
}

public enum GameValidationStatus
{
    Pending
}
