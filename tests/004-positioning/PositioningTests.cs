/*
 * Checks the SeaLib positioning helpers: longitude from the time of noon, the summary of a daily
 * log line, great-circle distance, KML output, and the magnetic temperature compensation table
 * read from resources/SGEO_StdMagTempCurve.txt. The last test rewrites that resource file in place
 * and restores it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SOLLATRA.SeaTag.SeaLib.Positioning;
using Xunit;

namespace Tests.Positioning
{
    public class PositioningTests
    {
        [Fact]
        public void NoonTimeGivesLongitude()
        {
            // GeoMag's equation of time puts noon at Greenwich at 11:45:26 UTC on 11 October 2014.
            Assert.InRange(GeoMag.noonToLongitude(new DateTime(2014, 10, 11, 11, 45, 26)), -0.1, 0.1);
            // Noon an hour later puts the place 15 degrees further west, since the sun moves 15
            // degrees per hour.
            Assert.InRange(GeoMag.noonToLongitude(new DateTime(2014, 10, 11, 12, 45, 26)), -15.1, -14.9);
        }

        [Fact]
        public void DailyLogLineGivesSummaryOnlyForLongDays()
        {
            const string line = "PACKET_DAILY,1,2,3,4,5,6,7,8,9,2014-10-11 11:45:26,10:30:00,18250,3300,2100,45000";
            var kml = new KMLCoordinates();
            // The day length of 10:30:00 is 37800 s; with 36000 as the last argument a summary is
            // written, while with 40000 the result is empty.
            string summary = GeoMag.processLog(line, ref kml, 90, 0, 36000);
            Assert.Contains("Day length: 10:30:00h", summary);
            // 3300 becomes 3.3 V; F3 formats in the current culture, so the expected text uses the
            // same culture.
            Assert.Contains("Average Capacitor Voltage: " + 3.3.ToString("F3") + "V", summary);
            Assert.Contains("Average Magnetic field amplitude: 45000nT", summary);
            Assert.Equal("", GeoMag.processLog(line, ref kml, 90, 0, 40000));
            // Lines that are not PACKET_DAILY give an empty string.
            Assert.Equal("", GeoMag.processLog(line.Replace("DAILY", "SENSOR"), ref kml, 90, 0, 0));
        }

        [Fact]
        public void DistanceIsInKilometres()
        {
            // 90 degrees of arc is a quarter circle: pi/2 x 6378 km is about 10018.8 km.
            Assert.InRange(GeoMath.DistLatLon(0, 0, 0, 90), 10018, 10019);
        }

        [Fact]
        public void KmlFileHasAPlacemarkPerPoint()
        {
            string file = Path.GetTempFileName();
            try
            {
                var points = new KMLPointList(new[] {
                    new KMLCoordinates(-70.5, 41.25, "noon 1", "first", new DateTime(2014, 3, 7, 12, 0, 0)),
                    new KMLCoordinates(-71, 40.5, 3) }.ToList(), "track") { KMLFileName = file };
                points.Save();
                XNamespace ns = "http://earth.google.com/kml/2.1";
                // Placemarks are looked up in the KML 2.1 namespace the file is written with.
                var marks = XDocument.Load(file).Descendants(ns + "Placemark").ToList();
                Assert.Equal(new[] { "-70.5,41.25,0", "-71,40.5,3" }, marks.Select(m => (string)m.Descendants(ns + "coordinates").Single()));
                // The timestamp's when holds only the date, and the point with no time gets no
                // TimeStamp.
                Assert.Equal("2014-03-07", (string)marks[0].Descendants(ns + "when").Single());
                Assert.Empty(marks[1].Descendants(ns + "TimeStamp"));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void MagneticCompensationReadsTheCurveByWholeDegree()
        {
            MagTempCompensation.init();
            Assert.True(MagTempCompensation.initialized);
            // One entry per whole degree from -100 to 100, 201 in all, so an index is the
            // temperature plus 100.
            Assert.Equal(Enumerable.Range(-100, 201), MagTempCompensation.calTable.Select(e => e.temp));
            Assert.Equal(1000, MagTempCompensation.compensate(20.7, 1000));
            // Entry 120 is 20 degrees and 20.7 reads it, so the temperature is truncated; 1000 x
            // 1.0234 = 1023.4 comes back as 1023.
            MagTempCompensation.calTable[120].mult = 1.0234;
            Assert.Equal(1023, MagTempCompensation.compensate(20.7, 1000));
            // 150 lies past the table's end at 100, and the value comes back unchanged.
            Assert.Equal(1000, MagTempCompensation.compensate(150, 1000));

            // A curve file that stops at 49 degrees leaves the warmer readings uncompensated.
            string curve = File.ReadAllText("resources/SGEO_StdMagTempCurve.txt");
            try
            {
                // The path is relative to the working directory; init is called again so the
                // shortened file is read.
                File.WriteAllText("resources/SGEO_StdMagTempCurve.txt", string.Join("\n", curve.Split('\n').Take(150)));
                MagTempCompensation.init();
                Assert.Equal(1000, MagTempCompensation.compensate(60, 1000));
            }
            finally { File.WriteAllText("resources/SGEO_StdMagTempCurve.txt", curve); }
        }
    }
}
