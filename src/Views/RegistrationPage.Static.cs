/*
 * Declares static members of the registration page, one value per app process shared by every
 * instance: an image-selection flag starting false and the message name for the student
 * registration reply.
 */
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views

{
    public partial class RegistrationPage : ContentPage

    {
        public static bool IsImageSelected = false;
        public static readonly string MesRegistrationStudent = "RegistrationStudent";
    }
}
