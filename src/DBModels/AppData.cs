using System;
using SQLite;

namespace Velvetec.DBModels
{
    /// <summary>
    /// Use of one app on one day (AppUsage database). Times are text: clock times ("HH:mm:ss tt")
    /// for the examiner app's own sessions, where an end_time of "0" marks a session still open,
    /// and milliseconds for other apps.
    /// </summary>
    public class AppData
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public DateTime currentdate { get; set; }
        public string pkg_name { get; set; }
        public string app_name { get; set; }
        public string begin_time { get; set; }
        public string end_time { get; set; }
        public string last_time_used { get; set; }
        public string app_fore_ground_time { get; set; }
        public string last_update_time { get; set; }
        public string appicon { get; set; }
    }

    /// <summary>
    /// Foreground time of an installed app (AppUsage database); current_date is "dd-MM-yyyy".
    /// </summary>
    public class InstalledAppData
    {
        [PrimaryKey]
        public string pkg_name { get; set; }
        public string app_fore_ground_time { get; set; }
        public string APP_FORE_GROUND_TIME_ONE { get; set; }
        public string current_date { get; set; }
        public string last_time_used { get; set; }
    }

    /// <summary>
    /// One finished session of the examiner app, as the app-usage list shows it.
    /// </summary>
    public class ExaminerAppData
    {
        public string begin_time { get; set; }
        public string end_time { get; set; }
        public string duration { get; set; }
    }
}
