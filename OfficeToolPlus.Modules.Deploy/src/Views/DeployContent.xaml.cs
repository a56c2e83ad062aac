/*
 * Code-behind for the deploy view, which only loads its XAML markup.
 */
using System.Windows.Controls;

namespace OfficeToolPlus.Modules.Deploy.Views;

public partial class DeployContent : UserControl
{
    public DeployContent()
    {
        InitializeComponent();
    }
}
