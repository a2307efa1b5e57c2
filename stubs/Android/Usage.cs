// Stand-in for Android's usage-stats and app-ops services (Mono.Android is not served here). The
// stand-in device records each app's time in the foreground from its activities' lifecycle
// (resumed to paused) in the device's system folder, and grants every permission.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android.App
{
    public enum AppOpsManagerMode { Allowed = 0 }

    public class AppOpsManager
    {
        public const string OpstrGetUsageStats = "android:get_usage_stats";

        /// <summary>The stand-in device grants every operation to every app.</summary>
        public AppOpsManagerMode CheckOp(string op, int uid, string packageName) => AppOpsManagerMode.Allowed;
    }
}

namespace Android.App.Usage
{
    public enum UsageStatsInterval { Daily = 0 }

    public sealed class UsageStats
    {
        public string PackageName { get; internal set; }
        public long FirstTimeStamp { get; internal set; }
        public long LastTimeStamp { get; internal set; }
        public long LastTimeUsed { get; internal set; }
        public long TotalTimeInForeground { get; internal set; }
    }

    public sealed class UsageStatsManager
    {
        static readonly string log = Path.Combine(Application.DeviceRoot, "system", "usage.txt");
        static readonly Dictionary<string, long> open = new Dictionary<string, long>();

        /// <summary>Records an app coming to the foreground (true) or leaving it (false).</summary>
        internal static void Foreground(string package, bool shown)
        {
            long now = Java.Lang.JavaSystem.CurrentTimeMillis();
            lock (open)
            {
                if (shown) open[package] = now;
                else if (open.Remove(package, out long begin))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(log));
                    File.AppendAllText(log, $"{package} {begin} {now}\n");
                }
            }
        }

        /// <summary>Usage in daily buckets (local days) that meet [beginTime, endTime]; a session counts in the day it began.</summary>
        public IList<UsageStats> QueryUsageStats(UsageStatsInterval intervalType, long beginTime, long endTime)
        {
            long now = Java.Lang.JavaSystem.CurrentTimeMillis();
            List<(string pkg, long begin, long end)> sessions;
            lock (open)
            {
                sessions = (File.Exists(log) ? File.ReadAllLines(log) : new string[0])
                    .Select(l => l.Split(' ')).Where(f => f.Length == 3)
                    .Select(f => (f[0], long.Parse(f[1]), long.Parse(f[2])))
                    .Concat(open.Select(o => (o.Key, o.Value, now))).ToList();
            }
            return sessions.GroupBy(s => (s.pkg, day: DayStart(s.begin)))
                .Where(g => g.Key.day < endTime && g.Key.day + 86400000 > beginTime)
                .Select(g => new UsageStats
                {
                    PackageName = g.Key.pkg,
                    FirstTimeStamp = g.Key.day,
                    LastTimeStamp = Math.Min(g.Key.day + 86400000, now),
                    LastTimeUsed = g.Max(s => s.end),
                    TotalTimeInForeground = g.Sum(s => s.end - s.begin)
                }).ToList();
        }

        static long DayStart(long millis)
            => new DateTimeOffset(DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime.Date).ToUnixTimeMilliseconds();
    }
}
