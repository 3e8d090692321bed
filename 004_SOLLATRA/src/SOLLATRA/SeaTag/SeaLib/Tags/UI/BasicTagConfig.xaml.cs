/*
 * Fills the basic tag settings tab from a Tag's basicConfig and estimates how long the tag can log
 * at the chosen sample rate. UpdateSafe stores the tag and queues Update on the UI thread. Update
 * works out the free log memory for the tag's model and the packet sizes, keeps them in fields,
 * and hands them to UpdateSrate. UpdateSrate splits the stored rate into hours, minutes and
 * seconds and shows days or years of logging. Later edits to those boxes go through SrateChanged
 * to UpdateMaxLogDays, which reads the same fields, so Update must have run first. Dock state
 * changes to DetectTag, Disconnected or Sleep clear the tab. User edits raise tagConfigChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SOLLATRA.SeaTag.SeaLib.Docks;

namespace SOLLATRA.SeaTag.SeaLib.Tags.UI
{
    /// <summary>
    /// Interaction logic for BasicTagConfig.xaml
    /// </summary>
    public partial class BasicTagConfig : UserControl
    {
        //Delegates
        public delegate void UpdateTagConfig(object sender, EventArgs e);
        /// <summary>
        /// Kept as a typed delegate so Dispatcher.BeginInvoke can queue Update on the UI thread.
        /// </summary>
        private UpdateTagConfig UpdateHandler;
        /// <summary>
        /// Signature matches CheckClear(object, opStateChangedEventArgs) so it can be queued
        /// through the dispatcher.
        /// </summary>
        private delegate void UpdateStatus(object sender, SOLLATRA.SeaTag.SeaLib.Docks.opStateChangedEventArgs e);
        private UpdateStatus UpdateStatusHandler;

        //Variables
        private int logTotal;
        /// <summary>
        /// Set by Update and read by UpdateMaxLogDays and UpdateSrate; zero until the first Update,
        /// which makes the daily-packet divisions throw and the label go empty.
        /// </summary>
        private int dailyPacketSize;
        private int sensorPacketSize;
        /// <summary>
        /// Log space left after the model's reservation. For GEO-type models, with LogTotal 100000,
        /// DailyPacketSize 32 and ExpectedPacketCount 365, it is 100000 - 11680 = 88320.
        /// </summary>
        private int freeMem;

        //Tag
        Tag tag;


        //Constructor
        public BasicTagConfig()
        {
            UpdateStatusHandler = new UpdateStatus(CheckClear);
            UpdateHandler = new UpdateTagConfig(this.Update);
            InitializeComponent();
        }
        

        /// <summary>
        /// BeginInvoke queues CheckClear on this control's dispatcher and returns without waiting;
        /// e must be opStateChangedEventArgs to fit the delegate's signature.
        /// </summary>
        public void UpdateStatusSafe(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, UpdateStatusHandler, this, e);
        }

        public void CheckClear(object sender, opStateChangedEventArgs e)
        {
            CheckClear(e.newState);            
        }

        public void CheckClear(DockControl.OperationState opState)
        {
            //Need to clear if a new tag is about to be detected or if a tag has been removed.
            if (opState == DockControl.OperationState.DetectTag ||
                opState == DockControl.OperationState.Disconnected ||
                opState == DockControl.OperationState.Sleep)
            {
                // Only these three states blank the tab; every other state leaves the shown values
                // in place.
                Clear();               
            }
        }
 
        //Delegate for changing tag configuration
        public event EventHandler<EventArgs> tagConfigChanged;
        
        //Fires when the tag configuation changes
        protected virtual void On_tagConfigChanged(EventArgs e)
        {
            if (tagConfigChanged != null)
                tagConfigChanged(this, e);
        }

        //Clears the information in the Basic Tag Config tab
        private void Clear()
        {
            UID.Text = "";
            MaxLogDays.Content = "";
            DPOnlyCheckBox.IsChecked = false;

            // SrateChanged is detached while the boxes are blanked so that clearing neither
            // recomputes MaxLogDays nor raises tagConfigChanged; it is attached again afterwards.
            SrateHours.TextChanged -= SrateChanged;
            SrateMins.TextChanged  -= SrateChanged;
            SrateSeconds.TextChanged -= SrateChanged;

            SrateHours.Text = "";
            SrateMins.Text = "";
            SrateSeconds.Text = "";

            SrateHours.TextChanged += SrateChanged;
            SrateMins.TextChanged  += SrateChanged;
            SrateSeconds.TextChanged += SrateChanged;
        }

        //Invokes safe update of this tab
        public void UpdateSafe(object sender, EventArgs e)
        {
            // sender becomes null if it is not a Tag. Update reads this field when it runs, so
            // when several updates are queued, each one uses the last sender stored.
            tag = sender as Tag;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, UpdateHandler, sender,e);
        }

        //Update is called when the program notifies this tab
        private void Update(object sender, EventArgs e)
        {
            Tag.BasicConfig basicConfig = tag.basicConfig;
        
            //these values are needed to calculate the max days 
            logTotal = basicConfig.LogTotal;
            dailyPacketSize = basicConfig.DailyPacketSize;
            sensorPacketSize = basicConfig.SensorPacketSize;



            //Set-up the visibility of elements
            BatteryStack.Visibility = System.Windows.Visibility.Hidden;
            // Resets the defaults each time, because a previous tag of another model may have
            // hidden or disabled these controls.
            SensorSamleGroup.Visibility = System.Windows.Visibility.Visible;
            DPOnlyCheckBox.IsEnabled = true;

            switch (tag._Model)
            {
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.GEO:
                    // GEO, GEO_B and SGEO reserve DailyPacketSize * ExpectedPacketCount; the other
                    // models subtract ExpectedPacketCount alone, e.g. 100000 - 365 = 99635.
                    freeMem = logTotal - (basicConfig.DailyPacketSize * basicConfig.ExpectedPacketCount);
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.GEO_B:
                    freeMem = logTotal - (basicConfig.DailyPacketSize * basicConfig.ExpectedPacketCount);
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SGEO:
                    freeMem = logTotal - (basicConfig.DailyPacketSize * basicConfig.ExpectedPacketCount);
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD:
                    freeMem = logTotal - (basicConfig.ExpectedPacketCount);
                    BatteryStack.Visibility = System.Windows.Visibility.Visible;
                    // These models need the tag to be a Mod; the cast throws otherwise. The combo
                    // box shows the battery type matching tagConfig.CESR.
                    UpdateBatterySelection(((Mod)tag).tagConfig.CESR);
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_B:
                    freeMem = logTotal - (basicConfig.ExpectedPacketCount);
                    BatteryStack.Visibility = System.Windows.Visibility.Visible;
                    UpdateBatterySelection(((Mod)tag).tagConfig.CESR);
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_C:
                    freeMem = logTotal - (basicConfig.ExpectedPacketCount);
                    BatteryStack.Visibility = System.Windows.Visibility.Visible;
                    UpdateBatterySelection(((Mod)tag).tagConfig.CESR);
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SGEO2:
                    freeMem = logTotal - (basicConfig.ExpectedPacketCount);
                    // The sample rate boxes are disabled here, but UpdateSrate at the end of
                    // Update enables them again whenever Srate is not zero.
                    SrateHours.IsEnabled = false;
                    SrateMins.IsEnabled = false;
                    SrateSeconds.IsEnabled = false;
                    DPOnlyCheckBox.IsChecked = true;
                    DPOnlyCheckBox.IsEnabled = false;
                    SensorSamleGroup.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SGEO2B:
                    freeMem = logTotal - (basicConfig.ExpectedPacketCount);
                    SrateHours.IsEnabled = false;
                    SrateMins.IsEnabled = false;
                    SrateSeconds.IsEnabled = false;
                    DPOnlyCheckBox.IsChecked = true;
                    DPOnlyCheckBox.IsEnabled = false;
                    SensorSamleGroup.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.MOD_PERC1:
                    freeMem = logTotal - (basicConfig.ExpectedPacketCount);
                    // MOD_PERC1 keeps the battery controls hidden, yet still sets the combo box
                    // selection from CESR.
                    BatteryStack.Visibility = System.Windows.Visibility.Hidden;
                    UpdateBatterySelection(((Mod)tag).tagConfig.CESR);
                    SrateHours.IsEnabled = false;
                    SrateMins.IsEnabled = false;
                    SrateSeconds.IsEnabled = false;
                    DPOnlyCheckBox.IsChecked = true;
                    DPOnlyCheckBox.IsEnabled = false;
                    SensorSamleGroup.Visibility = System.Windows.Visibility.Hidden;
                    break;
                default:
                    freeMem = logTotal - (basicConfig.ExpectedPacketCount);
                    break;
            }        


            //update the fields
            UID.Text = basicConfig.UID.ToString();


            // Writing the rate boxes raises SrateChanged for each box whose text changes, while it
            // is attached, so tagConfigChanged is raised during this fill too.
            UpdateSrate(basicConfig.Srate, logTotal, basicConfig.DailyPacketSize, basicConfig.SensorPacketSize);


        }

        /// <summary>
        /// Recomputes the MaxLogDays label from the three rate boxes and the sizes stored by
        /// Update. The model is read from IOConnections.dockController.tag, not from the tag field,
        /// and any exception, including a missing controller tag, only empties the label.
        /// </summary>
        public void UpdateMaxLogDays()
        {
            int rate;
            int mins = 0;
            int hours = 0;
            int seconds = 0;
            int packetCount=0;
            double years=0;

            //get the unit time components to use for calculating LogTime
            int.TryParse(SrateHours.Text, out hours);
            // A failed parse leaves 0, so empty or non-numeric boxes count as zero.
            int.TryParse(SrateMins.Text, out mins);
            int.TryParse(SrateSeconds.Text, out seconds);

            // Seconds between samples, e.g. 1 h 30 min 15 s gives 15 + 1800 + 3600 = 5415.
            rate = seconds + (mins * 60) + (hours * 3600);

            //Check for daily packets only.
            if (mins == 0 && hours == 0 && seconds == 0)
            {
                try
                {
                    switch (IOConnections.dockController.tag._Model)
                    {
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD:
                            // For SMOD models freeMem itself is taken as the day count; the other
                            // models divide it by the daily packet size.
                            packetCount = freeMem;
                            break;
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_B:
                            packetCount = freeMem;
                            break;
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_C:
                            packetCount = freeMem;
                            break;
                        default:
                            // E.g. freeMem 88320 / 32 = 2760 days; 2760 / 365.0 = 7.56, so the
                            // label reads "7.56 years".
                            packetCount = freeMem / dailyPacketSize;
                            break;
                    }
                    //Calculate the numbers of years if greater then 365 days
                    years = packetCount / 365.0;

                    //Check for full year and is so display it like a full year
                    if (years >= 1)
                        MaxLogDays.Content = years.ToString("F2") + " years";
                    else
                        MaxLogDays.Content = packetCount.ToString() + " days";
                }
                catch
                {
                    MaxLogDays.Content = "";
                }
            }
            else //Calculate the Log Time by adding the daily packet to the sample packets.
            {
                try
                {
                    switch (IOConnections.dockController.tag._Model)
                    {
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD:
                            // 86400 / rate is the whole number of samples per day, e.g. rate 900
                            // gives 96; a rate above 86400 gives 0, and the division throws, which
                            // empties the label. With freeMem 99635 this yields 1037 days.
                            packetCount = freeMem / (86400 / rate);
                            // A tag that is not a Mod gives null here, and the exception that
                            // follows is caught below.
                            Mod mod = IOConnections.dockController.tag as Mod;
                            if ((mod.userConfig.HighResAccelControl & Mod.HRA_ON) == Mod.HRA_ON && (mod.userConfig.HighResAccelControl & Mod.HRA_STORE) == Mod.HRA_STORE)
                            {
                                // With both the HRA_ON and the HRA_STORE flags set, the day
                                // estimate is cut to a seventh, e.g. 1037 becomes 148.
                                packetCount /= 7;
                            }
                            break;
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_B:
                            packetCount = freeMem / (86400 / rate);
                            Mod mod_b = IOConnections.dockController.tag as Mod;
                            if ((mod_b.userConfig.HighResAccelControl & Mod.HRA_ON) == Mod.HRA_ON && (mod_b.userConfig.HighResAccelControl & Mod.HRA_STORE) == Mod.HRA_STORE)
                            {
                                packetCount /= 7;
                            }
                            break;
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_C:
                        packetCount = freeMem / (86400 / rate);
                        Mod mod_c = IOConnections.dockController.tag as Mod;
                        if ((mod_c.userConfig.HighResAccelControl & Mod.HRA_ON) == Mod.HRA_ON && (mod_c.userConfig.HighResAccelControl & Mod.HRA_STORE) == Mod.HRA_STORE)
                        {
                            packetCount /= 7;
                        }
                        break;
                    default:
                            // Bytes per day are one daily packet plus one sensor packet per
                            // sample, e.g. 32 + 8 * 96 = 800, so freeMem 88320 gives 110 days.
                            packetCount = freeMem / ((dailyPacketSize) + (sensorPacketSize * (86400 / rate)));
                            break;
                    }

                    //Calculate the numbers of years if greater then 365 days
                    years = packetCount / 365.0;

                    //Check for full year and is so display it like a full year
                    if (years >= 1)
                        MaxLogDays.Content = years.ToString("F2") + " years";
                    else
                        MaxLogDays.Content = packetCount.ToString() + " days";
                }
                catch
                {
                    MaxLogDays.Content = "";
                }
            }


        }
        //Updates the sample rate gui component
        private void UpdateSrate(int srate, int logTotal, int dpSize,int spSize)
        {
            // Shows a stored sample rate in the three boxes and sets MaxLogDays with the same
            // formulas as UpdateMaxLogDays, using srate instead of the box values.
            int tempSrate = srate;           
            int packets = 0;
            double years = 0;

            //Set a default color in case it was orange.
            SrateMins.Background = Brushes.White;

            //Check for Daily Packets Only.
            if (tempSrate == 0) 
            {            
                //days are divides these days by the daily packet size and display it's a whole number
                SrateHours.IsEnabled = false;
                SrateMins.IsEnabled = false;
                SrateSeconds.IsEnabled = false;
                // Writing "0" can fire SrateChanged, but the label computed below replaces
                // whatever that handler showed.
                SrateMins.Text = "0";
                SrateHours.Text = "0";
                SrateSeconds.Text = "0";
                DPOnlyCheckBox.IsChecked = true;
                // In this branch an exception is swallowed and the label keeps its previous text,
                // unlike the other branch, which empties it.
                try
                {
                    switch (IOConnections.dockController.tag._Model)
                    {
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD:
                            packets = freeMem;
                            break;
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_B:
                            packets = freeMem;
                            break;
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_C:
                            packets = freeMem;
                            break;
                        default:
                            packets = freeMem / dailyPacketSize;
                            break;
                    }
                    //Calculate the numbers of years if greater then 365 days
                    years = packets / 365.0;

                    //Check for full year and is so display it like a full year
                    if (years >= 1)
                        MaxLogDays.Content = years.ToString("F2") + " years";
                    else
                        MaxLogDays.Content = packets.ToString() + " days"; 
                }
                catch { //nothing to do in here
                }
            }
            else if(tempSrate != 0) //Calculate the Log Time by adding the daily packet to the sample packets.
            {
                //Get Each unit time so we can display it back to the user.
                int mins = 0;
                int hours = 0;
                int seconds = 0;
                int convert = tempSrate;

                // Splits srate into parts, e.g. 5415 gives mins (1815 / 60) = 30, hours 1, and
                // 5415 - 3600 - 1800 = 15 seconds left over.
                mins = ((convert % 3600) / 60);
                hours = (convert / 3600);
                convert -= hours * 3600;
                convert -= mins * 60;
                if (convert > 0)
                {
                    seconds = convert;
                }

                DPOnlyCheckBox.IsChecked = false;
                SrateHours.IsEnabled = true;
                SrateMins.IsEnabled = true;
                SrateSeconds.IsEnabled = true;

                // Each assignment can trigger UpdateMaxLogDays with the boxes only partly written;
                // MaxLogDays set after the switch replaces those interim results.
                SrateHours.Text = hours.ToString();
                SrateMins.Text = mins.ToString();
                SrateSeconds.Text = seconds.ToString();

                try
                {
                switch (IOConnections.dockController.tag._Model)
                {
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD:
                        // As in UpdateMaxLogDays, a rate above 86400 gives 0 samples per day and the
                        // division throws, which the catch below turns into an empty label.
                        packets = freeMem / (86400 / srate);
                        Mod mod = IOConnections.dockController.tag as Mod;
                        // Same test and divisor as UpdateMaxLogDays: bits 0 and 1 both set divide
                        // the day count by 7.
                        if ((mod.userConfig.HighResAccelControl & Mod.HRA_ON) == Mod.HRA_ON && (mod.userConfig.HighResAccelControl & Mod.HRA_STORE) == Mod.HRA_STORE)
                        {
                            packets /= 7;
                        }
                        break;
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_B:
                        packets = freeMem / (86400 / srate);
                        Mod mod_b = IOConnections.dockController.tag as Mod;
                        if ((mod_b.userConfig.HighResAccelControl & Mod.HRA_ON) == Mod.HRA_ON && (mod_b.userConfig.HighResAccelControl & Mod.HRA_STORE) == Mod.HRA_STORE)
                        {
                            packets /= 7;
                        }
                        break;
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_C:
                        packets = freeMem / (86400 / srate);
                        Mod mod_c = IOConnections.dockController.tag as Mod;
                        if ((mod_c.userConfig.HighResAccelControl & Mod.HRA_ON) == Mod.HRA_ON && (mod_c.userConfig.HighResAccelControl & Mod.HRA_STORE) == Mod.HRA_STORE)
                        {
                            packets /= 7;
                        }
                        break;
                    default:
                        // Same formula as UpdateMaxLogDays, so the label matches what later edits
                        // of the boxes would show for this rate.
                        packets = freeMem / ((dailyPacketSize) + (sensorPacketSize * (86400 / srate)));
                        break;
                }

                //Calculate the numbers of years if greater then 365 days
                years = packets / 365.0;

                //Check for full year and is so display it like a full year
                if (years >= 1)
                    MaxLogDays.Content = years.ToString("F2") + " years";
                else
                    MaxLogDays.Content = packets.ToString() + " days"; 
                }
                catch
                {
                    MaxLogDays.Content = "";
                }
            }
                   
        }



        //Event handlers

        private void ConfigField_LostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Leaving a config field reports a change even when its value stayed the same.
            On_tagConfigChanged(EventArgs.Empty);
        }
        
        private void DPOnlyCheckBox_Click(object sender, RoutedEventArgs e)
        {
            //Disable the fields if daily packets only is checked
            if (DPOnlyCheckBox.IsChecked.Value)
            {
                // Writing the zeros fires SrateChanged for the boxes that change, so MaxLogDays
                // switches to the daily-packets-only estimate before the explicit event below.
                SrateHours.Text = "0";
                SrateMins.Text = "0";
                SrateSeconds.Text = "0";
                SrateMins.IsEnabled = false;
                SrateHours.IsEnabled = false;
                SrateSeconds.IsEnabled = false;
                On_tagConfigChanged(EventArgs.Empty);
            }
            else
            {
                // Unchecking only enables the boxes; they still hold 0 and no event is raised
                // until the user edits them.
                SrateHours.IsEnabled = true;
                SrateMins.IsEnabled = true;
                SrateSeconds.IsEnabled = true;
            }
        }

        //Monitor changes to the sample rate text boxes as they arive
        private void SrateChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every text change, so the estimate follows each keystroke, and listeners are
            // told each time.
            UpdateMaxLogDays();
            On_tagConfigChanged(EventArgs.Empty);
        }

        //fires when a UI element changes
        private void UI_Changed(object sender, EventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
        }

        private void CESRComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Uses the tag stored by UpdateSafe; if it is null or not a Mod, the exception is
                // swallowed and nothing is assigned.
                Mod.ModConfig config = ((Mod)tag).userConfig;
                // Each index sets a fixed CESR and AVTXe pair. The handler also runs when
                // UpdateBatterySelection changes the index, so a CESR missing from the table, such
                // as 250, selects index 3 and is assigned 389 here.
                switch (CESRComboBox.SelectedIndex)
                {
                    case 0: //TS10
                        config.CESR = 400;
                        config.AVTXe = 3300;
                        break;
                    case 1: //TS4
                        config.CESR = 200;
                        config.AVTXe = 3300;
                        break;
                    case 2: //TS20
                        config.CESR = 395;
                        config.AVTXe = 3150;
                        break;
                    case 3: //TS1
                        config.CESR = 389;
                        config.AVTXe = 3150;
                        break;
                }                  
            }
            catch  //nothing to do in here
            { }
        }

        /// <summary>
        /// Maps CESR to a combo box index, the reverse of CESRComboBox_SelectionChanged: 400 gives
        /// 0, 200 gives 1, and 395 gives 2.
        /// </summary>
        private void UpdateBatterySelection(int CESR)
        {
            switch(CESR)
            {
                case 200:
                    CESRComboBox.SelectedIndex = 1;
                    break;
                case 400:
                    CESRComboBox.SelectedIndex = 0;
                    break;
                case 395:
                    CESRComboBox.SelectedIndex = 2;
                    break;
                // Any other value selects index 3 and makes that item visible so the selection can
                // be seen.
                default:
                    CESRComboBox.SelectedIndex = 3;
                    ((ComboBoxItem)CESRComboBox.Items[3]).Visibility = System.Windows.Visibility.Visible;
                    break;
            }          
        }
      
    }
}
