// Stand-in for Xam.Plugin.Geolocator (Geolocator.Plugin): a GPS device is not rebuilt here; it reports
// the position that its host (a test) sets.
using System.Threading.Tasks;

namespace Geolocator.Plugin.Abstractions
{
	public class Position
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}
}

namespace Geolocator.Plugin
{
	public class CrossGeolocator
	{
		public static readonly CrossGeolocator Current = new CrossGeolocator();

		public double DesiredAccuracy { get; set; }

		public Abstractions.Position Position { get; set; }

		public Task<Abstractions.Position> GetPositionAsync(int timeout)
		{
			return Task.FromResult(Position);
		}
	}
}
