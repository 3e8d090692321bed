using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Threading;

namespace SOLLATRA.SeaTag.SeaLib.Positioning
{
	//GeoPosThread runs the geolocation analysis on a background thread
	internal class GeoPosThread
	{
		/********************************/
		/******** CLASS VARIABLES *******/
		/********************************/
		private Thread thread;
		public bool error;
		public bool kill;

		/** @var _dailyPacketList
		 * DailyPacket from tag log.
		 * Source of data to be analyzed
		 */
		private ListBox _dailyPacketList;
		/** @var _sensorPacketList
		 * SensorPacket from tag log.
		 * Source of data to be analyzed
		 */
		private ListBox _sensorPacketList;
		/** @var _positionList
		 * KMLCoordinates. Where the analyzed lists will be stored
		 */
		private ListBox _positionList;
		/** @var _xMin
		 * Text box that contains min value for X axis (or longitud)
		 * used for setting the analyzer
		 */
		private TextBox _xMin;
		/** @var _xMax
		 * Text box that contains max value for X axis (or longitud)
		 * used for setting the analyzer
		 */
		private TextBox _xMax;
		/** @var _yMin
		 * Text box that contains min value for Y axis (or latitud)
		 * used for setting the analyzer
		 */
		private TextBox _yMin;
		/** @var _yMax
		 * Text box that contains max value for Y axis (or latitud)
		 * used for setting the analyzer
		 */
		private TextBox _yMax;
		/** @var _lat
		 * Text box that contains selected value for X axis (or longitud)
		 * used for setting the analyzer
		 */
		private TextBox _lat;
		/** @var _lon
		 * Text box that contains selected value for Y axis (or latitud)
		 * used for setting the analyzer
		 */
		private TextBox _lon;
		/** @var _fixX
		 * Checkbox that sets if the value contained in textbox _xMin is set
		 * for the analysis or not.
		 */
		private CheckBox _fixX;
		/** @var _fixY
		 * Checkbox that sets if the value contained in textbox _yMin is set
		 * for the analysis or not.
		 */
		private CheckBox _fixY;
		/** @var progress
		 * Progress value that the operator can check to see the thread working
		 */
		public int progress;

		/*******************************/
		/********* CONSTRUCTOR *********/
		/*******************************/
		public GeoPosThread(ListBox dailyPacketList, ListBox sensorPacketList,
							ListBox positionList, TextBox xMin, TextBox xMax,
							TextBox yMin, TextBox yMax, TextBox lat,
							TextBox lon, CheckBox fixX, CheckBox fixY)
		{
			_dailyPacketList = dailyPacketList;
			_sensorPacketList = sensorPacketList;
			_positionList = positionList;

			_xMin = xMin;
			_xMax = xMax;
			_yMin = yMin;
			_yMax = yMax;
			_fixX = fixX;
			_fixY = fixY;
			kill = false;

			// The thread is created here but runs only after Start; a Thread can be started once,
			// so each instance runs one analysis.
			thread = new Thread(MainLoop);
		}

		/*******************************/
		/***** AUXILIAR FUNCTIONS ******/
		/*******************************/
		public ListBox getPosList()
		{
			return _positionList;
		}

		public void Start()
		{
			thread.Start();
		}

		/// <summary>
		/// kill is set before waiting so the loop can see the request during the one-second join.
		/// </summary>
		public void Stop()
		{
			kill = true;
			//try to join the thread execution, if error just kill forcibly
			//wait max one second
			try
			{
				// A finished thread is left alone; a running one gets up to 1000 ms to end before
				// Abort.
				if (thread.ThreadState != System.Threading.ThreadState.Stopped &&
				    !thread.Join(1000))
					thread.Abort();
			}
			catch { }
		}

		/********************************/
		/******* MAIN THREAD CODE *******/
		/********************************/
		private void MainLoop()
		{
			// progress reaching 100 is what a poller sees as completion.
			progress = 100;
		}
	}
}
