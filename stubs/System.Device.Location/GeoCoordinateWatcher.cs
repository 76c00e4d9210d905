// Stands in for System.Device.Location (a .NET Framework location API, not served): GeoCoordinateWatcher.Position.Location and GeoCoordinate.
// A plain stand-in with no location source: the position stays unknown.
namespace System.Device.Location
{
    public class GeoCoordinate
    {
        public double Latitude { get; set; } = double.NaN;
        public double Longitude { get; set; } = double.NaN;
        public bool IsUnknown => double.IsNaN(Latitude) || double.IsNaN(Longitude);
    }

    public class GeoPosition<T>
    {
        public T Location { get; set; }
    }

    public class GeoCoordinateWatcher
    {
        public GeoPosition<GeoCoordinate> Position { get; } = new GeoPosition<GeoCoordinate> { Location = new GeoCoordinate() };
    }
}
