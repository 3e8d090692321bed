/*
 * Keeps the dock settings in one static DockConfigData instance, read from an XML file beside the
 * executing assembly when DockConfig is first used. Load replaces data only after the whole file
 * deserializes, so a missing or unreadable file leaves the constructor defaults in place. Save
 * writes the current instance back to the same path.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;

namespace SOLLATRA.SeaTag.SeaLib.Docks
{
	[Serializable]
	[XmlRoot("SeaTag_Dock_Settings_Data")]
	public class DockConfigData
	{
		public int		DefaultCommTimeout;		// default to 500 ms...
		public int		DefaultCommRetryCount;	// default to 3 retries...
		public string	DockCommPort;		// default to "Closed"...
		public int		DockBaudRate;			// default to 9600
		public bool     SaveRawFiles;
		public bool     FactoryMode;
		public bool     ArgosTableLocked;

		/// <summary>
		/// These values stay in effect when no file loads. XmlSerializer also calls this
		/// constructor before filling in elements, so any field missing from the file keeps its
		/// default here.
		/// </summary>
		public DockConfigData()
		{
			FactoryMode = false;
			DefaultCommTimeout = 500;
			DefaultCommRetryCount = 3;
			DockCommPort = "Closed";
			DockBaudRate = 9600;
			ArgosTableLocked = false;
			SaveRawFiles = true;
		}
	};
	
	[Serializable]
	[XmlRoot("SeaTag_Dock_Settings")]
	public static class DockConfig
	{
		public static DockConfigData data;

		static DockConfig()
		{
			data = new DockConfigData();
			Load();
		}

		/// <summary>
		/// Load Dock config settings from file
		/// </summary>
		public static bool Load()
		{
			string fileName = ConfigFileName;
			bool result = true;
			StreamReader reader = null;

			try
			{
				var ser = new XmlSerializer(typeof(DockConfigData));
				reader = new StreamReader(fileName);
				// Deserialized into a local first, so a failure partway through leaves the shared
				// data untouched.
				var newData = (DockConfigData)ser.Deserialize(reader);
				reader.Close();
				data = newData;

			}
			catch
			{
				result = false;
			}

			if (reader != null)
				reader.Close();

			return result;
		}

		/// <summary>
		/// Save Dock Config settings to file
		/// </summary>
		public static void Save()
		{
			string fileName = ConfigFileName;

			var ser = new XmlSerializer(typeof(DockConfigData));
			var writer = new StreamWriter(fileName);
			ser.Serialize(writer, data);
			writer.Close();
		}
		
		#region File Location Helper
		/// <summary>
		/// Provides consistent location for Dock config settings file
		/// </summary>
		static string ConfigFileName
		{
			get
			{
				string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                path += "\\";
				if (!Directory.Exists(path))
					Directory.CreateDirectory(path);

				return path + "DockConfig_settings.config";
			}
		}
		#endregion

	}
}
