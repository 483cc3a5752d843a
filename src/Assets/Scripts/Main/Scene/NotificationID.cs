namespace PRIRORA.Notification
{
    /// <summary>
    /// IDs of the game's local notifications; AdPopUpScene names the type, and no notification is scheduled.
    /// </summary>
    public enum NotificationID
    {
    }
}
