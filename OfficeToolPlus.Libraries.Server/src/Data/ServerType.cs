/*
 * Enumerates server kinds; Unknown is zero, so it is the default value.
 */
namespace OfficeToolPlus.Libraries.Server.Data
{
    #region Enums

    public enum ServerType
    {
        Unknown = 0,

        Server = 1,

        GitHub = 2,

        Web = 3
    }

    #endregion
}
