// Stand-in for Resources\geomag_search\geomag_search.exe, the magnetic-strength search that
// GeoMag.magMatch starts; the original program and its geomagnetic model are not in the repo.
// Arguments as GeoMag passes them: latMin latMax lon 0 magStr(nT) month day year.
// Plain model: a dipole on the Earth's axis, 30000 nT at the equator, F = 30000 * sqrt(1 + 3 sin^2 lat),
// so only latMin, latMax and magStr are used. Prints the latitude from latMin to latMax, in 0.01
// degree steps, whose field is nearest magStr.
using System;

class GeomagSearch
{
	static void Main(string[] args)
	{
		double latMin = double.Parse(args[0]), latMax = double.Parse(args[1]);
		int magStr = int.Parse(args[4]);
		double best = latMin, bestErr = double.MaxValue;
		for (int i = (int)Math.Ceiling(latMin * 100); i <= latMax * 100; i++)
		{
			double lat = i / 100.0, s = Math.Sin(lat * Math.PI / 180);
			double err = Math.Abs(30000 * Math.Sqrt(1 + 3 * s * s) - magStr);
			if (err < bestErr)
			{
				bestErr = err;
				best = lat;
			}
		}
		Console.WriteLine(best.ToString("F2"));
	}
}
