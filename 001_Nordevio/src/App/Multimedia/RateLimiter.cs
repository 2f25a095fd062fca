namespace App.Multimedia;

/// <summary>
/// Thins out the logging of a repeating failure: the first failure of a run is let through, then one after every
/// <c>maximum</c> held back (or once <c>window</c> has passed); <c>count</c> tells how many were held back. A success resets the key.
/// </summary>
public static class RateLimiter
{
    private static readonly Dictionary<string, (int Suppressed, DateTimeOffset LastAcquired)> States = new(StringComparer.Ordinal);

    public static void Reset(string key)
    {
        lock (States)
            States.Remove(key);
    }

    public static bool TryAcquire(string key, out int count, int maximum, TimeSpan? window = null)
    {
        var now = DateTimeOffset.UtcNow;
        lock (States)
        {
            if (States.TryGetValue(key, out var state) && state.Suppressed < maximum && !(now - state.LastAcquired >= window))
            {
                count = state.Suppressed + 1;
                States[key] = (count, state.LastAcquired);
                return false;
            }
            count = state.Suppressed;
            States[key] = (0, now);
            return true;
        }
    }
}
