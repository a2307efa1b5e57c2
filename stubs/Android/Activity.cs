// Stand-in for Android's activity and context classes (Mono.Android is not served here): the
// members that src/Droid and the headless Forms platform call. The stand-in device holds one
// installed app (this one); its services answer from what the device records.
using System.IO;

namespace Android.Content
{
    public abstract class Context
    {
        public const string UsageStatsService = "usagestats";
        public const string AppOpsService = "appops";
        public const string InputMethodService = "input_method";

        protected Context() => _ = Android.App.Application.DeviceRoot; // the device is set up before any context

        static readonly object[] services = { new Android.App.Usage.UsageStatsManager(), new Android.App.AppOpsManager(), new Android.Views.InputMethods.InputMethodManager() };

        public Context ApplicationContext => Android.App.Application.Context;
        public PM.ApplicationInfo ApplicationInfo => PM.PackageManager.Installed.ApplicationInfo;
        public PM.PackageManager PackageManager { get; } = new PM.PackageManager();
        public Res.AssetManager Assets { get; } = new Res.AssetManager();
        public Res.Resources Resources { get; } = new Res.Resources();
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public object GetSystemService(string name) => name switch
        {
            UsageStatsService => services[0],
            AppOpsService => services[1],
            InputMethodService => services[2],
            _ => null
        };

        /// <summary>The stand-in device has no other activities (settings screens...): an intent to one opens nothing.</summary>
        public virtual void StartActivity(Intent intent) { }
    }

    public class ContentResolver { }

    public class Intent
    {
        public Intent(string action) { }
        public Intent SetFlags(ActivityFlags flags) => this;
    }

    [System.Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }
}

namespace Android.OS
{
    public sealed class Bundle
    {
    }

    public interface IBinder { }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Directory.CreateDirectory(Path.Combine(Android.App.Application.DeviceRoot, "sdcard")).FullName);
    }
}

namespace Android.App
{
    /// <summary>The app's own context. Its files folder is where Xamarin.Android's MyDocuments points: the
    /// stand-in device keeps it under the folder that the setting VELVETEC_DATA names (default ~/.velvetec),
    /// and points System.Environment's MyDocuments there.</summary>
    public class Application : Android.Content.Context
    {
        internal static readonly string DeviceRoot = System.Environment.GetEnvironmentVariable("VELVETEC_DATA") is { Length: > 0 } d ? Path.GetFullPath(d)
            : Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".velvetec");
        static readonly string FilesPath = Path.Combine(DeviceRoot, "data", "files");
        static readonly Application context;

        static Application()
        {
            Directory.CreateDirectory(FilesPath);
            System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", FilesPath);
            context = new Application();
        }

        public static Android.Content.Context Context => context;
    }

    public class Activity : Android.Content.Context
    {
        int state; // 1 created, 2 started, 3 resumed, 0 destroyed

        public Android.Views.View CurrentFocus => null;
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }

        public void StartActivityForResult(Android.Content.Intent intent, int requestCode) => StartActivity(intent);

        /// <summary>Ends the activity: the system pauses, stops and destroys it.</summary>
        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            if (state == 3) PerformPause();
            if (state == 2) PerformStop();
            if (state == 1) PerformDestroy();
        }

        internal void PerformCreate(Android.OS.Bundle b) { state = 1; OnCreate(b); }
        internal void PerformStart() { state = 2; OnStart(); }
        internal void PerformResume() { state = 3; Usage.UsageStatsManager.Foreground(ApplicationInfo.PackageName, true); OnResume(); }
        internal void PerformPause() { state = 2; Usage.UsageStatsManager.Foreground(ApplicationInfo.PackageName, false); OnPause(); }
        internal void PerformStop() { state = 1; OnStop(); }
        internal void PerformDestroy() { state = 0; OnDestroy(); }
    }

    /// <summary>What Android's system does to an activity: it drives its lifecycle (start/ and tests use it).</summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Android.OS.Bundle icicle) => activity.PerformCreate(icicle);
        public void CallActivityOnStart(Activity activity) => activity.PerformStart();
        public void CallActivityOnResume(Activity activity) => activity.PerformResume();
    }

    public class Service : Android.Content.Context { }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class ActivityAttribute : System.Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class ServiceAttribute : System.Attribute
    {
        public string Name { get; set; }
        public string Permission { get; set; }
    }
}

namespace Android.App.Job
{
    public sealed class JobParameters { }

    /// <summary>The stand-in device has no job scheduler: nothing starts a job, and a finished one is not rescheduled.</summary>
    public abstract class JobService : Service
    {
        public abstract bool OnStartJob(JobParameters @params);
        public abstract bool OnStopJob(JobParameters @params);
        public void JobFinished(JobParameters @params, bool wantsReschedule) { }
    }
}
