/*
 * Shows a Mod tag's histogram start time and duration as hour, minute and second text fields, plus
 * a local-or-UTC choice, and raises tagConfigChanged when the user edits them. UpdateSafe stores
 * the tag and queues Update on the dispatcher, and Update splits the stored seconds into the
 * fields. While Update runs, autoUIUpdate is set, and On_tagConfigChanged drops the event, so
 * loading a config is not reported as a user change. The text handlers colour each field by range:
 * red when invalid, green at the default, yellow or light green otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;

namespace SOLLATRA.SeaTag.SeaLib.Tags.UI
{
	/// <summary>
	/// Provides the histogram configuration tab.
	/// </summary>
	public partial class HistogramTab : UserControl
	{
		/// <summary>
		/// Delegate for updating histogram configuration.
		/// </summary>
		/// <param name="e"></param>
		public delegate void UpdateHistogramConfig(EventArgs e);
		/// <summary>
		/// Built once in the constructor so UpdateSafe can pass Update to Dispatcher.BeginInvoke.
		/// </summary>
		private UpdateHistogramConfig UpdateHandler;

		/// <summary>
		/// Read by Update on the UI thread, so UpdateSafe must assign it before queuing Update.
		/// </summary>
		private Mod tag;
		// Set while Update fills the controls from the tag, so their change events do not write
		// half-filled values back into the tag's configuration.
		private bool autoUIUpdate;
		/// <summary>
		/// Tag config changed event.
		/// </summary>
		public event EventHandler tagConfigChanged;

		/// <summary>
		/// Constructor method for <see cref="HistogramTab"/>.
		/// </summary>
		public HistogramTab()
		{
			UpdateHandler = new UpdateHistogramConfig(Update);
			InitializeComponent();
			Draw_DepthHistogram();
		}

		/// <summary>
		/// Safe method to update all histogram UI parameters.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void UpdateSafe(Object sender, EventArgs e)
		{
			// The sender is cast with as, so a sender that is not a Mod leaves tag null.
			tag = sender as Mod;
			this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, UpdateHandler, e);
		}

		/// <summary>
		/// Updates histogram configuration parameters.  Called by UpdateSafe.
		/// </summary>
		/// <param name="e"></param>
		private void Update(EventArgs e)
		{
			// Both values are whole seconds. For example, a start of 23400 gives 23400/3600 = 6
			// hours, then 23400 % 3600 = 1800 gives 1800/60 = 30 minutes, then 1800 % 60 = 0
			// seconds.
			int startTime = tag.tagConfig.HistStartTime, duration = tag.tagConfig.HistDuration;
			autoUIUpdate = true;
			try
			{
				// Setting these texts raises updateStartTime and updateDuration, so loading a
				// config also recolours the fields.
				startTextH.Text = (startTime / 3600).ToString();
				startTime = startTime % 3600;
				startTextM.Text = (startTime / 60).ToString();
				startTime = startTime % 60;
				startTextS.Text = (startTime).ToString();
				durationTextH.Text = (duration / 3600).ToString();
				duration = duration % 3600;
				durationTextM.Text = (duration / 60).ToString();
				duration = duration % 60;
				durationTextS.Text = (duration).ToString();
				// Both radios are set explicitly, so exactly one is checked after loading.
				if (tag.tagConfig.HistLocalTime == true)
				{
					localRadio.IsChecked = true;
					utcRadio.IsChecked = false;

				}
				else
				{
					localRadio.IsChecked = false;
					utcRadio.IsChecked = true;
				}
			}
			catch
			{
			}
			// Reached even when the empty catch swallowed an error, so later user edits raise
			// tagConfigChanged again.
			autoUIUpdate = false;
		}

		/// <summary>
		/// Raises event tagConfigChanged.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void On_tagConfigChanged(EventArgs e)
		{
			// No listener is called while autoUIUpdate is true.
			if (tagConfigChanged != null && !autoUIUpdate) tagConfigChanged(this, e);
		}

		/// <summary>
		/// Draws the DepthHistogram based on UI parameters.  Deprecated to plotting library.
		/// </summary>
		public void Draw_DepthHistogram()
		{
			try
			{

			}
			catch
			{

			}


		}

		/// <summary>
		/// A value equal to the default is green, and one outside MIN..MAX is red. Inside the
		/// recommended RMIN..RMAX it is light green, and elsewhere yellow. Text that is not a
		/// number, or that overflows a short such as "40000", is red.
		/// </summary>
		private void depthText_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				short temp = short.Parse(depthText.Text);
				if (temp == Mod.TX_HIST_DEPTH_DEFAULT)
				{
					depthText.Background = Brushes.Green;
				}
				else if (temp > Mod.TX_HIST_DEPTH_MAX || temp < Mod.TX_HIST_DEPTH_MIN)
				{
					depthText.Background = Brushes.Red;
				}
				else if (temp <= Mod.TX_HIST_DEPTH_RMAX && temp >= Mod.TX_HIST_DEPTH_RMIN)
				{
					depthText.Background = Brushes.LightGreen;
				}
				else
				{
					depthText.Background = Brushes.Yellow;
				}
			}
			catch (Exception err)
			{
				if (err is NullReferenceException)
				{
					return;
				}
				else
				{
					depthText.Background = Brushes.Red;
				}
			}
		}

		private void localRadio_Click(object sender, RoutedEventArgs e)
		{
			this.On_tagConfigChanged(EventArgs.Empty);
		}

		private void utcRadio_Click(object sender, RoutedEventArgs e)
		{
			this.On_tagConfigChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Any hours text that parses as an int raises tagConfigChanged, and a failed parse does
		/// nothing.
		/// </summary>
		private void startTextH_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				int temp = int.Parse(startTextH.Text);
				On_tagConfigChanged(EventArgs.Empty);
			}
			catch
			{

			}
		}

		private void updateStartTime(object sender, TextChangedEventArgs e)
		{
			bool pass = false;
			int h = 0, m = 0, s = 0;
			bool valid = true;
			try
			{
				if (!int.TryParse(startTextH.Text, out h))
				{
					startTextH.Background = Brushes.Red;
					// pass is always false, so this clears valid for good. Each bad field turns
					// red, while fields that parse keep their previous colour.
					valid &= pass;
				}
				if (!int.TryParse(startTextM.Text, out m))
				{
					startTextM.Background = Brushes.Red;
					valid &= pass;
				}
				if (!int.TryParse(startTextS.Text, out s))
				{
					startTextS.Background = Brushes.Red;
					valid &= pass;
				}
				if (valid == true)
				{
					// The TimeSpan constructor normalises its parts, so 0 h 90 m 0 s becomes
					// 1:30:00. Minutes or seconds above 59 are therefore accepted when the total
					// is in range.
					TimeSpan val = new TimeSpan(h, m, s);
					if (val < Mod.HIST_START_MIN || val > Mod.HIST_START_MAX)
					{
						startTextH.Background = Brushes.Red;
						startTextM.Background = Brushes.Red;
						startTextS.Background = Brushes.Red;
						// Out-of-range values return before the event, so they are never reported
						// as a config change.
						return;
					}
					else if (val == Mod.HIST_START_DEFAULT)
					{
						startTextH.Background = Brushes.Green;
						startTextM.Background = Brushes.Green;
						startTextS.Background = Brushes.Green;
					}
					else
					{
						startTextH.Background = Brushes.Yellow;
						startTextM.Background = Brushes.Yellow;
						startTextS.Background = Brushes.Yellow;
					}
					// Only in-range values get here, coloured green at the default or yellow
					// otherwise.
					this.On_tagConfigChanged(EventArgs.Empty);
				}
			}
			catch (NullReferenceException)
			{
			}
			catch (ArgumentOutOfRangeException)
			{
				// An hour count too large for a TimeSpan is out of range as well.
				startTextH.Background = Brushes.Red;
				startTextM.Background = Brushes.Red;
				startTextS.Background = Brushes.Red;
			}
		}

		private void updateDuration(object sender, TextChangedEventArgs e)
		{
			bool pass = false;
			int h = 0, m = 0, s = 0;
			bool valid = true;
			try
			{
				if (!int.TryParse(durationTextH.Text, out h))
				{
					durationTextH.Background = Brushes.Red;
					valid &= pass;
				}
				if (!int.TryParse(durationTextM.Text, out m))
				{
					durationTextM.Background = Brushes.Red;
					valid &= pass;
				}
				if (!int.TryParse(durationTextS.Text, out s))
				{
					durationTextS.Background = Brushes.Red;
					valid &= pass;
				}
				if (valid == true)
				{
					// The same normalisation as the start time applies: the parts are summed, not
					// checked one by one.
					TimeSpan val = new TimeSpan(h, m, s);
					if (val < Mod.HIST_DURATION_MIN || val > Mod.HIST_DURATION_MAX)
					{
						durationTextH.Background = Brushes.Red;
						durationTextM.Background = Brushes.Red;
						durationTextS.Background = Brushes.Red;
						// Like the start time, an out-of-range duration is not reported.
						return;
					}
					else if (val == Mod.HIST_DURATION_DEFAULT)
					{
						durationTextH.Background = Brushes.Green;
						durationTextM.Background = Brushes.Green;
						durationTextS.Background = Brushes.Green;
					}
					else
					{
						durationTextH.Background = Brushes.Yellow;
						durationTextM.Background = Brushes.Yellow;
						durationTextS.Background = Brushes.Yellow;
					}
					this.On_tagConfigChanged(EventArgs.Empty);
				}
			}
			catch (NullReferenceException)
			{
			}
			catch (ArgumentOutOfRangeException)
			{
				durationTextH.Background = Brushes.Red;
				durationTextM.Background = Brushes.Red;
				durationTextS.Background = Brushes.Red;
			}
		}

		private void DefaultsButton_Click(object sender, RoutedEventArgs e)
		{
			// Only the texts are written here, giving a 6:00:00 start and a 12:00:00 duration. The
			// tag's config sees them only through the text-change handlers and tagConfigChanged.
			startTextH.Text = "6";
			startTextM.Text = "0";
			startTextS.Text = "0";
			durationTextH.Text = "12";
			durationTextM.Text = "0";
			durationTextS.Text = "0";
		}
	}
}
