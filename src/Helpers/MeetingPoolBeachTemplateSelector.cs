/*
 * Chooses a pool or beach template for a Heat from the type and name of its parent round's
 * Epreuve; both templates are supplied through properties.
 */
using System.Windows;
using System.Windows.Controls;
using GalneRio.Model;
using GalneRio.Service;

namespace GalneRio.Helpers
{
    public class MeetingPoolBeachTemplateSelector :  DataTemplateSelector
    {


        public DataTemplate PoolTemplate { get; set; }
        public DataTemplate BeachTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                var round = (item as Heat).ParentRound;
                if (round != null)
                {
                    var epreuve = round.Epreuve;
                    if (epreuve.Type == SpecialityType.EauPlate)
                    {
                        // Flat-water events whose name contains "SERC" (case-sensitive) still get
                        // the beach template.
                        if (epreuve.Name.Contains("SERC"))
                        {
                            return BeachTemplate;
                        }
                        else
                        {
                            return PoolTemplate;
                        }
                    }
                    if (epreuve.Type == SpecialityType.Cotier)
                    {
                        return BeachTemplate;
                    }
                }
            }
            // Other speciality types, a heat with no parent round and a null item all get null.
            return null;
        }
    }
}
