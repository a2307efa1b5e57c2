/*
 * Shared static state: an image-selected flag and the registration message key.
 */
using Xamarin.Forms;

namespace Velvetec.Views
{
    public partial class UserRegistrationPage : ContentPage
    {
        public static bool IsImageSelected = false;
        public static readonly string MesRegistrationStudent = "RegistrationStudent";
    }
}
