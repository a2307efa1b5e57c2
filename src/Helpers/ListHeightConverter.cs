/*
 * Sets a list's height from its item count, so the list can be sized to fit its rows.
 */
#region Using Directives

using Xamarin.Forms;

#endregion

namespace Velvetec.Helpers
{
    public class ListHeightConverter : IValueConverter
    {
        public ListHeightConverter()
        {
        }

        // A list's height: its item count times the row height given as parameter (default 40).
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is parsed with the invariant culture, so "52.5" means the same in any
            // locale. Three items with parameter "50" give 150.
            var rowHeight = parameter == null ? 40d : System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture);
            // A null value or one that is not a collection gives height 0.
            return (value is System.Collections.ICollection list ? list.Count : 0) * rowHeight;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way; binding back throws.
            throw new System.NotSupportedException();
        }
    }
}
