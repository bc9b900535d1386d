/*
 * Loads the window's XAML; the tree view selection handler receives the newly selected object
 * through e.NewValue.
 */
using System.Windows;
using System.Windows.Controls;


namespace GalneRio.View
{
    public partial class HeatByCatPropertiesWindow : Window
    {
        public HeatByCatPropertiesWindow()
        {
            this.InitializeComponent();
        }

        private void TreeViewMeetingElementSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            object selectedObj = e.NewValue;
        }
    }
}
