// Stand-in for Xamarin.Forms' Android platform (not servable without the Android workload): the
// activity that hosts a Forms application; here it shows the app headless.
namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
        }
    }
}
namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
        }
    }
}
