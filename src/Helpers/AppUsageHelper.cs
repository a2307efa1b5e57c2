using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SQLite.Net;
using Velvetec.DBModels;
using Xamarin.Forms;

namespace Velvetec.Helpers
{
    /// <summary>
    /// The app-usage records in AppUsage.sqlite (through ISQLite): each app's use per day and the
    /// examiner's own sessions (AppData), and the installed apps' foreground time (InstalledAppData).
    /// Dates are "dd-MM-yyyy" text, on the device's local calendar.
    /// </summary>
    public class AppUsageHelper
    {
        SQLiteConnection Open()
        {
            var conn = DependencyService.Get<ISQLite>().GetAppUsageConnection();
            conn.CreateTable<AppData>();
            conn.CreateTable<InstalledAppData>();
            return conn;
        }

        public List<AppData> GetAppData()
        {
            using (var conn = Open()) return conn.Table<AppData>().ToList();
        }

        public void InsertInAppData(AppData data)
        {
            using (var conn = Open()) conn.Insert(data);
        }

        /// <summary>
        /// A row read back from GetAppData is written whole. A new one (no id) ends the package's
        /// latest open session (end_time "0") with its end_time.
        /// </summary>
        public void UpdateAppData(AppData data)
        {
            using (var conn = Open())
            {
                if (data.id != 0)
                    conn.Update(data);
                else
                    conn.Execute("UPDATE AppData SET end_time = ? WHERE id = (SELECT MAX(id) FROM AppData WHERE pkg_name = ? AND end_time = '0')", data.end_time, data.pkg_name);
            }
        }

        public List<InstalledAppData> GetInstalledAppData()
        {
            using (var conn = Open()) return conn.Table<InstalledAppData>().ToList();
        }

        public void InsertInInstallApp(InstalledAppData data)
        {
            using (var conn = Open()) conn.Insert(data);
        }

        public void UpdateInstallAppData(InstalledAppData data)
        {
            using (var conn = Open()) conn.Update(data);
        }

        /// <summary>The foreground time (ms) stored for the package, 0 when none is.</summary>
        public long GetPrivousUseTime(string pkg_name)
        {
            using (var conn = Open())
            {
                var row = conn.Find<InstalledAppData>(pkg_name);
                return row != null && long.TryParse(row.app_fore_ground_time, out long time) ? time : 0;
            }
        }

        /// <summary>The local date ("dd-MM-yyyy") of a time in milliseconds since 1970.</summary>
        public string GetDateToTimeStamp(long TimeStamp)
            => DateTimeOffset.FromUnixTimeMilliseconds(TimeStamp).LocalDateTime.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);

        /// <summary>Whole days from one "dd-MM-yyyy" date to another, as text.</summary>
        public string GetDateDiffInDays(string from, string to)
            => (ParseDate(to) - ParseDate(from)).Days.ToString();

        static DateTime ParseDate(string date) => DateTime.ParseExact(date, "dd-MM-yyyy", CultureInfo.InvariantCulture);

        /// <summary>The icon as base64 PNG text.</summary>
        public string ConvertBitmapToString(Android.Graphics.Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
