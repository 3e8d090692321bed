using System;
using System.Linq;


namespace SOLLATRA.SeaTag.SeaLib.Positioning
{
	/** @file MagTempCompensation.cs
	 * @brief Temperature compensation code for the magnetic gain
	 */
	public static class MagTempCompensation
	{
		public struct calTableEntry
		{
			public int temp;
			public double mult;
		}

		public static calTableEntry[] calTable;

		/**@var initialized
		 * @brief Set when the calibration table was loaded
		 */
		public static bool initialized;

		/**@fn init()
		 * @brief Calibration function for the magnetic field sensor based on temperature
		 * @details The magnetic field sensor is tied to temperature, so it must have its readings calibrated based on the temperature. This is done via a lookup table, which is read from a text file. 
		 */
		public static void init()
		{
			int count = 0;
			// 201 slots, one per whole degree from -100 to 100, with index = temperature + 100.
			// Each starts at multiplier 1, so a slot the file does not fill leaves the reading as
			// it is.
			calTable = new calTableEntry[201];
			for (int i = 0; i < calTable.Length; i++) calTable[i] = new calTableEntry { temp = i - 100, mult = 1.0 };

			try
			{
				// The path is relative to the current directory, and line k of the file must hold
				// the entry for k - 100 degrees.
				using (var reader = new System.IO.StreamReader("resources/SGEO_StdMagTempCurve.txt"))
				while (!reader.EndOfStream)
				{
					var line = reader.ReadLine();
					var values = new string[2];
					values = line.Split('\t');
					// A line without a tab, a non-numeric field or more than 201 lines throws and
					// leaves initialized false; the slots after it keep multiplier 1.
					calTable[count++] = new calTableEntry
                                            {
                                                temp = Int32.Parse(values[0]),
                                                mult = Double.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture)
                                            };

				}
				initialized = true;
			}
			catch
			{
				initialized = false;
			} 
		}/* end init(...) */
 
		/**@fn compensate(double temp, int mag)
		 * @brief Magnetic compensation factor
		 * @details Handles the compensation factor for the magentic field gain based on a given temperature value
		 * @param temp Temperature value for magnetic field calibration
		 * @param mag Uncompensated magnetic field value
		 * @return Returns the magnetic field value multiplied by the calibration factor for the temperature, or the uncompensated value if the temperature is out of range
		 */
		public static int compensate(double temp, int mag)
		{
			try
			{
				// Lookup is by position, not by the temp field. Casts truncate toward zero: 20.7
				// uses the 20 entry and -0.5 the -1 entry, and 1000 × 1.0234 gives 1023.
				return (int)(mag * calTable[(int)(temp + 100)].mult);
			}
			catch
			{
				// An index outside 0..200, or a table that init never built, returns the reading
				// unchanged.
				return mag;
			}
		}
	}
}
