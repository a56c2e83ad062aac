/*
 * Selects which SHA-2 digest size a file checksum is computed with.
 */
namespace OfficeToolPlus.Libraries.Server.Data
{
    public enum HashKind
    {
        SHA256,
        SHA384,
        SHA512
    }
}
