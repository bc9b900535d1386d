/*
 * Picks how a Result is shown: as disqualified, as forfeit, or with its performance.
 */
using System.Windows;
using System.Windows.Controls;
using GalneRio.Model;

namespace GalneRio.Helpers
{
    internal class ResultPerfTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PerfTemplate { get; set; }

        public DataTemplate DisqTemplate { get; set; }

        public DataTemplate ForfeitTemplate { get; set; }

        #region DataTemplateSelector Members

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var result = item as Result;

            if (result != null)
            {
                // Disqualification is tested before forfeit, so a result flagged both ways shows
                // DisqTemplate; a result flagged neither way gets PerfTemplate.
                if (result.IsDisqualified)
                {
                    return DisqTemplate;
                }
                if (result.IsForfeit)
                {
                    return ForfeitTemplate;
                }
                return PerfTemplate;
            }
            // An item that is not a Result, including null, gets no template.
            return null;
        }

        #endregion
    }
}
