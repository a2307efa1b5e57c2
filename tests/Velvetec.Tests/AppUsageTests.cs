using System.Globalization;
using System.Text.RegularExpressions;
using Velvetec.DBModels;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>
    /// App usage, the sessions MainActivity's lifecycle recorded (OnStart to OnStop), by date.
    /// The page is reached from the upgrade home of the Velvetec school build (VELVETEC_SCHOOL_APP=1).
    /// </summary>
    [Collection("App")]
    public class AppUsageTests
    {
        readonly AppFixture app;
        public AppUsageTests(AppFixture app) => this.app = app;

        static DateTime Clock(string text) => DateTime.ParseExact(text, "HH:mm:ss tt", CultureInfo.InvariantCulture);

        /// <summary>Logs in to the school build and opens App Usage; returns the page once its rows are shown.</summary>
        string OpenAppUsage()
        {
            Assert.StartsWith("== HomeUpgradationPage", AppFixture.School(() => app.LogIn("student", "student123")));
            app.Do("tap appUsageModule");
            Assert.True(app.Console.WaitFor("== AppUsagePage", 15000), app.Console.Screen());
            return app.Console.Screen();
        }

        [Fact]
        public void TodaysSessionsAreListedWithTheirTimes()
        {
            var closing = DateTime.Now.AddSeconds(-1);
            app.Restart(); // the session that began at the login ends here
            var closed = DateTime.Now.AddSeconds(1);
            var screen = OpenAppUsage();
            Assert.Contains("lblDate: " + DateTime.Today.ToString("dd-MM-yyyy"), screen);
            var rows = Regex.Matches(screen, @"row \d+: (\S+ \S+) \| (\S+ \S+) \| (\S+)").Select(m => (begin: Clock(m.Groups[1].Value), end: Clock(m.Groups[2].Value), length: TimeSpan.Parse(m.Groups[3].Value))).ToList();
            Assert.Contains(rows, r => r.end.TimeOfDay >= closing.TimeOfDay && r.end.TimeOfDay <= closed.TimeOfDay);
            Assert.All(rows, r => Assert.Equal(r.end - r.begin, r.length));
        }

        [Fact]
        public void AnotherDateListsItsOwnSessions()
        {
            // The device has had the app for three days; yesterday it recorded one session.
            var installed = new DateTimeOffset(DateTime.Today.AddDays(-3).AddHours(12)).ToUnixTimeMilliseconds();
            File.WriteAllText(Path.Combine(app.DataFolder, "system", "com.velvetec.examiner.installed"), installed.ToString());
            var yesterday = DateTime.Today.AddDays(-1);
            HeadlessPlatform.Invoke(() => App.AppUsageUtil.InsertInAppData(new AppData { pkg_name = "com.velvetec.examiner", currentdate = yesterday.AddHours(10), begin_time = "10:00:00 AM", end_time = "10:20:30 AM" }));
            OpenAppUsage();
            var screen = app.Do("tap lblDate");
            Assert.Contains("row 2: " + yesterday.ToString("dd-MM-yyyy"), screen);
            Assert.Contains("row 3: " + yesterday.AddDays(-1).ToString("dd-MM-yyyy"), screen);
            app.Do("row 2");
            app.Do("tap OK");
            Assert.True(app.Console.WaitFor("row 1: 10:00:00 AM | 10:20:30 AM | 00:20:30", 15000), app.Console.Screen());
            screen = app.Console.Screen();
            Assert.Contains("lblDate: " + yesterday.ToString("dd-MM-yyyy"), screen);
            Assert.DoesNotContain("row 2:", screen);
        }
    }
}
