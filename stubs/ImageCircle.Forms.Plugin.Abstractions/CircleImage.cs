// Stand-in for ImageCircle.Forms.Plugin's CircleImage (the package is not served here): an Image
// drawn round. AssessHomeWorkPage.xaml declares its xmlns but sets nothing on it.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
