/*
 * Selects a meeting's tree template, using the by-categories layout only when the current event
 * ranks individuals or relays by category.
 */
using System.Windows;
using System.Windows.Controls;
using GalneRio.Model;
using GalneRio.Service;

namespace GalneRio.Helpers
{
    public class TreeViewCategoriesTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AllCategoriesTemplate { get; set; }

        public DataTemplate ByCategoriesTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var meet = item as Meeting;
            var isFlatWater = false;
            if (meet != null)
                if (meet.SpecialityType == SpecialityType.EauPlate)
                    isFlatWater = true;

            // Flat-water meetings always get AllCategoriesTemplate whatever the event flags say; a
            // null or non-Meeting item counts as not flat water and follows the flags.
            if (!isFlatWater)
            {
                if (DataAccessService.Instance.CurrentEvent.IsRankedByCategories ||
                    DataAccessService.Instance.CurrentEvent.IsRelayRankedByCategories)
                {
                    return ByCategoriesTemplate;
                }
            }
            return AllCategoriesTemplate;
        }
    }
}
