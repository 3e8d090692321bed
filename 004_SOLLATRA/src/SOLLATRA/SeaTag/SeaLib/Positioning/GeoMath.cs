using System;
using System.Linq;
using System.Windows;

namespace SOLLATRA.SeaTag.SeaLib.Positioning
{
	/**
	 * Static class for calculating geographical values
	 */
	public class GeoMath
	{
		/// <summary>
		/// The equatorial radius in km, so DistLatLon returns kilometres.
		/// </summary>
		private const int EARTH_RADIUS = 6378; // Earth's radius in km

		/**
		 * Calculates the distance between 2 gps coordinates
		 * with the spherical law of cosines
		 * @param latA
		 *    The latitude of point A
		 * @param lonA
		 *    The longitude of point A
		 * @param latB
		 *    The latitude of point B
		 * @param lonB
		 *    The longitude of point B
		 * @return
		 *    The distance between the 2 points
		 */
		public static double DistLatLon(double latA, double lonA,
										double latB, double lonB)
		{
			latA = degTorad(latA);
			lonA = degTorad(lonA);
			latB = degTorad(latB);
			lonB = degTorad(lonB);
			// Spherical law of cosines on radians; (0,0) to (0,90) gives acos(0) = π/2, times
			// 6378, about 10019 km.
			return System.Math.Acos(System.Math.Cos(latA) * System.Math.Cos(lonA) *
							 System.Math.Cos(latB) * System.Math.Cos(lonB) +
							 System.Math.Cos(latA) * System.Math.Sin(lonA) *
							 System.Math.Cos(latB) * System.Math.Sin(lonB) +
							 System.Math.Sin(latA) * System.Math.Sin(latB)) * EARTH_RADIUS;
		}

		/**
		 * Converts an angle from degrees to radians
		 * @param angle
		 *    The angle in degrees
		 * @return
		 *    The angle in radians
		 */
		public static double degTorad(double angle)
		{
			// 180 degrees gives π.
			return (angle * System.Math.PI) / 180;
		}
	}
}
