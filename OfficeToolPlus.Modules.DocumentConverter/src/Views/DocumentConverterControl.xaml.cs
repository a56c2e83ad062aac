/*
 * Code-behind for the converter view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace OfficeToolPlus.Modules.DocumentConverter.Views;

/// <summary>
/// DocumentConverterControl.xaml 的交互逻辑
/// </summary>
public partial class DocumentConverterControl : UserControl
{
    public DocumentConverterControl()
    {
        InitializeComponent();
    }
}
