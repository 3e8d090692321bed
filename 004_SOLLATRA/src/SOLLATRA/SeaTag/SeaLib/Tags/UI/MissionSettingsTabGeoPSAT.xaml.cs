/*
 * Edits one tag's mission settings in a WPF panel. It covers the mission type, the start and end
 * dates, the transmission and surface-detect options, the high-rate acceleration (HRA) settings
 * and the Argos ID to transmit with. Data comes in through UpdateSafe, which stores the tag and
 * queues Update on the UI thread to copy tag.tagConfig into the controls. Data goes out through
 * the change handlers, which write edited values into tag.userConfig and raise tagConfigChanged,
 * except while the shared autoUIUpdate flag marks changes made by code. UpdateHRAStats and
 * UpdatePacketLoadStats derive read-only estimates from the configuration and rerun after most
 * edits, while the Argos ID list is rebuilt from ArgosConfig.data.Radios on construction, on
 * request and on group box focus.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SOLLATRA.SeaTag.SeaLib.Tags.UI
{
    /// <summary>
    /// Interaction logic for MissionSettingsTabGeoPSAT.xaml
    /// </summary>
    public partial class MissionSettingsTabGeoPSAT : UserControl
    {
        /// <summary>
        /// True while Update or updateArgosIDList set controls from code. On_tagConfigChanged
        /// checks it so those changes are not reported as user edits. It does not stop the
        /// TextChanged handlers from writing values into tag.userConfig.
        /// </summary>
        private bool autoUIUpdate;
        /// <summary>
        /// Raised through On_tagConfigChanged after user edits, with this control as sender.
        /// </summary>
        public event EventHandler tagConfigChanged;

        
        /// <summary>
        /// mission settings tab for geoPSAT deployed tags
        /// Purpose: to set archival mode vs realtime tracking mode
        /// Set Pop Up archival parameters
        /// Set data transmission mode mode
        /// Set Requirements for data transmission.
        /// </summary>
        public MissionSettingsTabGeoPSAT()
        {
            InitializeComponent();
            // Starts in archival mode; any Checked handler attached to this radio runs now, before
            // a tag is set and before anyone can subscribe to tagConfigChanged.
            ArchivalRadio.IsChecked = true;
            
            // Both handlers are kept as delegate fields so the Safe methods can pass them to
            // Dispatcher.BeginInvoke.
            UpdateHandler = new UpdateConfig(Update);
            UpdateArgosIDListHandler = new EventHandler(updateArgosIDList);

            // Fills the Argos list once here, so the combo box lists the known radios before the
            // first tag update.
            updateArgosIDList(this, new EventArgs());
            autoUIUpdate = false;
        }

       

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        public delegate void UpdateConfig(EventArgs e);
        private UpdateConfig UpdateHandler;

        private EventHandler UpdateArgosIDListHandler;

        /// <summary>
        /// Entry for callers on any thread. It queues updateArgosIDList on this control's
        /// dispatcher at Normal priority, calling it with this control as sender and the given
        /// args, and returns without waiting for the rebuild.
        /// </summary>
        public void updateArgosIDListSafe(object sender, EventArgs e)
        {
            
            this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                UpdateArgosIDListHandler,
            this,
                new object[] { e }
            );

        }
        /// <summary>
        /// Rebuilds the Argos ID combo box: item 0 is "Don't transmit", followed by one upper-cased
        /// entry per radio whose Hex_ID is seven characters long. The flag is raised first so the
        /// SelectionChanged events caused by Clear and by the restore do not reach
        /// tagConfigChanged.
        /// </summary>
        public void updateArgosIDList(object sender, EventArgs e)
        {
            autoUIUpdate = true;
            // The selected entry, not its index, is remembered, so the rebuilt list selects the
            // same ID, keeps it when it is not among the radios (an ID appended by Update), and
            // keeps the green mark Update gave the tag's ID.
            ComboBoxItem selected = ArgosIDList.SelectedItem as ComboBoxItem;
            // The old items are copied out before Clear so RestoreArgosIDs can compare against
            // them once the list is refilled.
            ComboBoxItem[] old = new ComboBoxItem[ArgosIDList.Items.Count];
            ArgosIDList.Items.CopyTo(old, 0);
            ArgosIDList.Items.Clear();
            ComboBoxItem item = new ComboBoxItem();
            item.Content = "Don't transmit";
            ArgosIDList.Items.Add(item);

            foreach ( Transmitter t in ArgosConfig.data.Radios)
            {
                if (t.Hex_ID.Length == 7 && t.Hex_ID != "0") // argos radios will always be 7 chars long.
                {
                    item = new ComboBoxItem();
                    item.Content = t.Hex_ID.ToUpper();
                    ArgosIDList.Items.Add(item);
                }
            }

            MissionSettingsTab.RestoreArgosIDs(ArgosIDList, old, selected);
            autoUIUpdate = false;
        }
        /// <summary>
        /// Raises tagConfigChanged only when it has a subscriber and the change did not come from
        /// code filling the controls.
        /// </summary>
        protected virtual void On_tagConfigChanged(EventArgs e)
        {
            if (this.tagConfigChanged != null)
            {
                if (!autoUIUpdate)
                {
                    this.tagConfigChanged(this, e);
                }
            }
        }

        /// <summary>
        /// The tag being edited. It is set only by UpdateSafe and is null until then, so several
        /// handlers test it or catch the null reference that follows.
        /// </summary>
        private Mod tag;

        /// <summary>
        /// updates the UI with the settings info received from a tag live.
        /// or when the UI is initialized.
        /// </summary>
        /// <param name="sender">tag</param>
        /// <param name="e">ignored</param>
        public void UpdateSafe(object sender, EventArgs e)
        {
            // The tag is stored right away on the caller's thread. The control updates run later
            // on the UI thread at Background priority, after pending input and rendering work.
            tag = sender as Mod;

            this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
            UpdateHandler,
            e
            );
        }

        /// <summary>
        /// Copies tag.tagConfig into the controls. It runs on the UI thread through UpdateSafe,
        /// after tag has been set. The flag stays raised for the whole fill, and each return path
        /// clears it again.
        /// </summary>
        private void Update(EventArgs e)
        {
            Mod.ModConfig config = tag.tagConfig;
            
            autoUIUpdate = true;

            try
            {
                DateTime start;
                DateTime end;
                TX_DaysText.Text = config.TXDays.ToString();
                // Mission times are stored as seconds after Packet.start. A MissionStart of 86400
                // shows the day after Packet.start, and 0 leaves the calendar on Packet.start
                // itself.
                start = new DateTime(Packet.start.Ticks);
                start = start.AddSeconds(config.MissionStart);
                end = new DateTime(Packet.start.Ticks);
                end = end.AddSeconds(config.MissionEnd);
                MissionStartCalendar.DisplayDate = start;
                MissionStartCalendar.SelectedDate = start;
                // The end time of day goes into the three text boxes. The calendar carries only
                // the date, so its display date is cut to midnight below.
                Text_hours.Text = end.Hour.ToString();
                Text_minutes.Text = end.Minute.ToString();
                Text_seconds.Text = end.Second.ToString();
                MissionEndCalendar.SelectedDate = end;
                end = new DateTime(end.Year, end.Month, end.Day);
                MissionEndCalendar.DisplayDate = end;

                CDR_DaysText.Text = config.CDRDays.ToString();
                // A CDR day count of 0 means the feature is off, and the checkbox and box follow
                // from it. CDR_EnableCheckbox_Click writes the same 0 when the user turns CDR off.
                if (config.CDRDays != 0)
                {
                    CDR_EnableCheckbox.IsChecked = true;
                    CDR_DaysText.IsEnabled = true;
                }
                else
                {
                    CDR_EnableCheckbox.IsChecked = false;
                    CDR_DaysText.IsEnabled = false;
                }
                ATXREPText.Text = config.ATXrep.ToString();

                // The mission type comes from the mode flags and the start. Archival with start 0
                // is a shelf mission. Otherwise non-archival is real-time tracking, archival with
                // TxArchivalAcq is archival with tracking, and any other archival config checks
                // ArchivalRadio. The type is written to both userConfig and tagConfig so the two
                // agree after a read.
                if (config.TXMode.Archival && config.MissionStart == 0)
                {
                    ShelfMissionRadio.IsChecked = true;
                    tag.userConfig.MissionType = tag.tagConfig.MissionType = Mod.MissionTypes.Shelf;
                }
                else
                {
                    CurrentRadio.IsChecked = !config.TXMode.Archival;
                    if (CurrentRadio.IsChecked.Value)
                        tag.userConfig.MissionType = tag.tagConfig.MissionType = Mod.MissionTypes.RealTimeTracking;

                    if (config.TXMode.Archival && config.TXMode.TxArchivalAcq)
                    {
                        ArchivalTrackingRadio.IsChecked = true;
                        tag.userConfig.MissionType = tag.tagConfig.MissionType = Mod.MissionTypes.PSATWithRT;
                    }
                    else
                        ArchivalRadio.IsChecked = config.TXMode.Archival;
                }
                TX_SummaryCheck.IsChecked = config.TXMode.TxDaily;

                TX_ActivityHistCheck.IsChecked = config.TXMode.TxHistActivity;
                TX_DepthHistCheck.IsChecked = config.TXMode.TxHistDepth;
                TX_SensorCheck.IsChecked = config.TXMode.TxSensor;
                TX_PosOnlyCheck.IsChecked = config.TXMode.TXPosOnly;
                // The two transmit-content checks are opposites: either positions only, or the
                // same data as the archive.
                TX_SameAsArchival.IsChecked = !config.TXMode.TXPosOnly;


                // SurfaceDetect is a bit mask and each checkbox shows one bit. A value holding
                // SURF_DET_VERT and SURF_DET_DEPTH checks those two boxes and clears the RF one.
                SSD_VerticalCheck.IsChecked = ((config.SurfaceDetect & Mod.SURF_DET_VERT) == Mod.SURF_DET_VERT);
                SSD_RFCheck.IsChecked = ((config.SurfaceDetect & Mod.SURF_DET_RF) == Mod.SURF_DET_RF);
                SSD_DepthCheck.IsChecked = ((config.SurfaceDetect & Mod.SURF_DET_DEPTH) == Mod.SURF_DET_DEPTH);
                
                AVTXDText.Text = config.AVTXd.ToString();
                PTLoopsText.Text = config.PT_Loops.ToString();
                PTDaysText.Text = config.PT_Days.ToString();


                // HighResAccelControl is read the same way, one bit per checkbox.
                HraEnableCheckbox.IsChecked = ((config.HighResAccelControl & Mod.HRA_ON) == Mod.HRA_ON);
                HraStoreEnableCheckbox.IsChecked = ((config.HighResAccelControl & Mod.HRA_STORE) == Mod.HRA_STORE);
                HraCompressionTextBox.Text = config.HighResAccelCompression.ToString();
                HraStatsEnableCheckBox.IsChecked = config.TXMode.TxHraGstat;

                // The dependent HRA controls are usable only while HRA is on, matching what
                // HraEnableCheckbox_Click does for user clicks.
                if (HraEnableCheckbox.IsChecked.Value == false)
                {
                    HraStoreEnableCheckbox.IsEnabled = false;
                    HraCompressionTextBox.IsEnabled = false;
                    HraStatsEnableCheckBox.IsEnabled = false;
                }
                else
                {
                    HraStoreEnableCheckbox.IsEnabled = true;
                    HraCompressionTextBox.IsEnabled = true;
                    HraStatsEnableCheckBox.IsEnabled = true;
                }

                UpdateHRAStats();
                UpdatePacketLoadStats();

                // Argos_ID "0" selects the Don't transmit entry at index 0. Each early return
                // clears autoUIUpdate itself, because return skips the reset after the catch.
                if (tag.tagConfig.Argos_ID == "0")
                {
                    ArgosIDList.SelectedIndex = 0;//0 implies that tag will not transmit.
                    ((ComboBoxItem)ArgosIDList.Items[0]).Background = Brushes.Green;
                    autoUIUpdate = false;
                    return;
                }

                // Otherwise the entry whose text equals the upper-cased ID is selected and marked
                // green as the ID the tag reported.
                for (int i = 0; i < ArgosIDList.Items.Count; i++)
                {
                    if (((ComboBoxItem)ArgosIDList.Items[i]).Content.ToString() == tag.tagConfig.Argos_ID.ToUpper())
                    {
                        ArgosIDList.SelectedIndex = i;
                        ((ComboBoxItem)ArgosIDList.Items[i]).Background = Brushes.Green;
                        autoUIUpdate = false;
                        return;
                    }
                }



                // An ID not found among the entries is appended and selected, without the green
                // mark.
                ComboBoxItem item = new ComboBoxItem();
                item.Content = tag.tagConfig.Argos_ID.ToUpper();
                ArgosIDList.Items.Add(item);
                ArgosIDList.SelectedIndex = ArgosIDList.Items.Count - 1;

            }
            catch (Exception ex)
            {

                // A failure stops the fill partway: controls already set keep their new values,
                // the rest keep their old ones, and the flag is still cleared below.
                string x = ex.Message;
            }
            autoUIUpdate = false;
        }

     
        /// <summary>
        /// Defaults start from archival with tracking, whose Checked handler sets the mission type.
        /// SetDefaults then puts today into the start calendar.
        /// </summary>
        private void DefaultsButton_Click(object sender, RoutedEventArgs e)
        {
            ArchivalTrackingRadio.IsChecked = true;
            SetDefaults();
        }
        /// <summary>
        /// Resets the controls to the Mod default constants. Each text assignment raises
        /// TextChanged, which the handlers below use to validate, color and store the value when a
        /// tag is set. Setting IsChecked from code does not raise Click handlers, so the HRA bits
        /// in userConfig are not touched here. Unlike Update, it ends by raising tagConfigChanged.
        /// </summary>
        private void SetDefaults()
        {
            TX_ActivityHistCheck.IsChecked = false;
            TX_DepthHistCheck.IsChecked = false;
            TX_SensorCheck.IsChecked = false;
            TX_SummaryCheck.IsChecked = true;
            TX_DaysText.Text = Mod.TX_DAYS_DEFAULT.ToString();
            ATXREPText.Text = Mod.TX_REP_DEFAULT.ToString();
            AVTXDText.Text = Mod.TX_CURRENT_DEFAULT.ToString();
            TX_PosOnlyCheck.IsChecked = true;

            SSD_VerticalCheck.IsChecked = false;
            SSD_DepthCheck.IsChecked = false;
            SSD_RFCheck.IsChecked = false;
            MissionStartCalendar.SelectedDate = DateTime.Today;
            MissionEndCalendar.SelectedDate = DateTime.Today.AddMonths(2);
            CDR_DaysText.Text = Mod.CDR_DAYS_DEFAULT.ToString();
            CDR_EnableCheckbox.IsChecked = true;
            CDR_DaysText.IsEnabled = true;
            PTLoopsText.Text = Mod.PT_LOOPS_DEFAULT.ToString();
            PTDaysText.Text = Mod.PT_DAYS_DEFAULT.ToString();
            HraEnableCheckbox.IsChecked = false;
            HraStatsEnableCheckBox.IsEnabled = false;
            HraCompressionTextBox.IsEnabled = false;
            UpdatePacketLoadStats();
            UpdateHRAStats();
            
            On_tagConfigChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Fills the two HRA labels from the tag's sample rate and the compression text. The rate
        /// is mapped by range to a measurement time in seconds. For example, Srate 10 falls in
        /// 7..16 and gives 0.64; with compression 100 the time per point is 64 s, shown as 01:04.
        /// An Srate of 0 or below gives 0 and so 00:00.
        /// </summary>
        private void UpdateHRAStats()
        {
            try
            {
                // Reads tag.basicConfig, the configuration read from the tag. With a null tag this
                // throws before either label changes.
                int srate = tag.basicConfig.Srate;
                double hrameastime = 0;
                int compressionvalue = 0;

                if (srate == 1)
                    hrameastime = 0.08d;
                else if (srate == 2)
                    hrameastime = 0.16d;
                else if ((srate >= 3) && (srate <= 6))
                    hrameastime = 0.32d;
                else if ((srate >= 7) && (srate <= 16))
                    hrameastime = 0.64d;
                else if ((srate >= 17) && (srate <= 32))
                    hrameastime = 1.28d;
                else if ((srate >= 33) && (srate <= 64))
                    hrameastime = 2.56d;
                else if ((srate >= 65) && (srate <= 128))
                    hrameastime = 5.00d;
                else if (srate >= 129)
                    hrameastime = 10.00d;
                else
                    hrameastime = 0;

                HraMeasurementRateText.Content = hrameastime.ToString("F2");

                // Text that does not parse leaves compression at 0, giving 00:00. The product is
                // cut to whole seconds, so 0.08 × 7 = 0.56 becomes 0.
                Int32.TryParse(HraCompressionTextBox.Text, out compressionvalue);
                TimeSpan value = new TimeSpan(0, 0, (int)(hrameastime * compressionvalue));

                HraTimePerPointText.Content = "";

                string minutes, seconds;             
                // Minutes and seconds are padded to two digits by hand, so 5 s shows as 05.
                if (value.Minutes >= 10)
                    minutes = value.Minutes.ToString();
                else
                    minutes = "0" + value.Minutes;

                if (value.Seconds >= 10)
                    seconds = value.Seconds.ToString();
                else
                    seconds = "0" + value.Seconds;

                HraTimePerPointText.Content = minutes + ":" + seconds;
            }
            catch(Exception e)
            {
                string message = e.Message;
            }
        }

        /// <summary>
        /// Estimates Argos packets per day from tag.userConfig. Total counts every enabled packet
        /// kind; priority leaves out sensor packets. For HRA statistics with a measurement time of
        /// 0.64 s and compression 100, 86400 / (0.64 × 100 × 24) = 56.25 packets go into both.
        /// Daily summaries add one each. Any exception, such as from a null tag, leaves both labels
        /// unchanged.
        /// </summary>
        public void UpdatePacketLoadStats()
        {
            // Refreshes the measurement-time label first, because the HRA term below parses its
            // value back from that label.
            UpdateHRAStats();
            try
            {
                double total = 0;
                double priority = 0;

                double hramt = 0;
                // An unparsable label leaves hramt at 0, which drops the HRA term.
                double.TryParse((string)HraMeasurementRateText.Content, out hramt);
                
                // TOTAL PACKETS SENT:
                if(tag.userConfig.TXMode.TxHraGstat && hramt>0)
                    total+=(24 * 60 * 60) / (hramt * tag.userConfig.HighResAccelCompression * 24);
                // Sensor packets count 86400 / Srate per day, using basicConfigUser rather than
                // the basicConfig that UpdateHRAStats reads.
                if(tag.userConfig.TXMode.TxSensor && tag.basicConfigUser.Srate>0)
                    total += (24 * 60 * 60) / tag.basicConfigUser.Srate;
                // Depth and activity histograms each add one packet per HistDuration seconds over
                // a day; a HistDuration of 14400 adds 6 each.
                if(tag.userConfig.TXMode.TxHistDepth)
                    total+=(24*60*60)/tag.userConfig.HistDuration;
                if (tag.userConfig.TXMode.TxHistActivity)
                    total += (24 * 60 * 60) / tag.userConfig.HistDuration;
                if (tag.userConfig.TXMode.TxDaily)
                    total++;
                
                // PRIORITY PACKETS SENT:
                if (tag.userConfig.TXMode.TxHraGstat && hramt > 0)
                    priority += (24 * 60 * 60) / (hramt * tag.userConfig.HighResAccelCompression * 24);
                if (tag.userConfig.TXMode.TxHistDepth)
                    priority += (24 * 60 * 60) / tag.userConfig.HistDuration;
                if (tag.userConfig.TXMode.TxHistActivity)
                    priority += (24 * 60 * 60) / tag.userConfig.HistDuration;
                if (tag.userConfig.TXMode.TxDaily)
                    priority++;                

                ArgosTotalLoadText.Content = total.ToString("F2");
                ArgosPriorityLoadText.Content = priority.ToString("F2");
            }
            catch (Exception)
            { }
        }

        #region UI changes

        /// <summary>
        /// Real-time tracking hides the dates, release options and PT panels and shows the
        /// transmission groups. The mission type is written only when a tag exists.
        /// </summary>
        private void CurrentRadio_Checked(object sender, RoutedEventArgs e)
        {
            MissionStartBox.Visibility = Visibility.Collapsed;
            MissionEndBox.Visibility = Visibility.Collapsed;
            ReleaseOptionsGroupBox.Visibility = Visibility.Collapsed;

            DatesBox.Visibility = Visibility.Hidden;
            DataTransmissionBox.Visibility = Visibility.Visible;
            DataPacketsBox.Visibility = Visibility.Visible;

            TransmitRequirementBox.Visibility = Visibility.Visible;
            TransmitSettingsBox.Visibility = Visibility.Visible;

            PTLoopsPanel.Visibility = Visibility.Collapsed;
            PTDaysPanel.Visibility = Visibility.Collapsed;
            On_tagConfigChanged(EventArgs.Empty);
            if (tag != null)
                tag.userConfig.MissionType = Mod.MissionTypes.RealTimeTracking;
        }
        /// <summary>
        /// Archival mode shows every group. A calendar display date in 1970 is replaced by
        /// tomorrow. The mission type is not changed in this handler.
        /// </summary>
        private void ArchivalRadio_Checked(object sender, RoutedEventArgs e)
        {
            DateTime date = MissionStartCalendar.DisplayDate;
            if (date.Year == 1970)//set to epoch
            {
                MissionStartCalendar.DisplayDate = date = DateTime.Now.AddDays(1);
                MissionStartCalendar.SelectedDate = date;
            }
            MissionStartBox.Visibility = Visibility.Visible;
            MissionEndBox.Visibility = Visibility.Visible;
            ReleaseOptionsGroupBox.Visibility = Visibility.Visible;

            DatesBox.Visibility = Visibility.Visible;
            DataTransmissionBox.Visibility = Visibility.Visible;
            DataPacketsBox.Visibility = Visibility.Visible;

            TransmitRequirementBox.Visibility = Visibility.Visible;
            TransmitSettingsBox.Visibility = Visibility.Visible;

            PTLoopsPanel.Visibility = Visibility.Visible;
            PTDaysPanel.Visibility = Visibility.Visible;

            On_tagConfigChanged(EventArgs.Empty);
        }
        private void ArchivalTrackingRadio_Checked(object sender, RoutedEventArgs e)
        {
            DateTime date = MissionStartCalendar.DisplayDate;
            if (date.Year == 1970)//set to epoch
            {
                // Sets a start of one day ago, in seconds from Packet.start in UTC, when the
                // calendar still shows the 1970 value, so a tracking mission starts right away.
                // Before the first Update (Defaults clicked) there is no tag yet.
                if (tag != null)
                    tag.userConfig.MissionStart = (long)((DateTime.Now.Subtract(new TimeSpan(1, 0, 0, 0)).ToUniversalTime() - Packet.start).TotalSeconds);
                MissionStartCalendar.DisplayDate = date = DateTime.Now.Subtract(new TimeSpan(1, 0, 0, 0));
                MissionStartCalendar.SelectedDate = date;
            }
 
            MissionStartBox.Visibility = Visibility.Visible;
            MissionEndBox.Visibility = Visibility.Visible;
            ReleaseOptionsGroupBox.Visibility = Visibility.Visible;

            DatesBox.Visibility = Visibility.Visible;
            DataTransmissionBox.Visibility = Visibility.Visible;
            DataPacketsBox.Visibility = Visibility.Visible;

            TransmitRequirementBox.Visibility = Visibility.Visible;
            TransmitSettingsBox.Visibility = Visibility.Visible;

            PTLoopsPanel.Visibility = Visibility.Visible;
            PTDaysPanel.Visibility = Visibility.Visible;

            if (tag != null)
                tag.userConfig.MissionType = Mod.MissionTypes.PSATWithRT;
            On_tagConfigChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Shelf mission hides the dates, release options and data transmission groups; groups not
        /// named here keep their visibility. With a tag present it sets archival mode with start 0,
        /// the same pair Update reads as a shelf mission.
        /// </summary>
        private void ShelfMissionRadio_Checked(object sender, RoutedEventArgs e)
        {
            MissionStartBox.Visibility = Visibility.Collapsed;
            MissionEndBox.Visibility = Visibility.Collapsed;
            ReleaseOptionsGroupBox.Visibility = Visibility.Collapsed;

            DatesBox.Visibility = Visibility.Collapsed;
            DataTransmissionBox.Visibility = Visibility.Collapsed;
            // Before the first Update there is no tag to set.
            if (tag != null)
            {
                tag.userConfig.MissionType = Mod.MissionTypes.Shelf;
                tag.userConfig.MissionStart = 0;
                tag.userConfig.TXMode.Archival = true;
            }
            On_tagConfigChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Test mission hides everything but the data transmission group and then resets to
        /// defaults. SetDefaults raises tagConfigChanged, so this handler does not raise it itself.
        /// </summary>
        private void TestMissionRadio_Checked(object sender, RoutedEventArgs e)
        {
            MissionStartBox.Visibility = Visibility.Collapsed;
            MissionEndBox.Visibility = Visibility.Collapsed;
            ReleaseOptionsGroupBox.Visibility = Visibility.Collapsed;

            DatesBox.Visibility = Visibility.Collapsed;
            DataTransmissionBox.Visibility = Visibility.Visible;

            DataPacketsBox.Visibility = Visibility.Collapsed;

            TransmitRequirementBox.Visibility = Visibility.Collapsed;
            TransmitSettingsBox.Visibility = Visibility.Collapsed;

            SetDefaults();
        }
        /// <summary>
        /// Shared handler for checkbox and text edits. The two overloads let XAML attach it to
        /// routed and TextChanged events alike.
        /// </summary>
        private void UI_Changed(object sender, RoutedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
            UpdateHRAStats();
            UpdatePacketLoadStats();
        }
        private void UI_Changed(object sender, TextChangedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
            UpdateHRAStats();
            UpdatePacketLoadStats();
        }
        /// <summary>
        /// Calendar changes only raise tagConfigChanged; this handler does not write the dates into
        /// tag.userConfig.
        /// </summary>
        private void MissionStartCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
        }
        private void MissionEndCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
        }
        private void ArgosIDList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Keeps ID0 to one character by marking key presses handled once it holds one.
        /// </summary>
        private void ID0_KeyDown(object sender, KeyEventArgs e)
        {
            if (ID0.Text.Length > 0)
                e.Handled = true;
        }
        /// <summary>
        /// Same limit at two characters. It reads the sender, so any box can share it.
        /// </summary>
        private void ID1_KeyDown(object sender, KeyEventArgs e)
        {
            if (((TextBox)sender).Text.Length > 1)
                e.Handled = true;
        }

        /// <summary>
        /// GotFocus bubbles, so this rebuilds the Argos list whenever focus lands in the group box
        /// or any control inside it. Radios added elsewhere then show up without a new tag update.
        /// </summary>
        private void GroupBox_GotFocus(object sender, RoutedEventArgs e)
        {
            updateArgosIDList(this, new EventArgs());
        }


        /// <summary>
        /// Parses the text as an unsigned 16-bit number and colors the box. The default is green
        /// even outside the recommended range, values outside MIN..MAX are red, values inside
        /// RMIN..RMAX light green, and the rest yellow. Empty, non-numeric or over-65535 text
        /// throws and turns the box red, with nothing stored. A null tag throws after the color is
        /// set, so the color stays.
        /// </summary>
        private void AVTXDText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort val = UInt16.Parse(AVTXDText.Text);
                if (val == Mod.TX_CURRENT_DEFAULT)
                    AVTXDText.Background = Brushes.Green;
                else if (val > Mod.TX_CURRENT_MAX || val < Mod.TX_CURRENT_MIN)
                    AVTXDText.Background = Brushes.Red;
                else if (val <= Mod.TX_CURRENT_RMAX && val >= Mod.TX_CURRENT_RMIN)
                    AVTXDText.Background = Brushes.LightGreen;
                else
                    AVTXDText.Background = Brushes.Yellow;

                tag.userConfig.AVTXd = val;
            }
            catch (Exception err)
            {
                if (err.Message == "Object reference not set to an instance of an object.")
                    return;
                else
                    AVTXDText.Background = Brushes.Red;
            }
        }



        /// <summary>
        /// Same checks and coloring as AVTXDText_TextChanged, against the PT_LOOPS limits, storing
        /// into PT_Loops.
        /// </summary>
        private void PTLoopsText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort val = UInt16.Parse(PTLoopsText.Text);
                if (val == Mod.PT_LOOPS_DEFAULT)
                    PTLoopsText.Background = Brushes.Green;
                else if (val > Mod.PT_LOOPS_MAX || val < Mod.PT_LOOPS_MIN)
                    PTLoopsText.Background = Brushes.Red;
                else if (val <= Mod.PT_LOOPS_RMAX && val >= Mod.PT_LOOPS_RMIN)
                    PTLoopsText.Background = Brushes.LightGreen;
                else
                    PTLoopsText.Background = Brushes.Yellow;

                tag.userConfig.PT_Loops = val;
            }
            catch (Exception err)
            {
                if (err.Message== "Object reference not set to an instance of an object.")
                    return;
                else
                    PTLoopsText.Background = Brushes.Red;
            }
        }
        /// <summary>
        /// Same checks against the PT_DAYS limits, storing into PT_Days.
        /// </summary>
        private void PTDaysText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort val = UInt16.Parse(PTDaysText.Text);
                if (val == Mod.PT_DAYS_DEFAULT)
                    PTDaysText.Background = Brushes.Green;
                else if (val > Mod.PT_DAYS_MAX || val < Mod.PT_DAYS_MIN)
                    PTDaysText.Background = Brushes.Red;
                else if (val <= Mod.PT_DAYS_RMAX && val >= Mod.PT_DAYS_RMIN)
                    PTDaysText.Background = Brushes.LightGreen;
                else
                    PTDaysText.Background = Brushes.Yellow;

                tag.userConfig.PT_Days = val;
            }
            catch (Exception err)
            {
                if (err.Message== "Object reference not set to an instance of an object.")
                    return;
                else
                    PTDaysText.Background = Brushes.Red;
            }
        }
        /// <summary>
        /// Same checks against the CDR_DAYS limits, storing into CDRDays; a 0 here is what Update
        /// reads as CDR off.
        /// </summary>
        private void CDR_DaysText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort val = UInt16.Parse(CDR_DaysText.Text);
                if (val == Mod.CDR_DAYS_DEFAULT)
                    CDR_DaysText.Background = Brushes.Green;
                else if (val > Mod.CDR_DAYS_MAX || val < Mod.CDR_DAYS_MIN)
                    CDR_DaysText.Background = Brushes.Red;
                else if (val <= Mod.CDR_DAYS_RMAX && val >= Mod.CDR_DAYS_RMIN)
                    CDR_DaysText.Background = Brushes.LightGreen;
                else
                    CDR_DaysText.Background = Brushes.Yellow;

                tag.userConfig.CDRDays = val;
            }
            catch (Exception err)
            {
                if (err.Message == "Object reference not set to an instance of an object.")
                    return;
                else
                    CDR_DaysText.Background = Brushes.Red;
            }
        }
        
        /// <summary>
        /// Same checks against the TX_DAYS limits, storing into TXDays.
        /// </summary>
        private void TX_DaysText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort val = UInt16.Parse(TX_DaysText.Text);
                if (val == Mod.TX_DAYS_DEFAULT)
                    TX_DaysText.Background = Brushes.Green;
                else if (val > Mod.TX_DAYS_MAX || val < Mod.TX_DAYS_MIN)
                    TX_DaysText.Background = Brushes.Red;
                else if (val <= Mod.TX_DAYS_RMAX && val >= Mod.TX_DAYS_RMIN)
                    TX_DaysText.Background = Brushes.LightGreen;
                else
                    TX_DaysText.Background = Brushes.Yellow;

                tag.userConfig.TXDays = val;
            }
            catch (Exception err)
            {
                if (err.Message== "Object reference not set to an instance of an object.")
                    return;
                else
                    TX_DaysText.Background = Brushes.Red;
            }
        }

        /// <summary>
        /// Same checks against the TX_REP limits, storing into ATXrep.
        /// </summary>
        private void ATXREPText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort val = UInt16.Parse(ATXREPText.Text);
                if (val == Mod.TX_REP_DEFAULT)
                    ATXREPText.Background = Brushes.Green;
                else if (val > Mod.TX_REP_MAX || val < Mod.TX_REP_MIN)
                    ATXREPText.Background = Brushes.Red;
                else if (val <= Mod.TX_REP_RMAX && val >= Mod.TX_REP_RMIN)
                    ATXREPText.Background = Brushes.LightGreen;
                else
                    ATXREPText.Background = Brushes.Yellow;

                tag.userConfig.ATXrep = val;
            }
            catch (Exception err)
            {
                if (err.Message== "Object reference not set to an instance of an object.")
                    return;
                else
                    ATXREPText.Background = Brushes.Red;
            }
        }

        /// <summary>
        /// Bound to Click, which user activation raises but setting IsChecked from code does not.
        /// Unchecking writes "0" into the day count, which its TextChanged handler stores as CDR
        /// off. Checking only re-enables the box, which keeps its current text until edited.
        /// </summary>
        private void CDR_EnableCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if (CDR_EnableCheckbox.IsChecked.Value == false)
            {
                CDR_DaysText.Text = "0";
                CDR_DaysText.IsEnabled = false;
                CDR_EnableCheckbox.IsChecked = false;
            }
            else
            {
                CDR_DaysText.IsEnabled = true;
                CDR_EnableCheckbox.IsChecked = true;
            }
        }

        /// <summary>
        /// Enabling sets only the HRA_ON bit and unlocks the dependent controls; the store bit
        /// keeps its value. Disabling unchecks and locks the dependents and clears both bits.
        /// </summary>
        private void HraEnableCheckbox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox check = sender as CheckBox;
            if (check.IsChecked.Value)
            {
                HraStoreEnableCheckbox.IsEnabled = true;
                HraStatsEnableCheckBox.IsEnabled = true;
                HraCompressionTextBox.IsEnabled = true;
                tag.userConfig.HighResAccelControl |= Mod.HRA_ON;
            }
            else
            {
                HraStoreEnableCheckbox.IsChecked = false;
                HraStoreEnableCheckbox.IsEnabled = false;
                HraStatsEnableCheckBox.IsEnabled = false;
                HraStatsEnableCheckBox.IsChecked = false;
                HraCompressionTextBox.IsEnabled = false;
                // OR then XOR clears a bit whatever its state. For a bit of 1 and a control of 3,
                // 3 | 1 = 3 and 3 ^ 1 = 2.
                tag.userConfig.HighResAccelControl |= Mod.HRA_ON;
                tag.userConfig.HighResAccelControl ^= Mod.HRA_ON;
                tag.userConfig.HighResAccelControl |= Mod.HRA_STORE;
                tag.userConfig.HighResAccelControl ^= Mod.HRA_STORE;
                // Turning the acceleration feature off also drops its statistics packet, so the
                // load estimate stops counting it; the byte form is rebuilt to match.
                tag.userConfig.TXMode.TxHraGstat = false;
                tag.userConfig.TxMode = Mod.DataTxModeToByte(tag.userConfig.TXMode);
            }
        }

        /// <summary>
        /// Sets or clears only the HRA_STORE bit, clearing with the same OR then XOR pattern.
        /// </summary>
        private void HraStoreEnableCheckbox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox check = sender as CheckBox;
            if (check.IsChecked.Value)
            {
                tag.userConfig.HighResAccelControl |= Mod.HRA_STORE;
            }
            else
            {
                tag.userConfig.HighResAccelControl |= Mod.HRA_STORE;
                tag.userConfig.HighResAccelControl ^= (Mod.HRA_STORE);
            }
        }


        /// <summary>
        /// Keeps the TXMode flag and its byte form TxMode in step, then refreshes the load
        /// estimate, which counts HRA statistics only while the flag is set.
        /// </summary>
        private void HraStatsEnableCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox check = sender as CheckBox;
            if (check.IsChecked.Value)
            {
                tag.userConfig.TXMode.TxHraGstat = true;
                tag.userConfig.TxMode = Mod.DataTxModeToByte(tag.userConfig.TXMode);
            }
            else
            {
                tag.userConfig.TXMode.TxHraGstat = false;
                tag.userConfig.TxMode = Mod.DataTxModeToByte(tag.userConfig.TXMode);
            }

            UpdatePacketLoadStats();
        }

        /// <summary>
        /// Accepts compressions from 1 to 500. Anything else, including unparsable text read as 0,
        /// turns the box red and leaves userConfig unchanged. The time-per-point label reads the
        /// text box, so it follows even a rejected value, while the load estimate uses the last
        /// accepted one. A null tag is caught after coloring, and both refreshes are skipped.
        /// </summary>
        private void HraCompressionTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            try
            {
                UInt16 val=0;
                UInt16.TryParse(textBox.Text,out val);
                if (val >= 1 && val <= 500)
                {
                    textBox.Background = Brushes.Green;
                    tag.userConfig.HighResAccelCompression = val;
                }
                else
                    textBox.Background = Brushes.Red;

                UpdateHRAStats();
                UpdatePacketLoadStats();
            }
            catch
            {
            }
         }

        #endregion
    }
}
