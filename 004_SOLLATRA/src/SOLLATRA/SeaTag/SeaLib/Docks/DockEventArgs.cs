using System;

using SOLLATRA.SeaTag.SeaLib.Docks;
using SOLLATRA.SeaTag.SeaLib.Tags;

namespace SOLLATRA.SeaTag.SeaLib.Docks 
{
	/// <summary>
	/// DockTagStatusChange Classes
	/// These clases describe attributes associated with the data stored at Dock changes or other state changes...
	/// </summary>
	public class opStateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Both fields are readonly and set only in the constructor, so every handler sees the same
		/// old and new state.
		/// </summary>
		public readonly DockControl.OperationState oldState;
		public readonly DockControl.OperationState newState;

		public opStateChangedEventArgs(DockControl.OperationState _oldState, DockControl.OperationState _newState)
		{
			oldState = _oldState;
			newState = _newState;
		}
	}

	public class tagChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Set only by the constructor.
		/// </summary>
		public readonly Tag tag;

		public tagChangedEventArgs(Tag _tag)
		{
			tag = _tag;
		}
	}
}
