using System.Windows.Controls;

namespace OfficeToolPlus.Modules.Homepage.Views
{
    /// <summary>
    /// Interaction logic for Home.xaml
    /// </summary>
    public partial class Home : System.Windows.Controls.UserControl
    {
        public Home()
        {
            // Loads Home.xaml and creates _list; nothing may use _list before this.
            InitializeComponent();
        }
    }
}
