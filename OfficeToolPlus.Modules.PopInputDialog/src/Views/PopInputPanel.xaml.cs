/*
 * Code-behind that only loads the panel layout defined in XAML.
 */
using System.Windows.Controls;

namespace OfficeToolPlus.Modules.PopInputDialog.Views
{
    /// <summary>
    /// PopInputPanel.xaml 的交互逻辑
    /// </summary>
    public partial class PopInputPanel : UserControl
    {
        public PopInputPanel()
        {
            InitializeComponent();
        }
    }
}
