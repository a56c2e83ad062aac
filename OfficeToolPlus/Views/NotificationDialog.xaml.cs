/*
 * Code-behind for the notification dialog view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace OfficeToolPlus.Views
{
    public partial class NotificationDialog : UserControl
    {
        public NotificationDialog()
        {
            InitializeComponent();
        }
    }
}
