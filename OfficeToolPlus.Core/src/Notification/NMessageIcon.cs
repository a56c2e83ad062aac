namespace OfficeToolPlus.Core.Notification
{
    /// <summary>
    /// Icon for a notification; None shows the message without an icon.
    /// </summary>
    public enum NMessageIcon
    {
        None,
        Info,
        Question,
        Warning,
        Error
    }
}
