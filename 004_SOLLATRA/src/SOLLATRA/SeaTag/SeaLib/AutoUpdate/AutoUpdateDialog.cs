using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Reflection;
using GardeVia.Core.ApplicationUpdates;

namespace SOLLATRA.SeaTag.SeaLib.AutoUpdate
{
    /// <summary>
    /// Update check against an update file in the project's update schema (the one
    /// GardeVia.Core.UpdateReader reads).
    /// </summary>
    public static class AutoUpdateDialog
    {
        /// <summary>
        /// The application is the assembly that holds the settings class: its name picks the
        /// Application entry of the file at url, and its version is the running one. When the
        /// highest listed version is newer, the user is told and false is returned; true means up
        /// to date. A file that cannot be read, or that lists no version of the application, is
        /// not reported and gives false.
        /// </summary>
        public static bool ShowIfUpdateAvailable(ApplicationSettingsBase settings, string url)
        {
            AssemblyName app = settings.GetType().Assembly.GetName();
            Version latest;
            try
            {
                using (var wc = new WebClient())
                {
                    latest = UpdatesRootType.Deserialize(wc.DownloadString(url)).Application
                                            .First(x => x.Name == app.Name)
                                            .Update.Max(x => x.UpdateVersion);
                }
            }
            catch (Exception)
            {
                return false;
            }
            if (latest <= app.Version)
                return true;
            System.Windows.Forms.MessageBox.Show("A newer version of " + app.Name + " is available: " + latest + " (this is " + app.Version + ").", app.Name + " Update");
            return false;
        }
    }
}
