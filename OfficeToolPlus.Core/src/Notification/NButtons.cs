namespace OfficeToolPlus.Core.Notification
{
    /// <summary>
    /// Button set offered by a notification; each maps to NNormalButton results.
    /// </summary>
    public enum NButtons
    {
        OK,
        OKCancel,
        YesNo
    }
}
