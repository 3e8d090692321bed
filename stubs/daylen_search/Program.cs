// Stand-in for Resources\daylen_search\daylen_search.exe, the day-length search that
// GeoMag.latitudeMatch starts; the original program is not in the repo.
// Arguments as GeoMag passes them: year month day dayLength(hours) lon(degrees).
// Prints the latitude, in 0.01 degree steps, whose day length is nearest dayLength: the sun's
// declination is taken at the UTC time of local noon, sunrise and sunset at -0.833 degrees altitude.
using System;

class DaylenSearch
{
	static void Main(string[] args)
	{
		double dayLength = double.Parse(args[3]), lon = double.Parse(args[4]), rad = Math.PI / 180;
		DateTime noon = new DateTime(int.Parse(args[0]), int.Parse(args[1]), int.Parse(args[2])).AddHours(12 - lon / 15);
		double decl = -23.44 * rad * Math.Cos(2 * Math.PI / 365 * (noon.DayOfYear - 1 + noon.TimeOfDay.TotalDays + 10));
		double best = 0, bestErr = double.MaxValue;
		for (int i = -8999; i <= 8999; i++)
		{
			double lat = i / 100.0 * rad;
			double cosH = (Math.Sin(-0.833 * rad) - Math.Sin(lat) * Math.Sin(decl)) / (Math.Cos(lat) * Math.Cos(decl));
			double hours = 2 * Math.Acos(Math.Max(-1, Math.Min(1, cosH))) / rad / 15;
			if (Math.Abs(hours - dayLength) < bestErr)
			{
				bestErr = Math.Abs(hours - dayLength);
				best = i / 100.0;
			}
		}
		Console.WriteLine(best.ToString("F2"));
	}
}
