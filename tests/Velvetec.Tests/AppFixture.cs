using System.Collections.Concurrent;
using Android.App;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Velvetec.Droid;
using Velvetec.Server;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>Every screen test shares one app and one server, one test at a time.</summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }

    /// <summary>
    /// The server stand-in in-process on a free loopback port, and the app started as start/ does:
    /// MainActivity created and run through Android's Instrumentation on the headless UI thread.
    /// The app's settings are set before App's statics are first read.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public readonly WebApplication Server;
        public readonly Store Store;
        public readonly string DataFolder = Directory.CreateTempSubdirectory("velvetec-test-").FullName;
        public readonly HeadlessConsole Console = new HeadlessConsole();
        /// <summary>The paths the server was asked for, oldest first.</summary>
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        readonly Instrumentation system = new Instrumentation();
        MainActivity activity;

        public AppFixture()
        {
            Environment.SetEnvironmentVariable("VELVETEC_DATA", DataFolder);
            Server = ServerHost.Build(new[] { "--urls", "http://127.0.0.1:0" });
            Server.Use((context, next) => { Requests.Enqueue(context.Request.Path); return next(); });
            Server.StartAsync().GetAwaiter().GetResult();
            var address = Server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Environment.SetEnvironmentVariable("VELVETEC_SERVER", address);
            Store = Routes.StoreOf(Server);
            Start();
        }

        void Start()
        {
            HeadlessPlatform.Invoke(() =>
            {
                activity = new MainActivity();
                system.CallActivityOnCreate(activity, null);
                system.CallActivityOnStart(activity);
                system.CallActivityOnResume(activity);
            });
            HeadlessPlatform.WaitIdle();
        }

        /// <summary>Finishes the activity and starts a new one; what the app stored stays.</summary>
        public void Restart()
        {
            HeadlessPlatform.WaitIdle();
            HeadlessPlatform.Invoke(activity.Finish);
            Start();
        }

        /// <summary>A fresh install: the stored properties are gone, the app opens on the login page.</summary>
        public void LoggedOut()
        {
            HeadlessPlatform.WaitIdle();
            HeadlessPlatform.Invoke(activity.Finish);
            File.Delete(Path.Combine(DataFolder, "properties.json"));
            Start();
        }

        /// <summary>From a fresh install, types the user and password and taps LOGIN; returns the screen.</summary>
        public string LogIn(string user, string password)
        {
            LoggedOut();
            Do($"type etUsername {user}");
            Do($"type etPassword {password}");
            return Do("tap LOGIN");
        }

        /// <summary>True once the activity has finished (the app closed).</summary>
        public bool Finished => activity.IsFinishing;

        /// <summary>One console command; returns the screen after it.</summary>
        public string Do(string command) => Console.Execute(command);

        /// <summary>The list rows of a screen, each without its "row N: ".</summary>
        public static List<string> Rows(string screen) =>
            screen.Split('\n').Where(l => l.StartsWith("  row ")).Select(l => l.Substring(l.IndexOf(": ") + 2).Trim()).ToList();

        /// <summary>Runs the steps in the Velvetec school build (the start setting VELVETEC_SCHOOL_APP).</summary>
        public static T School<T>(Func<T> steps)
        {
            App.IsVelvetecSchool = true;
            try { return steps(); }
            finally { App.IsVelvetecSchool = false; }
        }

        public void Dispose()
        {
            HeadlessPlatform.Invoke(activity.Finish);
            Server.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(DataFolder, true);
        }
    }
}
