/*
 * Two outcomes of a folder dialog: Ok or Cancel.
 */
namespace OfficeToolPlus.Libraries.OpenFolderDialog
{
    public enum OpenFolderDialogResult
    {
        Ok,
        Cancel
    }
}
