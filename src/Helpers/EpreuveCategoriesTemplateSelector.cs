/*
 * Picks the template for an event item in the TreeViewEpreuves tree from the current event's
 * ranking mode, looking the template up by key among that tree's resources.
 */
using System.Windows;
using System.Windows.Controls;
using GalneRio.Service;

namespace GalneRio.Helpers
{
    public class EpreuveCategoriesTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                var treeView = Application.Current.MainWindow.FindName("TreeViewEpreuves") as TreeView;

                // The all-categories flag is checked first, so it wins if both flags are set; with
                // neither set, or with a null item, null is returned.
                if (DataAccessService.Instance.CurrentEvent.IsRankedAllCategories)
                {
                    return treeView.FindResource("EpreuveTemplate") as DataTemplate;
                }
                if (DataAccessService.Instance.CurrentEvent.IsRankedByCategories)
                {
                    return treeView.FindResource("EpreuveCategoriesTemplate") as DataTemplate;
                }
                return null;
            }
            return null;
        }
    }
}
