/*
 * Bundles an Epreuve and a Category from a WPF multi-binding into one EpreuveCategoryParameters
 * object, so both can be passed on as a single value.
 */
using System.Windows.Data;
using GalneRio.Model;
using System;

namespace GalneRio.Helpers
{
    public class EpreuveCategoryParameters
    {


        public Epreuve SelectedEpreuve { get; set; }
        public Category SelectedCategory { get; set; }


    }

    public class EpreuveCategoryParametersConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            var res =  new  EpreuveCategoryParameters();

            // Values are matched by type, not by position, so binding order is free; any other
            // value is ignored, and a missing one leaves its property null.
            foreach (var val in values)
            {
                if (val is Epreuve)
                    res.SelectedEpreuve = (Epreuve)val;
                else if (val is Category)
                    res.SelectedCategory = (Category)val;

            }
            return res;

        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way; converting back always throws.
            throw new NotSupportedException();

        }
        #endregion
    }
}
