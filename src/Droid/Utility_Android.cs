/*
 * Declares an empty public class in the Android project's namespace.
 */
using Android.Content;
using Android.OS;
using System.Net.Http;
using Xamarin.Forms;

namespace Velvetec.Droid
{
    public class Utility_Android
    {
    }
}
