using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using SOLLATRA.SeaTag.SeaLib.Docks;
using SOLLATRA.SeaTag.SeaLib.Tags;

namespace SOLLATRA.SeaTag.SeaLib.Tags.UI
{
	/// <summary>
	/// Provides a user control for basic tag data, included in Status tab.
	/// </summary>
	public partial class BasicTagData : System.Windows.Controls.UserControl
	{
		private delegate void UpdateStatus(object sender, SOLLATRA.SeaTag.SeaLib.Docks.opStateChangedEventArgs e);
		private UpdateStatus UpdateStatusHandler;

		private delegate void UpdateTagData(object sender, EventArgs e);
		private UpdateTagData UpdateHandler;

		private Tag tag;

		/// <summary>
		/// Constructor method for <see cref="BasicTagData"/>.
		/// </summary>
		public BasicTagData()
		{
			UpdateStatusHandler = new UpdateStatus(CheckClear);
			UpdateHandler = new UpdateTagData(Update);

			InitializeComponent();
		}

		/// <summary>
		/// Safe method to update dock state.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void UpdateStatusSafe(Object sender, EventArgs e)
		{
			// Marshals onto the UI thread; the handler runs later, so callers on a dock thread
			// never touch controls directly.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, UpdateStatusHandler, this, e);
		}

		/// <summary>
		/// Checks for dock state changes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void CheckClear(Object sender, opStateChangedEventArgs e)
		{
			CheckClear(e.newState);
		}

		/// <summary>
		/// Clears tag data from box.
		/// </summary>
		/// <param name="opState"></param>
		public void CheckClear(DockControl.OperationState opState)
		{
			// Disconnected is treated like DetectTag and Sleep: any of these clears the shown tag
			// data.
			if (opState == DockControl.OperationState.DetectTag || opState == DockControl.OperationState.Disconnected || opState == DockControl.OperationState.Sleep)
			{
				Clear();
			}
		}

		/// <summary>
		/// Safe method to update UI data.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void UpdateSafe(Object sender, EventArgs e)
		{
			// The tag is stored before the deferred Update runs; a second call before then
			// replaces it, so Update shows the latest tag.
			tag = sender as Tag;
			this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, UpdateHandler, this, e);
		}

		/// <summary>
		/// Updates form with tag data.
		/// </summary>
		/// <param name="e"></param>
		public void Update(Object sender, EventArgs e)
		{
			Tag.BasicConfig bc = tag.basicConfig;
			Model.Content = tag._Model.ToString();
			HWRev.Content = (bc.HWRev * 1.0).ToString();
			SWVer.Content = bc.SWRev / 100.0;
			Time.Content = Packet.start.AddSeconds(bc.Clock).ToShortTimeString();
			Date.Content = Packet.start.AddSeconds(bc.Clock).ToShortDateString();
			// Whole seconds split into minutes and seconds, e.g. 125 gives "2m5s"; a negative
			// offset gives negative parts such as "-2m-5s".
			ClockOffset.Content = ((int)bc.ClockOffset / 60) + "m" + ((int)bc.ClockOffset % 60) + "s";
			SN.Content = tag.ID.ToString();
			PacketCount.Content = bc.ExpectedPacketCount.ToString();
			try
			{
				if (tag._Model == SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SGEO || tag._Model == SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.GEO || tag._Model == SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.GEO_B)
				{
					// For these models memory use is packets times daily packet size over the log
					// total, e.g. 30 * 64 / 3840 * 100 = 50%.
					Memory.Value = ((bc.ExpectedPacketCount) * (1.0 * bc.DailyPacketSize) / bc.LogTotal) * 100.0;
				}
				else
				{
					// Other models count packets directly against the log total; with
					// floating-point division a zero total gives infinity or NaN, not an
					// exception.
					Memory.Value = (bc.ExpectedPacketCount * 1.0) / (bc.LogTotal * 1.0) * 100.0;

				}
			}
			catch
			{
				Memory.Value = 0;
			}
			Memory.ToolTip = (int)Memory.Value + "% full (" + bc.ExpectedPacketCount + " data packets), log total: " + bc.LogTotal;
			// Colour bands: 80% and above red, 50% to under 80% yellow, below 50% green.
			if (Memory.Value >= 80)
			{
				Memory.Foreground = Brushes.Red;
			}
			else if (Memory.Value >= 50)
			{
				Memory.Foreground = Brushes.Yellow;
			}
			else
			{
				Memory.Foreground = Brushes.Green;
			}
		}

		/// <summary>
		/// Clears all fields.
		/// </summary>
		public void Clear()
		{
			Model.Content = "";
			HWRev.Content = "";
			SWVer.Content = "";
			Time.Content = "";
			Date.Content = "";
			ClockOffset.Content = "";
			SN.Content = "";
			Memory.Value = 0;
			PacketCount.Content = "0";
		}
	}
}
