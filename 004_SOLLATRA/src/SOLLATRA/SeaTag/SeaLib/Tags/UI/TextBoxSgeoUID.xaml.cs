using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SOLLATRA.SeaTag.SeaLib.Tags;

namespace SOLLATRA.SeaTag.SeaLib.Tags.UI
{
	/// <summary>
	/// Interaction logic for TextBoxSgeoUID.xaml
	/// </summary>
	public partial class TextBoxSgeoUID : TextBox
	{
		public TextBoxSgeoUID()
		{
			this.InitializeComponent();
			// Marking KeyDown as handled stops the text input that would follow, so this handler
			// decides every character that enters the box.
			this.KeyDown += new KeyEventHandler(this.HandleKeyPress);
		}

		/// <summary>
		/// Allow only correct key presses into the given Text Box
		/// </summary>
		/// <param name="sender">Source of the event</param>
		/// <param name="e">Event information</param>
		private void HandleKeyPress(object sender, KeyEventArgs e)
		{
			// Only top-row and keypad digits reach this branch; any other key is marked handled
			// and never changes the text.
			if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
			{
				// Typing over any selection clears the whole text, not just the selected part.
				if (this.SelectedText != "")
					Text = "";

				KeyConverter converter = new KeyConverter();
				string str = converter.ConvertToString(e.Key);
				// The converter names keypad keys like "NumPad7", so only the last character, the
				// digit, is kept.
				str = (str.Contains("NumPad")) ? (str[str.Length - 1].ToString()) : str;

				// Keeps the value within 0..65535; with "6553" typed, a further "6" would make
				// 65536 and is dropped.
				if (int.Parse(Text + str) > 65535)
				{
					e.Handled = true;
					return;
				}

				if (int.Parse(Text + str) < 0)
				{
					e.Handled = true;
					return;
				}

				// The text is appended here instead of by the box, so the caret has to be moved to
				// the end by hand.
				e.Handled = true;

				Text += str;
				CaretIndex = Text.Length;
			}
			else
				e.Handled = true;
		}
	}
}
