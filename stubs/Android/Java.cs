// Stand-in for the Java classes that Android exposes (Java.Lang, Java.Util, Java.IO), Android's ICU
// and text-format helpers, and Firebase Instance ID (Mono.Android and the Firebase bindings are not
// served here). Times are milliseconds since 1970 UTC, as in Java; calendars use the local time zone.
using System;
using System.Globalization;

namespace Java.Lang
{
    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    public sealed class Locale
    {
        public static Locale Default { get; } = new Locale();
        public static Locale English { get; } = new Locale();
    }

    public enum CalendarField { Date = 5 }

    public class Calendar
    {
        public long TimeInMillis { get; set; }

        public static Calendar GetInstance(Locale locale) => new Calendar { TimeInMillis = Java.Lang.JavaSystem.CurrentTimeMillis() };

        internal DateTime Local => DateTimeOffset.FromUnixTimeMilliseconds(TimeInMillis).LocalDateTime;

        /// <summary>Adds days to the date (the only field the code moves).</summary>
        public void Add(CalendarField field, int amount) => TimeInMillis = new DateTimeOffset(Local.AddDays(amount)).ToUnixTimeMilliseconds();
    }

    public class Date
    {
        public Date(long millis) { Time = millis; }
        public long Time { get; }
        public bool After(Date when) => Time > when.Time;
    }
}

namespace Android.Text.Format
{
    public static class DateFormat
    {
        /// <summary>Formats the calendar's local time; the pattern letters the code uses (d M y H m s) mean the same in .NET.</summary>
        public static string Format(string inFormat, Java.Util.Calendar inDate) => inDate.Local.ToString(inFormat, CultureInfo.InvariantCulture);
    }
}

namespace Android.Icu.Text
{
    public class SimpleDateFormat
    {
        readonly string pattern;
        public SimpleDateFormat(string pattern, Java.Util.Locale locale) { this.pattern = pattern; }

        /// <summary>Parses local time text in the pattern (pattern letters as in DateFormat.Format).</summary>
        public Java.Util.Date Parse(string source)
            => new Java.Util.Date(new DateTimeOffset(DateTime.ParseExact(source, pattern, CultureInfo.InvariantCulture)).ToUnixTimeMilliseconds());
    }
}

namespace Firebase.Iid
{
    /// <summary>No push service here: the device gets no registration token (empty).</summary>
    public sealed class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public string Token => "";
    }
}
