using System;
using System.Globalization;
using System.Windows.Data;
using GalneRio.Helpers;

namespace GalneRio.View
{
    /// <summary>
    /// Shows a time as "mm:ss.ff" and reads it back with DateUtil. A binding's StringFormat only
    /// formats: the default conversion back cannot parse "01:05.32" (FormatException), so the
    /// typed time would never reach the source.
    /// </summary>
    public class PerfTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DateUtil.FormatTime((DateTime)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DateUtil.ParseMaskedStringToTime(value as string);
        }
    }
}
