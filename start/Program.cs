// Android's part, done here: the system creates the app's activity and runs its lifecycle
// (create, start, resume), then the person uses the app through the console (the stand-in for
// the screen). Leaving the console finishes the activity (pause, stop, destroy).
using System;
using Android.App;
using Velvetec.Droid;
using Xamarin.Forms.Platform.Android;

var system = new Instrumentation();
MainActivity activity = null;
HeadlessPlatform.Invoke(() =>
{
    activity = new MainActivity();
    system.CallActivityOnCreate(activity, null);
    system.CallActivityOnStart(activity);
    system.CallActivityOnResume(activity);
});
new HeadlessConsole().Run(Console.In, Console.Out);
HeadlessPlatform.Invoke(activity.Finish);
