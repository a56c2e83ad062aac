/*
 * Code-behind for the notification panel view, which only loads its XAML markup.
 */
using Prism.Ioc;
using System.Windows.Controls;

namespace OfficeToolPlus.Modules.Notification.Views
{
    public partial class NotificationPanel : UserControl
    {
        public NotificationPanel()
        {
            InitializeComponent();
        }
    }
}
