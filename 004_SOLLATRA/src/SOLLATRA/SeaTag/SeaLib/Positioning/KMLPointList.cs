using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Xml;

namespace SOLLATRA.SeaTag.SeaLib.Positioning
{
	/**
	 * KMLPointList class
	 * This class handles point lists and can store them to disk as KML files
	 */
	public class KMLPointList
	{
		/********************************/
		/******** CLASS VARIABLES *******/
		/********************************/
		List<KMLCoordinates> _Coords = new List<KMLCoordinates>();
		KMLAltitudeMode _AltitudeMode = KMLAltitudeMode.ClampToGround;

		/// <summary>
		/// Relative name, so the file goes to the current directory; Save overwrites an existing
		/// file.
		/// </summary>
		string _KMLFileName = "Point.kml";
		string _Name = "";
		string _Description = "";

		/********************************/
		/********** PROPERTIES **********/
		/********************************/
		public List<KMLCoordinates> Coords
		{
			get { return _Coords; }
			set { _Coords = value; }
		}

		public KMLAltitudeMode AltitudeMode
		{
			get { return _AltitudeMode; }
			set { _AltitudeMode = value; }
		}

		public string KMLFileName
		{
			get { return _KMLFileName; }
			set { _KMLFileName = value; }
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		/********************************/
		/********** CONSTRUCTORS ********/
		/********************************/
		public KMLPointList(List<KMLCoordinates> Coords) 
		{
			// The list is kept by reference, so items added to it later also appear in Save.
			_Coords = Coords;
		}

		public KMLPointList(List<KMLCoordinates> Coords, string Name)
		{
			_Name = Name;
			_Coords = Coords;
		}

		public KMLPointList(List<KMLCoordinates> Coords, string Name, string Description)
		{
			_Description = Description;
			_Name = Name;
			_Coords = Coords;
		}

		/********************************/
		/******* FUNCTIONS **************/
		/********************************/
		/**
		 * Saves KML file containing touples of (longitude, latitude) to disk
		 */
		public void Save()
		{
			// A null encoding makes the writer emit UTF-8.
			XmlTextWriter xOut = new XmlTextWriter(_KMLFileName, null);

			xOut.Formatting = Formatting.Indented;
			// With this indent character, each nesting level is indented with newline characters
			// instead of spaces.
			xOut.IndentChar = '\n';

			// Basic file format
			xOut.WriteStartElement("kml", "http://earth.google.com/kml/2.1");

			xOut.WriteStartElement("Document");

			// Appends the Name of the overall Noon found coordinates
			xOut.WriteStartElement("name");
			xOut.WriteString(_Name);
			xOut.WriteEndElement();

			// Appends the Description of the overall noon found coordinates
			xOut.WriteStartElement("description");
			xOut.WriteString(_Description);
			xOut.WriteEndElement();

			// Each coordinate becomes one Placemark; an empty list gives a Document with only its
			// name and description.
			for (int i = 0; i < _Coords.Count; i++)
			{
				xOut.WriteStartElement("Placemark");

				// Appends the 'name' of the found noon point coordinates
				xOut.WriteStartElement("name");
				xOut.WriteString(_Coords[i].Name);
				xOut.WriteEndElement();

				// Appends the 'description' of the found noon point coordinates
				xOut.WriteStartElement("description");
				xOut.WriteString(_Coords[i].Description);
				xOut.WriteEndElement();

				// DateTime(0) is the value of an unset timestamp; such points get no TimeStamp
				// element.
				if (_Coords[i].TimeStamp != new DateTime(0)) {
					int day = _Coords[i].TimeStamp.Day;
					int month = _Coords[i].TimeStamp.Month;

					xOut.WriteStartElement("TimeStamp");
					xOut.WriteStartElement("when");
					// Builds a zero-padded yyyy-MM-dd date and drops the time of day; 7 March 2014
					// gives "2014-03-07".
					string monthBuilder = _Coords[i].TimeStamp.Year.ToString() + "-";
					if (month < 10)
					{
						monthBuilder = monthBuilder + "0";
					}

					monthBuilder = monthBuilder + month.ToString() + "-";

					if (day < 10)
					{
						monthBuilder = monthBuilder + "0";
					}
					
					monthBuilder = monthBuilder + day.ToString();
					
					xOut.WriteString(monthBuilder);
					xOut.WriteEndElement();
					xOut.WriteEndElement();
				}
				
				xOut.WriteStartElement("LookAt");
				
				// Longitude
				xOut.WriteStartElement("longitude");
				// The invariant culture keeps '.' as the decimal separator on any system locale,
				// as KML needs.
				xOut.WriteString(_Coords[i].Longitude.ToString(CultureInfo.InvariantCulture));
				xOut.WriteEndElement();

				// Latitude
				xOut.WriteStartElement("latitude");
				xOut.WriteString(_Coords[i].Latitude.ToString(CultureInfo.InvariantCulture));
				xOut.WriteEndElement();
				
				// Range
				xOut.WriteStartElement("range");
				// The KML range is the camera's distance in metres from the point.
				xOut.WriteString("400");
				xOut.WriteEndElement();

				// Tilt
				xOut.WriteStartElement("tilt");
				xOut.WriteString("0");
				xOut.WriteEndElement();

				// Heading
				xOut.WriteStartElement("heading");
				xOut.WriteString("0");
				xOut.WriteEndElement();

				// Closes LookAt; every start call here must be matched by an end call, or the
				// nesting shifts.
				xOut.WriteEndElement();
				
				// Default styling and icon start block
				xOut.WriteStartElement("Style");
				xOut.WriteStartElement("IconStyle");

				// Icon's Color
				xOut.WriteStartElement("color");
				// KML colours are hex in aabbggrr order, not rrggbb.
				xOut.WriteString("ffbdff41");
				xOut.WriteEndElement();

				// Icon's URL
				xOut.WriteStartElement("Icon");
				xOut.WriteStartElement("href");
				xOut.WriteString("http://maps.google.com/mapfiles/kml/shapes/target.png");
				xOut.WriteEndElement();

				// Closes Icon, IconStyle and Style in that order.
				xOut.WriteEndElement();
				xOut.WriteEndElement();
				xOut.WriteEndElement();
				// End Default styling and icon block
				
				// Container for the 'Point' where the clip is located
				xOut.WriteStartElement("Point");
					
				// Save the coordinate position of the clip
				xOut.WriteStartElement("coordinates");
				// KML expects longitude,latitude,altitude separated by commas and no spaces.
				xOut.WriteString(_Coords[i].Longitude.ToString(CultureInfo.InvariantCulture) + "," + _Coords[i].Latitude.ToString(CultureInfo.InvariantCulture) + "," + _Coords[i].Altitude.ToString(CultureInfo.InvariantCulture));
				xOut.WriteEndElement();

				// Close out the 'Point'  container
				xOut.WriteEndElement();
						
				// Close out the clip 'Placemark' container
				xOut.WriteEndElement();
			}

			// Finish the document
			xOut.WriteEndElement();

			// Close the root element
			xOut.WriteEndElement();

			// Save to disk and release resources
			xOut.Close();
		}
	}
}
