// Stand-in for the maker's WPF utility library (PWUtil.WPF): base controls the plug-in's XAML derives from.
namespace PWUtil.WPF.Controls
{
    public class ctrlBaseWpf : System.Windows.Controls.UserControl { }
    public class ctrlPWBaseWPFControl : ctrlBaseWpf { }
}
namespace PWUtil.WPF.Classes.GridControl
{
    public class EnhancedDataGrid : System.Windows.Controls.DataGrid { }
}
