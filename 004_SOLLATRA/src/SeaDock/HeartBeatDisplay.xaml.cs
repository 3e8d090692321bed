/*
 * Shows the latest tag heartbeat as one of three bulb images plus capacitor voltage text and a
 * colored bar. UpdateHeart may fire off the UI thread; it queues Update on the dispatcher with the
 * dock controller's current heartbeat. Each Update restarts a 20-second timer whose tick calls
 * Reset, so the display returns to N/A when heartbeats stop. At or below 2.2 V a low-battery mode
 * starts, in which a one-second timer animates the red bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using SOLLATRA.SeaTag.SeaLib.Tags;
using SOLLATRA.SeaTag.SeaLib.Docks;
using System.Globalization;


namespace SeaDock
{
    /// <summary>
    /// Interaction logic for HeartBeatDisplay.xaml
    /// </summary>
    public partial class HeartBeatDisplay : UserControl
    {
        /// <summary>
        /// Matches Update's signature so Dispatcher.BeginInvoke can call it with a heartbeat
        /// argument.
        /// </summary>
        private delegate void UpdateHeartBeat(Tag.HeartBeat hb);

        private Tag.HeartBeat.LightState heartLight;
        private bool lowBat;
        private DispatcherTimer lowBatTimer = new DispatcherTimer();
        private DispatcherTimer clearHBTimer = new System.Windows.Threading.DispatcherTimer();
        private UpdateHeartBeat UpdateHeartBeatHandler;
        const int HB_EXPIRE_TIME = 20;
        public HeartBeatDisplay()
        {
            UpdateHeartBeatHandler = new UpdateHeartBeat(Update);

            clearHBTimer.Tick += new EventHandler(ClearHB);
            clearHBTimer.Interval = new TimeSpan(0, 0, HB_EXPIRE_TIME);
            lowBatTimer.Tick += new EventHandler(LowBatBlink);
            lowBatTimer.Interval = new TimeSpan(0, 0, 1);
            lowBat = false;

            InitializeComponent();
        }

        private void ClearHB(object sender, EventArgs e)
        {
            Reset();
        }

        private void LowBatBlink(object sender, EventArgs e)
        {
            // Reset clears the lowBat field without stopping this timer, so the next tick lands
            // here, zeroes the bar and stops the timer.
            if (!lowBat)
            {
                VoltageBar.Value = 0;
                lowBatTimer.Stop();
                return;
            }
            else
            {

                // Steps the bar up by 10 each second and drops it to 0 once it reaches 100 or
                // more, giving a repeating fill for as long as low battery lasts.
                if (VoltageBar.Value >= 100)
                    VoltageBar.Value = 0;
                else
                    VoltageBar.Value += 10;
            }
        }

        public void Reset()
        {
            VoltageText.Content = "N/A";
            LightBulbText.Content = "N/A";
            VoltageBar.Value = 0;
            lowBat = false;
            _HeartLight = SOLLATRA.SeaTag.SeaLib.Tags.Tag.HeartBeat.LightState.OFF;
        }

        public void UpdateHeart(object sender, EventArgs e)
        {
            // Heart is read here, on the calling thread, when the event fires; BeginInvoke returns
            // at once and Update runs later on the UI thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, UpdateHeartBeatHandler, IOConnections.dockController.tag.Heart);
        }

        /// <summary>
        /// Update the Heart Beat Meter, Voltage, and Light
        /// </summary>
        /// <param name="hb"></param>
        public void Update(Tag.HeartBeat hb)
        {
            // Restart the auto-clear timer
            clearHBTimer.Stop();
            // Stop then Start restarts the 20-second countdown, so Reset fires only after a full
            // interval with no heartbeat.
            clearHBTimer.Start();

            // Light Bulb State
            LightBulbText.Content = hb.Light.ToString();
            _HeartLight = hb.Light;

            // Update Caps Voltage
            VoltageText.Content = hb.CapacitorVoltage.ToString(CultureInfo.InvariantCulture) + "V";
            
            // At or under 2.2 V the bar shows the low-battery blink instead of a voltage level.
            if (hb.CapacitorVoltage <= 2.2)
            {
                VoltageBar.Foreground = Brushes.Red;
                _lowBat = true;
            }
            else
            {
                _lowBat = false;
                // Maps 2.2–3.0 V onto 0–100: 2.6 V gives 0.4 / 0.8 × 100 = 50 (yellow), and 2.8 V
                // gives 75 (green).
                vBarValue = (hb.CapacitorVoltage - 2.2) / (3.0d - 2.2d) * 100.0d;
            }
        }

        public double vBarValue
        {
            set
            {
                // Skipping an unchanged value also leaves the foreground color as it was.
                if (value == VoltageBar.Value)
                    return;

                VoltageBar.Value = value;

                // A value of 50 or below, that is 2.6 V or less, is drawn yellow, and anything
                // above it green.
                if (value <= 50.0d)
                {
                    VoltageBar.Foreground = Brushes.Yellow;
                    return;
                }
                VoltageBar.Foreground = Brushes.Green;
                return;
            }
        }


        public bool _lowBat
        {
            get { return lowBat; }
            set
            {
                // Only a change of state acts, so repeated low readings do not restart the blink
                // from 25.
                if (lowBat == value)
                    return;

                // If Heart Beats comes in too slow this takes low batt state off
                if (value)
                {
                    lowBat = value;
                    lowBatTimer.Start();
                    VoltageBar.Value = 25;
                    VoltageBar.Foreground = Brushes.Red;
                }
                else
                {
                    lowBat = value;
                    lowBatTimer.Stop();
                }
            }
        }


        /// <summary>
        /// Set the image next to accelerometer to the correct configuration based on button input
        /// </summary>
        public Tag.HeartBeat.LightState _HeartLight
        {
            get { return heartLight; }
            set
            {
                heartLight = value;

                // Exactly one of the three images gets height 50 and the others 0; any other enum
                // value leaves the images as they were.
                switch (value)
                {
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.HeartBeat.LightState.ON:
                        LightBulb.Height = 0;
                        LightBulbGlow.Height = 50;
                        LightBulbBroken.Height = 0;
                        break;
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.HeartBeat.LightState.OFF:
                        LightBulbGlow.Height = 0;
                        LightBulb.Height = 50;
                        LightBulbBroken.Height = 0;
                        break;
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.HeartBeat.LightState.INVALID:
                        LightBulbGlow.Height = 0;
                        LightBulb.Height = 0;
                        LightBulbBroken.Height = 50;
                        break;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
