/// <summary>
/// The notifications a level script subscribes to; Default for any other by name.
/// </summary>
public enum NotificationID
{
    Default,
    OnLevelLoadComplete,
    OnLevelStarted
}
