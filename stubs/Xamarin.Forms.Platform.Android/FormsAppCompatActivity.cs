// Stand-in for Xamarin.Forms' Android platform (not servable without the Android workload): the
// activity that hosts a Forms application; here it shows the app headless (HeadlessPlatform).
namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        bool started;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            HeadlessPlatform.Load(this, application);
        }

        // As on Android: the first start starts the app, a later one resumes it, a stop sleeps it.
        protected override void OnStart()
        {
            base.OnStart();
            if (application == null) return;
            if (started) application.SendResume(); else application.SendStart();
            started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        // Back goes to the app's popups and pages first; unhandled, the activity's default runs.
        public override void OnBackPressed()
        {
            if (!HeadlessPlatform.SendBack())
                base.OnBackPressed();
        }
    }
}
namespace Xamarin.Forms
{
    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            global::Xamarin.Forms.Platform.Android.HeadlessPlatform.Init();
        }
    }
}
