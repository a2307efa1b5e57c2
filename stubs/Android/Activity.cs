// Stand-in for Android's activity and context classes (Mono.Android is not served here): the
// members that src/Droid and the headless Forms platform call.
namespace Android.Content
{
    public abstract class Context
    {
    }
}

namespace Android.OS
{
    public sealed class Bundle
    {
    }
}

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnBackPressed() { }

        internal void PerformCreate(Android.OS.Bundle b) => OnCreate(b);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
    }

    /// <summary>What Android's system does to an activity: it drives its lifecycle (start/ and tests use it).</summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Android.OS.Bundle icicle) => activity.PerformCreate(icicle);
        public void CallActivityOnStart(Activity activity) => activity.PerformStart();
        public void CallActivityOnResume(Activity activity) => activity.PerformResume();
        public void CallActivityOnPause(Activity activity) => activity.PerformPause();
        public void CallActivityOnStop(Activity activity) => activity.PerformStop();
        public void CallActivityOnDestroy(Activity activity) => activity.PerformDestroy();
    }
}
