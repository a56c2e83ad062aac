/*
 * WPF user control code-behind whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace OfficeToolPlus.Modules.PreferenceEditor.Views
{
    public partial class PreferenceControl : UserControl
    {
        public PreferenceControl()
        {
            InitializeComponent();
        }
    }
}
