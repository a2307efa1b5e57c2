// Stand-in for Xam.Plugin.Geolocator (the package is not served here): the position is the one that
// the setting VELVETEC_POSITION (an environment variable: "latitude,longitude") gives; location is
// off while it is unset or unreadable.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(int timeoutMilliseconds = -1);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new GeolocatorImplementation();
    }

    class GeolocatorImplementation : IGeolocator
    {
        public double DesiredAccuracy { get; set; }

        public bool IsGeolocationEnabled => Read() != null;

        /// <summary>
        /// Timeout and DesiredAccuracy are ignored; with no position the call itself throws rather
        /// than returning a faulted task as the plugin's async method does.
        /// </summary>
        public Task<Position> GetPositionAsync(int timeoutMilliseconds = -1) =>
            Task.FromResult(Read() ?? throw new InvalidOperationException("No position: VELVETEC_POSITION is not set to \"latitude,longitude\"."));

        static Position Read()
        {
            var parts = (Environment.GetEnvironmentVariable("VELVETEC_POSITION") ?? "").Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
                return new Position { Latitude = lat, Longitude = lng };
            return null;
        }
    }
}
