/*
 * WPF user control code-behind whose constructor only loads the control's XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeToolPlus.Modules.SettingsPage.Views
{
    public partial class SettingsPanel : UserControl
    {
        public SettingsPanel()
        {
            InitializeComponent();
        }
    }
}
