using System;
using System.Windows;
using SOLLATRA.SeaTag.SeaLib.Tags;

namespace SeaDock.User_Interface.Windows
{
    /// <summary>
    /// Asks for the part of the tag log to download: the first packet (1-based), the number of
    /// packets and the interval between the packets read.
    /// </summary>
    public partial class PartialDownloadDialog : Window
    {
        public Tag.PartialDownloadOptions options;

        public PartialDownloadDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Enabled is set, and the dialog closed with OK, only when all three boxes hold whole
        /// numbers; otherwise the dialog stays open.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (!UInt32.TryParse(StartText.Text, out options.Start)
                || !UInt32.TryParse(CountText.Text, out options.Count)
                || !UInt32.TryParse(IntervalText.Text, out options.sampleInterval))
            {
                MessageBox.Show("Start packet, packet count and interval must be whole numbers.");
                return;
            }
            options.Enabled = true;
            DialogResult = true;
        }
    }
}
