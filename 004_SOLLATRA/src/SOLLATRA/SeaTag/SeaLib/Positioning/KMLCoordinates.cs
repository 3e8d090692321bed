using System;
using System.Linq;
using System.Windows;

namespace SOLLATRA.SeaTag.SeaLib.Positioning
{
	/// <summary>
	/// KMLCoordinates Class
	/// This class contains helper methods for handling KML coordinates
	///                             and building KML data structures from UI data
	/// </summary>
	public class KMLCoordinates
	{
		/********************************/
		/******** CLASS VARIABLES *******/
		/********************************/
		private double _Latitude;
		/// <summary>
		/// Longitude and latitude are in degrees; KMLPointList writes them unchanged.
		/// </summary>
		private double _Longitude;
		/// <summary>
		/// Left at 0 unless set; it is written as the third value of the KML coordinates.
		/// </summary>
		private double _Altitude;
		/// <summary>
		/// Name and Description start empty, so Save gets text even when a constructor doesn't set
		/// them.
		/// </summary>
		private string _Description = "";
		private string _Name = "";
		/// <summary>
		/// Stays at DateTime(0) unless set; KMLPointList.Save writes a TimeStamp only when it
		/// differs from that value.
		/// </summary>
		private DateTime _Timestamp;

		/// <summary>
		/// Gives a point at 0,0 with altitude 0, empty texts and no timestamp.
		/// </summary>
		public KMLCoordinates() { }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="Longitude">The Longitude Value for the coordinate</param>
		/// <param name="Latitude">The Latitude Value for the coordinate</param>
		public KMLCoordinates(double Longitude, double Latitude)
		{
			_Longitude = Longitude;
			_Latitude = Latitude;
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="Longitude">The Longitude Value for the coordinate</param>
		/// <param name="Latitude">The Latitude Value for the coordinate</param>
		/// <param name="Name">The Text Name to Display in KML for the point</param>
		/// <param name="Description">The Text Description to Display in KML for this point</param>
		public KMLCoordinates(double Longitude, double Latitude, string Name, string Description)
		{
			_Longitude = Longitude;
			_Latitude = Latitude;
			_Name = Name;
			_Description = Description;
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="Longitude">The Longitude Value for the coordinate</param>
		/// <param name="Latitude">The Latitude Value for the coordinate</param>
		/// <param name="Name">The Text Name to Display in KML for the point</param>
		/// <param name="Description">The Text Description to Display in KML for this point</param>
		/// <param name="TimeStamp">The Time Stamp to Display in KML for the point</param>
		public KMLCoordinates(double Longitude, double Latitude, string Name, string Description, DateTime TimeStamp)
		{
			_Longitude = Longitude;
			_Latitude = Latitude;
			_Name = Name;
			_Description = Description;
			_Timestamp = TimeStamp;
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="Longitude">The Longitude Value for the coordinate</param>
		/// <param name="Latitude">The Latitude Value for the coordinate</param>
		/// <param name="Altitude">The Altitude Value for the coordinate</param>
		public KMLCoordinates(double Longitude, double Latitude, double Altitude)
		{
			_Longitude = Longitude;
			_Latitude = Latitude;
			_Altitude = Altitude;
		}


		#region Getters and Setter Properties
		/// <summary>
		/// Gets or sets the Description property.
		/// </summary>
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}


		/// <summary>
		/// Gets or sets the TimeStamp property.
		/// </summary>
		public DateTime TimeStamp
		{
			get { return _Timestamp; }
			set { _Timestamp = value; }
		}


		/// <summary>
		/// Gets or sets the Name property.
		/// </summary>
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}


		/// <summary>
		/// Gets or sets the Latitude property.
		/// </summary>
		public double Latitude
		{
			get { return _Latitude; }
			set { _Latitude = value; }
		}


		/// <summary>
		/// Gets or sets the Longitude property.
		/// </summary>
		public double Longitude
		{
			get { return _Longitude; }
			set { _Longitude = value; }
		}


		/// <summary>
		/// Gets or sets the Altitude property.
		/// </summary>
		public double Altitude
		{
			get { return _Altitude; }
			set { _Altitude = value; } 
		}
		#endregion
	}
}
