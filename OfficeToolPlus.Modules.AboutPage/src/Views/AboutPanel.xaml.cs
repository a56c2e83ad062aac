/*
 * Code-behind for the about panel; it only loads its XAML.
 */
using System.Windows.Controls;

namespace OfficeToolPlus.Modules.AboutPage.Views
{
    public partial class AboutPanel : UserControl
    {
        public AboutPanel()
        {
            InitializeComponent();
        }
    }
}
