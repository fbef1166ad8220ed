/*
 * A pass-through converter that can be placed in a binding to watch the values that flow through
 * it.
 */
namespace MDCAdminTool
{
    using System;
    using System.Windows.Data;
    using System.Globalization;

    public class DebugConverter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            // Returns the value unchanged, so adding the converter does not change what is
            // displayed.
            return value;
        }

        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            // Only one-way bindings are supported; a two-way binding would throw when writing
            // back.
            throw new NotSupportedException();
        }
    }
}
