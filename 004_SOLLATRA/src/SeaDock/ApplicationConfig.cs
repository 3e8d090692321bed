/*
 * Keeps the application's settings in one static, mutable ApplicationConfigData instance. The
 * first use of ApplicationConfig fills it with constructor defaults and then tries to replace it
 * from Settings\SeaDock.config beside the executable. Load and Save move the whole object to and
 * from that file as XML. A failed load leaves the current settings in place and returns false,
 * while Save writes whatever data holds at that moment.
 */
namespace SeaDock
{
    using System.Reflection;
    using System.Xml.Serialization;
    using System.IO;
    using System;
    using SeaDock.User_Interface.Widgets;

    [XmlRoot("SeaTag_Settings_Data"), Serializable]
    public class ApplicationConfigData
    {
        public int DefaultCommTimeout;
        public int DefaultCommRetryCount;
        public string DockCommPort;
        public int DockBaudRate;
        public bool SaveRawFiles;
        public bool FactoryMode;
        public bool ArgosTableLocked;
        public string LastLogDirectory;
        public ArgosLogLoader.sensorPacketFormat argosSensorFormat;

        /// <summary>
        /// Constructor: sets default values
        /// </summary>
        public ApplicationConfigData()
        {
            LastLogDirectory = Directory.GetCurrentDirectory();
            FactoryMode = false;
            DefaultCommTimeout = 500;
            DefaultCommRetryCount = 3;
            DockCommPort = "Closed";
            DockBaudRate = 9600;
            ArgosTableLocked = false;
            SaveRawFiles = true;
            argosSensorFormat = ArgosLogLoader.sensorPacketFormat.hex;
        }
    }

    [XmlRoot("SeaTag_Settings"), Serializable]
    static internal class ApplicationConfig
    {
        public static ApplicationConfigData data;

        private static string ConfigFileName
        {
            get
            {
                // The path comes from the running assembly's location, not the working directory.
                // Reading this property creates the folder, so even Load creates it.
                string configDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Settings\";
                if (!Directory.Exists(configDir))
                    Directory.CreateDirectory(configDir);
                return configDir + "SeaDock.config";
            }
        }

        static ApplicationConfig()
        {
            // Defaults are assigned before loading, so data stays usable when the file is missing
            // or unreadable.
            data = new ApplicationConfigData();
            Load();
        }

        /// <summary>Attempts to load the settings XML file.</summary>
        /// <returns>True if successful.</returns>
        public static bool Load()
        {
            bool ret = true;
            StreamReader s = null;
            string file = ConfigFileName;

            try
            {
                XmlSerializer x = new XmlSerializer(typeof(ApplicationConfigData));
                s = new StreamReader(file);
                // XmlSerializer builds the object with the parameterless constructor first, so any
                // element missing from the file keeps its default.
                ApplicationConfigData newData = (ApplicationConfigData)x.Deserialize(s);

                s.Close();
                // Data is replaced only after deserialization fully succeeds, so a partial read
                // never leaves half-loaded settings.
                data = newData;
            }
            catch
            {
                ret = false;
            }
            if (s != null)
                s.Close();
            return ret;
        }


        /// <summary>
        /// Saves the application config file to local directory.
        /// </summary>
        public static void Save()
        {
            string file = ConfigFileName;
            XmlSerializer x = new XmlSerializer(typeof(ApplicationConfigData));
            // The file is overwritten. Unlike Load, any I/O or serialization exception reaches the
            // caller.
            StreamWriter s = new StreamWriter(file);
            x.Serialize(s, data);
            s.Close();
        }
    }
}
