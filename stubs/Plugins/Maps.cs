// Stand-in for Xamarin.Forms.Maps' Geocoder (the package is not served here): RegistrationPage only
// creates one and calls nothing on it.
namespace Xamarin.Forms.Maps
{
    public class Geocoder
    {
    }
}
