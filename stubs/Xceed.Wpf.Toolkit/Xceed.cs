// Stand-in for the Xceed WPF Toolkit and DataGrid, written for GalneRio from its views: it maps the
// two xceed XAML namespaces that the views declare to the two types they use, on plain WPF.
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/datagrid", "Xceed.Wpf.DataGrid")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.DataGrid
{
    /// <summary>
    /// A grid showing its ItemsSource, one column a property.
    /// </summary>
    public class DataGridControl : System.Windows.Controls.DataGrid
    {
        public DataGridControl()
        {
            AutoGenerateColumns = true;
        }
    }

    /// <summary>
    /// A collection view source; its Filter event is CollectionViewSource's.
    /// </summary>
    public class DataGridCollectionViewSource : CollectionViewSource
    {
    }
}

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// The views import this namespace and use nothing of it; the class only makes it exist.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
