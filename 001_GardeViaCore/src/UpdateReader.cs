/*
 * Downloads an XML update file from a configured address and reads application names and version
 * numbers from it. Each public method downloads and parses the file again. GetLatestVersionFor
 * goes through GetUpdatesFor to find the Application element whose Name matches, then takes the
 * highest version among its Update children.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace GardeVia.Core
{
    public static class UpdateReader
    {
        /// <summary>
        /// Read once when the type is first used; if the "UpdateFileLocation" app setting is
        /// missing, a built-in default is used.
        /// </summary>
        public static readonly Uri UpdateFileLocation = new Uri(ConfigurationManager.AppSettings["UpdateFileLocation"] ?? "https://gardevia.example/software/Application_Updates.xml");

        public static Version GetLatestVersionFor(string application)
        {
            // An unknown application makes GetUpdatesFor return null, and the empty fallback sends
            // control to the exception below.
            var versions = from updateElem in GetUpdatesFor(application)?.Elements("Update") ?? Enumerable.Empty<XElement>()
                           let major = int.Parse(updateElem.Element("VersionMajor").Value)
                           let minor = int.Parse(updateElem.Element("VersionMinor").Value)
                           let build = int.Parse(updateElem.Element("VersionBuild").Value)
                           let rev = int.Parse(updateElem.Element("VersionRev").Value)
                           select new Version(major, minor, build, rev);

            if (versions.Any())
                return versions.Max();
            else
                throw new Exception(string.Format("Error processing update file. Element for {0} is empty.", application));
        }
        public static IEnumerable<string> GetUpdateableApplications()
        {
            using (var wc = new WebClient())
            {
                // The download and parse run here, before the client is disposed; only the name
                // selection is deferred.
                var appNames = from appElement in XDocument.Parse(wc.DownloadString(UpdateFileLocation.AbsoluteUri))
                                                           .Descendants("Application")
                               select appElement.Element("Name").Value;
                return appNames;
            }
        }
        public static XElement GetUpdatesFor(string application)
        {
            using (var wc = new WebClient())
            {
                // The name comparison is exact and case-sensitive. Descendants finds Application
                // elements at any depth, and the first match wins.
                return (from elem in XDocument.Parse(wc.DownloadString(UpdateFileLocation.AbsoluteUri)).Descendants("Application")
                 where elem.Element("Name").Value == application
                 select elem).FirstOrDefault();
            }
        }

        [Obsolete("Use UpdateReader.GetUpdatesFor Instead")]
        public static ApplicationUpdates.ApplicationType GetUpdatesForApplication(string applicationName)
        {
            using (var wc = new WebClient())
            {
                return ApplicationUpdates.UpdatesRootType.Deserialize(wc.DownloadString(UpdateFileLocation.AbsoluteUri))
                                                 .Application
                                                 .FirstOrDefault(x => x.Name == applicationName);
            }
        }
    }
}
