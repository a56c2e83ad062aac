// Plain stand-in for the Office applications' shared interop types (Microsoft.Office.Core), written from this
// project's callers.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoTriStateMixed = -2
    }
}
