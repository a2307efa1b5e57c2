// Stand-in for Android's package manager, app resources and assets (Mono.Android is not served
// here): the stand-in device holds one installed app, this one, installed when the device first
// ran it; its assets are the files under the app's Assets folder (src/Droid/Assets, copied next to
// the program).
using System;
using System.IO;

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum Permission { }

    public enum PackageInfoFlags { }

    public class ApplicationInfo
    {
        public string PackageName { get; internal set; }
        public int Uid { get; internal set; }
        internal string Label;

        public Android.Graphics.Drawables.Drawable LoadIcon(PackageManager pm) => new Android.Graphics.Drawables.BitmapDrawable(new Android.Graphics.Bitmap(48, 48));
        public string LoadLabel(PackageManager pm) => Label;
    }

    public class PackageInfo
    {
        public long FirstInstallTime { get; internal set; }
        public ApplicationInfo ApplicationInfo { get; internal set; }
    }

    public class PackageManager
    {
        /// <summary>The app the stand-in device holds, as the device's records say now. The app has no manifest here; its code names its package.</summary>
        internal static PackageInfo Installed => Install("com.velvetec.examiner", "Velvetec");

        static PackageInfo Install(string package, string label)
        {
            // The install time is kept with the device, so it stays the same across runs.
            var file = Path.Combine(Android.App.Application.DeviceRoot, "system", package + ".installed");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (!File.Exists(file))
                File.WriteAllText(file, Java.Lang.JavaSystem.CurrentTimeMillis().ToString());
            var app = new ApplicationInfo { PackageName = package, Uid = 10000, Label = label };
            return new PackageInfo { FirstInstallTime = long.Parse(File.ReadAllText(file).Trim()), ApplicationInfo = app };
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
            => packageName == Installed.ApplicationInfo.PackageName ? Installed : throw new NameNotFoundException(packageName);

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) => GetPackageInfo(packageName, flags).ApplicationInfo;

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        /// <summary>Opens a file of the app's assets (Assets/ next to the program).</summary>
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }

    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }

    public class ColorStateList
    {
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList();
    }
}

namespace Android.Util
{
    /// <summary>The stand-in device's screen is a terminal: one pixel per density-independent pixel, a phone's 360 by 640.</summary>
    public class DisplayMetrics
    {
        public float Density { get; } = 1f;
        public int WidthPixels { get; } = 360;
        public int HeightPixels { get; } = 640;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionUsageAccessSettings = "android.settings.USAGE_ACCESS_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>The device's id: the setting VELVETEC_DEVICE_ID, else the stand-in device's own.</summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name)
                => name == AndroidId ? (Environment.GetEnvironmentVariable("VELVETEC_DEVICE_ID") is { Length: > 0 } id ? id : "stand-in-device-1") : null;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Resource ids are fixed in this one build: nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}
