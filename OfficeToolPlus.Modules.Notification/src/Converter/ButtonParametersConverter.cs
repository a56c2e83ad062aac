/*
 * Packs the first two bound values into one list, so a single command parameter carries both;
 * converting back throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace OfficeToolPlus.Modules.Notification.Converter
{
    public class ButtonParametersConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs at least two values or the indexing throws, and any values past the second are
            // dropped.
            return new List<object>
            {
                values[0],
                values[1],
            };
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
