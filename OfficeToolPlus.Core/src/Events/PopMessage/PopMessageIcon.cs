namespace OfficeToolPlus.Core.Events.PopMessage
{
    /// <summary>
    /// Icon shown on a pop-up message; None means no icon is drawn.
    /// </summary>
    public enum PopMessageIcon
    {
        None,
        Info,
        Question,
        Warning,
        Error,
        Success
    }
}
