namespace OfficeToolPlus.Core.Notification
{
    /// <summary>
    /// Button the user pressed; None when the notification closed without a choice.
    /// </summary>
    public enum NNormalButton
    {
        None,
        Yes,
        No,
        OK,
        Cancel
    }
}
