using System.Windows;

namespace OfficeToolPlus.Libraries.OpenFolderDialog
{
    /// <summary>
    /// Lets the user pick a folder with WPF's folder dialog.
    /// </summary>
    public class OpenFolderDialog
    {
        public string SelectedFolder { get; private set; }

        public OpenFolderDialogResult ShowDialog(Window owner)
        {
            var dialog = new Microsoft.Win32.OpenFolderDialog();
            if (dialog.ShowDialog(owner) == true)
            {
                SelectedFolder = dialog.FolderName;
                return OpenFolderDialogResult.Ok;
            }
            return OpenFolderDialogResult.Cancel;
        }
    }
}
