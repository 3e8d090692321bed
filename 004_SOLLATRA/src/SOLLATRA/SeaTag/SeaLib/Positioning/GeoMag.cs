using System;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.IO;

namespace SOLLATRA.SeaTag.SeaLib.Positioning
{
	/**
	 * @file GeoMag.cs
	 * @brief Code that provides magnetic and temporal data handling for position estimation.
	 */
	public class GeoMag
	{
		public static DateTime epoch = new DateTime(1970, 1, 1);

		/// <summary>
		/// Counts every PACKET_DAILY line parsed by processLog across all calls; nothing here
		/// resets it.
		/// </summary>
		public static int packetCount = 0;

		//! Finer grained results set, but takes significantly longer 
		public static double stepSize = 0.01; 

		//! 25 is a good number for long lat,26 for lat only
		public static int match_threshold = 30;

		/**********************************************************************************/
		public static double noonToLongitude(DateTime noonDate)
		{ 			
			double Longitude = 0.0;
			// Day of year as an angle over a tropical year of 365.242 days; day 1 gives about
			// 0.0172 rad.
			double T1 = (2 * System.Math.PI * noonDate.DayOfYear) / 365.242;
			// Equation of time in minutes, added to the observed noon before it is compared with
			// 12:00.
			double E_T = -7.655 * System.Math.Sin(T1) + 9.873 * System.Math.Sin((2 * T1) + 3.588);

			// Observed noon in minutes after UTC midnight; 12:30:30 gives 750.5.
			Longitude = (60.0 * noonDate.Hour) + noonDate.Minute + ((double)noonDate.Second / 60.0);
			Longitude = Longitude + E_T;
			Longitude = Longitude / 60;  // convert to hours
			Longitude = 12.0 - Longitude;       // how many hours to noon
		    // Each hour between local noon and 12:00 UTC is 15 degrees; noon at 13:00 with no
		    // correction gives -1 h, or -15 degrees.
		    Longitude = Longitude * 15; // convert to degrees == longitude
			return Longitude;
		}
		/**********************************************************************************/
		public static string magMatch(DateTime day, double lon, int magStr, double latMax, double latMin)
		{
			String output = "";

			// The executable path and working directory are relative, so they resolve against the
			// process's current directory.
			ProcessStartInfo start = new ProcessStartInfo("Resources\\geomag_search\\geomag_search.exe");

			start.RedirectStandardOutput = true;
			start.CreateNoWindow = true;
			start.WorkingDirectory = "Resources\\geomag_search";
			start.UseShellExecute = false;
			// The search tool takes its arguments in this order: latMin, latMax, lon, 0, magStr,
			// month, day, year.
			start.Arguments = latMin + " " + latMax + " " + lon + " 0 " + magStr + " " + day.Month + " " + day.Day + " " + day.Year; 
			Console.WriteLine(start.Arguments);

			try
			{
				Process process = Process.Start(start);

				StreamReader reader = process.StandardOutput;
				// The output is read while the tool runs, so a full pipe cannot block it. Waits up
				// to 30 s; if the tool is still running, an empty string is returned.
				System.Threading.Tasks.Task<string> read = reader.ReadToEndAsync();
				process.WaitForExit(30000);

				if (process.HasExited)
				{
					output = read.Result;

					if (output != "")
						Console.WriteLine(output);
				}
			}
			catch (Exception e)
			{
				// A start failure is shown to the user, and the method returns an empty string.
				MessageBox.Show(e.Message);
			}

			return output;
		}

		/**********************************************************************************/
		public static string latitudeMatch(int year, int month, int day, double lon, double dayLength)
		{
			string output = "";
			ProcessStartInfo start = new ProcessStartInfo("Resources\\daylen_search\\daylen_search.exe");

			//daylen_search 2014 10 11 7.7 11.644789717121758  <- last param is the longitude
			start.Arguments = year + " " + month + " " + day + " " + dayLength + " " + lon;
			start.RedirectStandardOutput = true;
			start.CreateNoWindow = true;
			start.UseShellExecute = false;

			try
			{
				Process process = Process.Start(start);

				StreamReader reader = process.StandardOutput;
				// As in magMatch, the output is read while the tool runs, and a tool still running
				// after 30 s yields an empty string.
				System.Threading.Tasks.Task<string> read = reader.ReadToEndAsync();
				process.WaitForExit(30000);

				if (process.HasExited)
					output = read.Result;
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
			return output;
		}

		/**********************************************************************************/
		public static string processLog(string logEntry, ref KMLCoordinates kmlCoordinate, double _latMax, double _latMin, int dayMin)
		{
			string output = "";
			string[] stringSeparators = new string[] { "," };

			try
			{
				// Lines without the PACKET_DAILY marker are not parsed.
				if (logEntry.Contains("PACKET_DAILY"))
				{
					// Fields 10 to 15 hold noon time, day length, then the four numeric values
					// parsed below.
					string[] split = logEntry.Split(stringSeparators, StringSplitOptions.None);

					DateTime gpsTime = DateTime.Parse(split[10]);
					TimeSpan dayLength = TimeSpan.Parse(split[11]);

					int vcapAvg, vsolAvg, magStr;
					double tempSum;

					tempSum = double.Parse(split[12]);
					vcapAvg = int.Parse(split[13]);

					vsolAvg = int.Parse(split[14]);
					magStr = int.Parse(split[15]);

					// Counted before the day-length filter, so packets with short days still add
					// to packetCount.
					packetCount++;

					// dayMin is in seconds, since it is compared with TotalSeconds.
					if (dayLength.TotalSeconds > dayMin)
					{
						double lonNoon = noonToLongitude(gpsTime);

						output = "Noon time(UTC): " + gpsTime.ToString() + "\nDay length: " + dayLength.ToString() + "h\n" +
								"Average Temperature: " + (tempSum / 1000).ToString("F3") + "°c\n" +
								"Average Capacitor Voltage: " + (vcapAvg / 1000.0).ToString("F3") + "V\n" +
								"Average solar panel voltage (mV)" + (vsolAvg / 1000.0).ToString("F3") + "V\n" +
								"Average Magnetic field amplitude: " + magStr.ToString() + "nT\n";
					}
				}
			}
			catch { }
			return output;
		}
	}
}
