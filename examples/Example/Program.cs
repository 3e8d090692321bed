using System;
using System.IO;
using GardeVia.Core;
using GardeVia.Tagging;
using GardeVia.Tagging.Argos.Service;
using SOLLATRA.SeaTag.SeaLib.Docks;
using SOLLATRA.SeaTag.SeaLib.Positioning;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            // GardeVia.Core: ask the update server (App.config's UpdateFileLocation) for the newest version
            Console.WriteLine("Applications: " + string.Join(", ", UpdateReader.GetUpdateableApplications()));
            Console.WriteLine("SeaDock latest: " + UpdateReader.GetLatestVersionFor("SeaDock"));

            // GardeVia.Tagging: ask the Argos DIX service (App.config's client endpoint) for a CSV with header and locations
            var argos = new DixServicePortTypeClient();
            var request = new csvRequestType { showHeader = true, showHeaderSpecified = true, displayLocation = true, displayLocationSpecified = true };
            Console.Write(argos.getCsv(new getCsvRequest(request)).csvResponse);

            // GardeVia.Tagging: an Argos CSV export (the first argument) made into a raw log (.drl) beside it
            var log = new DirectDownloadArgosLogLoader("user1", "Example", new Version(1, 0), DateTime.UtcNow)
                .LoadLog(new FileInfo(args[0]));
            using (var sw = File.CreateText(log.FilePath))
                RawLog.Serialize(log, sw);
            Console.WriteLine("{0} entries written to {1}", log.Entries.Count, log.FilePath);

            // BellaNex (SeaLib): a dock command frame with its checksum, and the longitude of a tag that saw noon at 12:45:26 UTC
            Console.WriteLine(new Protocol().cmd_Get("123", Protocol.DataField.MODEL));
            Console.WriteLine("Longitude: " + GeoMag.noonToLongitude(new DateTime(2014, 10, 11, 12, 45, 26)).ToString("F2"));
        }
    }
}
