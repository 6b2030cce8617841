// Stand-in for the Plugin.Geolocator package, which NuGet does not serve. There is no GPS here:
// AGRI_GPS="lat,lng" is the fix; unset, location is off on the device.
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
        bool IsGeolocationEnabled { get; }
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(TimeSpan timeout);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new SettingGeolocator();
    }

    class SettingGeolocator : IGeolocator
    {
        static string Fix => Environment.GetEnvironmentVariable("AGRI_GPS");

        public bool IsGeolocationEnabled => !string.IsNullOrEmpty(Fix);

        public double DesiredAccuracy { get; set; }

        /// <summary>
        /// The timeout and DesiredAccuracy are ignored and the fix comes back at once, unlike the
        /// plugin, which waits for a GPS reading up to the timeout.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan timeout)
        {
            if (!IsGeolocationEnabled)
                throw new InvalidOperationException("Location is off");
            var parts = Fix.Split(',');
            return Task.FromResult(new Position
            {
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
            });
        }
    }
}
