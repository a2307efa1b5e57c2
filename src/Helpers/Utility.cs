using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace Velvetec.Helpers
{
    /// <summary>
    /// Shared helpers: time stamps, the date and time texts the pages show, colours, navigation
    /// and permissions.
    /// </summary>
    public static partial class Utility
    {
        static readonly Random random = new Random();
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        // What the server may send: dates with or without a time, times with or without seconds.
        static readonly string[] dateFormats = { "yyyy-MM-dd HH:mm:ss", "yyyy-M-d H:mm:ss", "yyyy-MM-dd", "yyyy-M-d", "dd-MM-yyyy", "dd/MM/yyyy", "dd MMM, yyyy", "yyyy-MM-ddTHH:mm:ss" };
        static readonly string[] timeFormats = { "HH:mm:ss", "H:mm:ss", "HH:mm", "H:mm", "hh:mm tt", "h:mm tt", "hh:mm:ss tt" };

        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public static long GetTimeStampOfCurentDateMilli() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>Seconds since 1970-01-01 UTC.</summary>
        public static long GetTimeStampOfCurentDate() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>Seconds since 1970-01-01 UTC of a date (a date without a kind is local).</summary>
        public static long GetTimeStampOfDate(DateTime date) => new DateTimeOffset(date.Kind == DateTimeKind.Utc ? date : DateTime.SpecifyKind(date, DateTimeKind.Local)).ToUnixTimeSeconds();

        public static Color RandomColorGenerator() => Color.FromRgb(random.Next(256), random.Next(256), random.Next(256));

        /// <summary>Turns the side menu's swipe on or off while the drawer is the main page.</summary>
        public static void SetMasterDetailsGesture(bool isEnabled)
        {
            if (Application.Current?.MainPage is MasterDetailPage masterDetail)
            {
                masterDetail.IsGestureEnabled = isEnabled;
            }
        }

        /// <summary>Removes the page below the top one from the current navigation stack.</summary>
        public static void RemovePrviousPage()
        {
            Page page = Application.Current?.MainPage;
            if (page is MasterDetailPage masterDetail)
            {
                page = masterDetail.Detail;
            }
            var stack = page?.Navigation.NavigationStack;
            if (stack != null && stack.Count > 1)
            {
                page.Navigation.RemovePage(stack[stack.Count - 2]);
            }
        }

        /// <summary>Asks for a permission when it is not granted yet; tells why when it is refused.</summary>
        public static async Task<PermissionStatus> CheckPermissions(Permission permission, string rationale)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                if (results.ContainsKey(permission))
                {
                    status = results[permission];
                }
                if (status != PermissionStatus.Granted)
                {
                    await Application.Current.MainPage.DisplayAlert(Constants.project_name, rationale, Constants.okTitle);
                }
            }
            return status;
        }

        static string FormatDate(string value, string format)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            if (DateTime.TryParseExact(value.Trim(), dateFormats, inv, DateTimeStyles.None, out var date) || DateTime.TryParse(value, inv, DateTimeStyles.None, out date))
            {
                return date.ToString(format, inv);
            }
            return value;
        }

        /// <summary>"2019-03-05" → "05 Mar, 2019".</summary>
        public static string getDateForExamlist(string date) => FormatDate(date, "dd MMM, yyyy");
        public static string getDateForOnlineExam(string date) => FormatDate(date, "dd MMM, yyyy");
        public static string getFormattedDateStr(string date) => FormatDate(date, "dd MMM, yyyy");
        public static string getDateForPaperGeneration(string date) => FormatDate(date, "dd MMM, yyyy");
        public static string getDateForExam(string date) => FormatDate(date, "dd MMM, yyyy");

        /// <summary>"14:30:00" → "02:30 PM".</summary>
        public static string getTimeForExamlist(string time)
        {
            if (string.IsNullOrEmpty(time))
            {
                return time;
            }
            if (DateTime.TryParseExact(time.Trim(), timeFormats, inv, DateTimeStyles.None, out var parsed) || DateTime.TryParse(time, inv, DateTimeStyles.None, out parsed))
            {
                return parsed.ToString("hh:mm tt", inv);
            }
            return time;
        }

        static string Clock(TimeSpan span, string separator) =>
            string.Format(inv, "{0:00}{3}{1:00}{3}{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds, separator);

        /// <summary>Seconds → "01 : 05 : 09".</summary>
        public static string setHourMinDisplay(int seconds) => Clock(TimeSpan.FromSeconds(seconds), " : ");

        /// <summary>Seconds → "01:05:09" (what getSecondsfromTimespan reads back).</summary>
        public static string setHourMinDisplayWithoutSpace(int seconds) => Clock(TimeSpan.FromSeconds(seconds), ":");

        public static string getSecondtohhhmmss(double seconds) => Clock(TimeSpan.FromSeconds(Math.Round(seconds)), ":");

        /// <summary>An exam's duration in minutes → "01:30:00".</summary>
        public static string getTimeForExam(double minutes) => Clock(TimeSpan.FromSeconds(Math.Round(minutes * 60)), ":");

        /// <summary>"01:05:09" (or "05:09", or plain seconds) → 3909.</summary>
        public static int getSecondsfromTimespan(string time)
        {
            int seconds = 0;
            foreach (var part in (time ?? "").Split(':'))
            {
                seconds = seconds * 60 + (int)double.Parse(string.IsNullOrWhiteSpace(part) ? "0" : part, inv);
            }
            return seconds;
        }

        /// <summary>"87.456" → "87.46"; an empty value is "0.00".</summary>
        public static string getTwoValueAfterdot(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "0.00";
            }
            return double.TryParse(value, NumberStyles.Float, inv, out var number) ? number.ToString("0.00", inv) : value;
        }

        /// <summary>87.456 → "87.46%".</summary>
        public static string getTwoValueAfterdotForPercentage(double value) => value.ToString("0.00", inv) + "%";
    }
}
