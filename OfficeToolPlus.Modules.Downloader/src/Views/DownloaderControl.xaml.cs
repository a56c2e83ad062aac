/*
 * Code-behind that only loads the downloader view's XAML; the module registers it for navigation.
 */
using System.Windows.Controls;

namespace OfficeToolPlus.Modules.Downloader.Views
{
    /// <summary>
    /// DownloaderControl.xaml 的交互逻辑
    /// </summary>
    public partial class DownloaderControl : UserControl
    {
        public DownloaderControl()
        {
            InitializeComponent();
        }
    }
}
