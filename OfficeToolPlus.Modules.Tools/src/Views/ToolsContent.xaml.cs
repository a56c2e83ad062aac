/*
 * Code-behind for the tools view; InitializeComponent loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace OfficeToolPlus.Modules.Tools.Views
{
    public partial class ToolsContent : UserControl
    {
        public ToolsContent()
        {
            InitializeComponent();
        }
    }
}
