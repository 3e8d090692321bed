using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SOLLATRA.SeaTag.SeaLib.Docks;
using System.Windows.Controls.Primitives;

namespace SOLLATRA.SeaTag.SeaLib.Tags.UI
{
    /// <summary>
    /// Interaction logic for AdvancedSettingsTab.xaml
    /// </summary>
    public partial class AdvancedSettingsTab : UserControl
    {
         //Delegate for updating
        public delegate void UpdateExperimentalConfig(EventArgs e);
        private UpdateExperimentalConfig UpdateHandler;

        Mod tag;
        // Set while Update fills the controls from the tag, so their change events do not write
        // half-filled values back into the tag's configuration.
        bool autoUIUpdate;

        public AdvancedSettingsTab()
        {
            // The delegate is built before InitializeComponent so UpdateSafe can queue it as soon
            // as any event source is wired up.
            UpdateHandler = new UpdateExperimentalConfig(Update);
            InitializeComponent();

        }

        public void UpdateSafe(object sender, EventArgs e)
        {
            // The tag is stored here, off the UI thread, and read later in Update; a sender that
            // is not a Mod leaves it null and Update then throws.
            tag = sender as Mod;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, UpdateHandler, e);
        }

        /// <summary>
        /// Runs on the UI thread and copies the tag's ModConfig into the controls; it ends by
        /// raising tagConfigChanged once, when every control holds the tag's value.
        /// </summary>
        private void Update(EventArgs e)
        {
            Mod.ModConfig experimental = tag.tagConfig;
            autoUIUpdate = true;

            //TX Power
            TxPowerTxt.Text = experimental.TXPower.ToString();

            //Battery voltage
            TxStartVTxt.Text = experimental.AVTXs.ToString();
            TxEndVTxt.Text = experimental.AVTXe.ToString();
            AVTXDText.Text = experimental.AVTXd.ToString();
            ((ComboBoxItem)CESRComboBox.Items[3]).Visibility = Visibility.Hidden;
            // CESR maps 400 to TS10, 200 to TS4 and 390 to TS20; any other value selects the
            // Custom item and makes it visible, so the value still has a slot.
            switch (experimental.CESR)
            {
                case 200:
                    CESRComboBox.SelectedIndex = 1;
                    break;
                case 390:
                    CESRComboBox.SelectedIndex = 2;
                    break;
                case 400:
                    CESRComboBox.SelectedIndex = 0;
                    break;
                default:
                    CESRComboBox.SelectedIndex = 3;
                    ((ComboBoxItem)CESRComboBox.Items[3]).Visibility = Visibility.Visible;
                    break;
            }
            autoUIUpdate = false;
            UI_Changed(this, new EventArgs());
        }

        public event EventHandler tagConfigChanged;
        protected virtual void On_tagConfigChanged(EventArgs e)
        {
            if (tagConfigChanged != null && !autoUIUpdate)
                tagConfigChanged(this, e);
        }

        /// <summary>
        /// Restores fixed defaults, for example 3550 mV to start and 3300 mV to end transmitting,
        /// and selects TS10 (item 0).
        /// </summary>
        private void DefaultsButton_Click(object sender, RoutedEventArgs e)
        {
            TxPowerTxt.Text = "245";
            TxStartVTxt.Text = "3550";
            TxEndVTxt.Text = "3300";
            AVTXDText.Text = "300";
            CESRComboBox.SelectedIndex = 0;
            UI_Changed(this, new EventArgs());
        }

        //Fires when a UI element changes
        private void UI_Changed(object sender, EventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Overload for the TextBox TextChanged events in the XAML; both overloads raise the same
        /// event with empty arguments.
        /// </summary>
        private void UI_Changed(object sender, TextChangedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
        }
    }
}
