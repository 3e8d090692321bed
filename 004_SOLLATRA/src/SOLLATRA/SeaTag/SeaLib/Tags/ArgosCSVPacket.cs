/*
 * Turns one row of an Argos CSV export, already split into a list of strings, into a packet that
 * keeps each column as text and also decodes the row's hex sensor data. The list constructor
 * copies 28 columns by position, converts the last one to bytes, and lets the first byte pick
 * which tag packet class parses that payload; the result is kept in rawDataPacket. ToString writes
 * the row back as a line tagged SDPT_ARGOSCSV, in the column order named by PACKET_FORMAT.
 * Failures while parsing are swallowed, so a bad row yields a partly filled object instead of an
 * exception.
 */
using System.Collections.Generic;

namespace SOLLATRA.SeaTag.SeaLib.Tags
{
    public class ArgosCSVPacket : Packet
    {
        /// <summary>
        /// Column names for ToString's output: 26 quoted names after the tag. platformType and
        /// platformName are not among them, though the list constructor reads both.
        /// </summary>
        private const string PACKET_FORMAT = "SDPT_ARGOSCSV," +
            "\"programNumber\"," +
            "\"platformId\"," +
            "\"platformModel\"," +
            "\"satellite\"," +
            "\"duration\"," +
            "\"bestMsgDate\"," +
            "\"nBMessage\"," +
            "\"message120\"," +
            "\"bestLevel\"," +
            "\"frequency\"," +
            "\"locationDate\"," +
            "\"latitude\"," +
            "\"longitude\"," +
            "\"altitude\"," +
            "\"locationClass\"," +
            "\"gpsSpeed\"," +
            "\"gpsHeading\"," +
            "\"bestDate\"," +
            "\"compression\"," +
            "\"type\"," +
            "\"alarm\"," +
            "\"concatenated\"," +
            "\"date\"," +
            "\"level\"," +
            "\"doppler\"," +
            "\"rawData (sensor data in hex)\"";

        /// <summary>
        /// Packet decoded from rawData by the list constructor; stays null when the row is too
        /// short, rawData cannot be decoded, or the chosen packet constructor throws.
        /// </summary>
        public Packet rawDataPacket;
        public string programNumber;
        public string platformId;
        public string platformType;
        public string platformModel;
        public string platformName;
        public string satellite;
        public string bestMsgDate;
        public string duration;
        public string nBMessage;
        public string message120;
        public string bestLevel;
        public string frequency;
        public string locationDate;
        public string latitude;
        public string longitude;
        public string altitude;
        public string locationClass;
        public string gpsSpeed;
        public string gpsHeading;
        public string bestDate;
        public string compression;
        public string aType;
        public string alarm;
        public string concatenated;
        public string date;
        public string level;
        public string doppler;
        public string rawData;

        /// <summary>
        /// Only the column format is set; every field stays null, and ToString writes the tag
        /// followed by empty columns.
        /// </summary>
        public ArgosCSVPacket()
        {
            format = PACKET_FORMAT;
        }

        /// <summary>
        /// Expects columns in input order at indices 0 to 27, with platformType at 2, platformName
        /// at 4 and rawData last at 27. A list with fewer than 28 items throws inside the outer
        /// try: fields assigned before the failing index keep their values, the rest stay null, and
        /// no payload is decoded.
        /// </summary>
        public ArgosCSVPacket(List<string> data)
        {
            format = PACKET_FORMAT;

            try
            {
                programNumber = data[0];
                platformId = data[1];
                platformType = data[2];
                platformModel = data[3];
                platformName = data[4];
                satellite = data[5];
                // Input has bestMsgDate before duration (indices 6 and 7), while ToString and
                // PACKET_FORMAT write duration first.
                bestMsgDate = data[6];
                duration = data[7];
                nBMessage = data[8];
                message120 = data[9];
                bestLevel = data[10];
                frequency = data[11];
                locationDate = data[12];
                latitude = data[13];
                longitude = data[14];
                altitude = data[15];
                locationClass = data[16];
                gpsSpeed = data[17];
                gpsHeading = data[18];
                bestDate = data[19];
                compression = data[20];
                aType = data[21];
                alarm = data[22];
                concatenated = data[23];
                date = data[24];
                level = data[25];
                doppler = data[26];
                rawData = data[27];

                // rawData holds the sensor payload as hex text; a null rawData makes ToCharArray
                // throw, and the outer catch absorbs it.
                byte[] testBytes = hexStrToBytes(rawData.ToCharArray());

                // Separate try, so a failure while decoding the payload leaves the 28 text fields
                // already set. rawDataPacket is assigned only after its constructor returns, so it
                // stays null if that constructor throws.
                try
                {
                    // The first payload byte is the type code; for example, a byte equal to
                    // Types.SDPT_POSDPT routes to ArgosPosDepth. An empty byte array throws here
                    // and is caught below.
                    switch((Types)testBytes[0])
                    {
                        case Types.SDPT_GEODAILY:
                            rawDataPacket = new GeoDaily(testBytes);
                            break;
                        case Types.SDPT_GEOSNSA:
                            rawDataPacket = new GeoSNSA(testBytes);
                            break;
                        case Types.SDPT_GEOSNSB:
                            rawDataPacket = new GeoSNSB(testBytes);
                            break;
                        case Types.SDPT_MODDAILY:
                            rawDataPacket = new ModDaily(testBytes);
                            break;
                        case Types.SDPT_MODSNS:
                            rawDataPacket = new ModSNS(testBytes);
                            break;
                        case Types.SDPT_MODSN2:
                            rawDataPacket = new ModSN2(testBytes);
                            break;
                        case Types.SDPT_HST_DEPTH:
                            rawDataPacket = new Hst_Depth(testBytes);
                            break;
                        case Types.SDPT_MODENG:
                            rawDataPacket = new ModEng(testBytes);
                            break;
                        case Types.SDPT_POSDPT:
                            // ArgosPosDepth decodes only depth from the bytes, so the row's
                            // latitude, longitude, locationClass and date columns are passed in to
                            // complete the packet.
                            rawDataPacket = new ArgosPosDepth(testBytes, latitude, longitude, locationClass, date);
                            break;
                        case Types.SDPT_HRA_GS:
                            rawDataPacket = new AccelGforceTS(testBytes);
                            break;
                        case Types.SDPT_HRA_TS:
                            rawDataPacket = new Accel3AxisTS(testBytes);
                            break;
                        case Types.SDPT_HRA_3XMS:
                            rawDataPacket = new AccelMeanStdTS(testBytes);
                            break;
                        case Types.SDPT_MODEN3:
                            rawDataPacket = new ModEn3(testBytes);
                            break;
                        case Types.SDPT_GEO2DAILY:
                            rawDataPacket = new Geo2Daily(testBytes);
                            break;
                        case Types.SDPT_GEO2ENG:
                            rawDataPacket = new Geo2Eng(testBytes);
                            break;
                        case Types.SDPT_GEO2SNS:
                            rawDataPacket = new Geo2Sns(testBytes);
                            break;
                        // Maps to PosMag, which receives only the bytes; the CSV position columns
                        // are not passed on in this case.
                        case Types.SDPT_POSMAG:
                            rawDataPacket = new PosMag(testBytes);
                            break;
                        // Codes with no case fall to Undefined, so any payload that reaches the
                        // switch with at least one byte gets a packet object.
                        default:
                            rawDataPacket = new Undefined(testBytes);
                            break;
                    }
                }
                catch 
                {
                }
            }
            catch
			{
			}
		}

        /// <summary>
        /// Writes the fields in the PACKET_FORMAT order.
        /// </summary>
        public override string ToString()
        {
            // Concatenating a null field yields an empty column, so fields left unset by a short
            // row still keep the column count and position of every later value.
            return "SDPT_ARGOSCSV," +
            programNumber + "," +
            platformId + "," +
            platformModel + "," +
            satellite + "," +
            duration + "," +
            bestMsgDate + "," +
            nBMessage + "," +
            message120 + "," +
            bestLevel + "," +
            frequency + "," +
            locationDate + "," +
            latitude + "," +
            longitude + "," +
            altitude + "," +
            locationClass + "," +
            gpsSpeed + "," +
            gpsHeading + "," +
            bestDate + "," +
            compression + "," +
            aType + "," +
            alarm + "," +
            concatenated + "," +
            date + "," +
            level + "," +
            doppler + "," +
            rawData;
        }
    }
}
