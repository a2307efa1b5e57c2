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
    }
}
