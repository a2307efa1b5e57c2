// Stand-in for FFImageLoading.Forms' ImageSourceConverter (the package is not served here): turns a
// file name or an absolute URL into an ImageSource.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => value == null ? null : (ImageSource)value;
    }
}
