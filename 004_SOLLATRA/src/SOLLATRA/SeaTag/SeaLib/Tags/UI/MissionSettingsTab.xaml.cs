/*
 * Shows a tag's mission settings, fills them from a loaded tag's configuration and writes the
 * user's edits back into that tag's userConfig. UpdateSafe stores the sender as the current tag
 * and queues Update on the dispatcher. Update picks UpdateMod or UpdateGeo2 by model; these set
 * which panels show, copy tagConfig values into the controls and select the tag's Argos ID. The
 * radio, text box and checkbox handlers write to tag.userConfig and raise tagConfigChanged through
 * On_tagConfigChanged, which stays silent while autoUIUpdate is true, so filling controls from a
 * tag is not reported as a user edit. Most handlers read tag without a null check, so they rely on
 * UpdateSafe having set a Mod first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static SOLLATRA.SeaTag.SeaLib.Tags.Tag;
using System.Windows.Threading;

namespace SOLLATRA.SeaTag.SeaLib.Tags.UI
{
    /// <summary>
    /// Interaction logic for MissionSettingsTab.xaml
    /// </summary>
    public partial class MissionSettingsTab : UserControl
    {
        /// <summary>
        /// Delegate type that lets Update be handed to Dispatcher.BeginInvoke with its single
        /// EventArgs argument.
        /// </summary>
        public delegate void UpdateConfig(EventArgs e);
        /// <summary>
        /// Built once in the constructor and reused by every UpdateSafe call.
        /// </summary>
        private UpdateConfig UpdateHandler;

        /// <summary>
        /// Built once in the constructor so updateArgosIDListSafe can queue updateArgosIDList on
        /// the dispatcher.
        /// </summary>
        private EventHandler UpdateArgosIDListHandler;

        /// <summary>
        /// Raised with this control as sender when the user changes a setting; On_tagConfigChanged
        /// holds it back during programmatic updates.
        /// </summary>
        public event EventHandler tagConfigChanged;
        /// <summary>
        /// The tag being shown and edited. Only UpdateSafe sets it, through an "as Mod" cast, so a
        /// sender that is not a Mod leaves it null. It is also null until the first UpdateSafe
        /// call.
        /// </summary>
        private Mod tag = null;

        /// <summary>
        /// True while code fills the controls. On_tagConfigChanged drops events while it is set,
        /// and the archival radio handlers then keep the loaded end date instead of resetting it.
        /// </summary>
        private bool autoUIUpdate;

        public MissionSettingsTab()
        {
            // Controls exist only after InitializeComponent, so every control access below must
            // come after it.
            InitializeComponent();
            // Archival is the mission type checked before any tag is loaded.
            ArchivalRadio.IsChecked = true;

            UpdateHandler = new UpdateConfig(Update);
            UpdateArgosIDListHandler = new EventHandler(updateArgosIDList);
            // Fills the Argos ID list once at construction. updateArgosIDList clears autoUIUpdate
            // itself when it finishes.
            updateArgosIDList(this, new EventArgs());
            autoUIUpdate = false;
        }

        /// <summary>
        /// Empty handler; loading the control does no work of its own.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// May be called from any thread. It queues updateArgosIDList at Normal priority on this
        /// control's dispatcher, passing this as sender and the caller's e unchanged.
        /// </summary>
        public void updateArgosIDListSafe(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                   UpdateArgosIDListHandler, this, e);
        }

        /// <summary>
        /// Rebuilds the Argos ID drop-down from ArgosConfig.data.Radios, keeping the previous
        /// selection and green marks through RestoreArgosIDs.
        /// </summary>
        public void updateArgosIDList(object sender, EventArgs e)
        {
            // Suppresses tagConfigChanged while the list is rebuilt. Clearing Items and restoring
            // the selection both raise SelectionChanged.
            autoUIUpdate = true;
            // The selected entry, not its index, is remembered, so the rebuilt list selects the
            // same ID, keeps it when it is not among the radios (an ID appended by Update), and
            // keeps the green mark Update gave the tag's ID.
            ComboBoxItem msel = ArgosIDList.SelectedItem as ComboBoxItem;
            // The old items are copied before Clear, so RestoreArgosIDs can still match them by
            // text and read their backgrounds after they are removed from the list.
            ComboBoxItem[] old = new ComboBoxItem[ArgosIDList.Items.Count];
            ArgosIDList.Items.CopyTo(old, 0);
            ArgosIDList.Items.Clear();
            // Index 0 is always the "Don't transmit" entry. UpdateMod and UpdateGeo2 select index
            // 0 when the tag's Argos_ID is "0".
            ComboBoxItem cbi = new ComboBoxItem();
            cbi.Content = "Don't transmit";
            ArgosIDList.Items.Add(cbi);
            foreach (Transmitter temp in ArgosConfig.data.Radios)
            {
                // Only radios whose Hex_ID has exactly seven characters are listed. For example,
                // an ID of "1a2b3c4" is added as "1A2B3C4", and a six-character ID is skipped.
                if (temp.Hex_ID.Length == 7)
                {
                    if (temp.Hex_ID != "0")
                    {
                        cbi = new ComboBoxItem();
                        // Upper-cased so it matches the upper-cased Argos_ID that UpdateMod and
                        // UpdateGeo2 compare against.
                        cbi.Content = temp.Hex_ID.ToUpper();
                        ArgosIDList.Items.Add(cbi);
                    }
                }
            }
            // Restoring the selection runs while autoUIUpdate is still true, so the
            // SelectionChanged it causes raises no tagConfigChanged.
            RestoreArgosIDs(ArgosIDList, old, msel);
            autoUIUpdate = false;
        }

        /// <summary>
        /// After an Argos ID list is rebuilt, selects the entry with the ID that was selected
        /// (appending it if the rebuild left it out) and keeps the green mark of the entries that
        /// had it. Both mission tabs rebuild their lists with it.
        /// </summary>
        internal static void RestoreArgosIDs(ComboBox list, ComboBoxItem[] old, ComboBoxItem selected)
        {
            // Each old entry is looked up among the new items by the text of its Content. If
            // several new items match, the last one found is used.
            foreach (ComboBoxItem o in old)
            {
                ComboBoxItem n = null;
                foreach (ComboBoxItem c in list.Items)
                    if (c.Content.ToString() == o.Content.ToString())
                        n = c;
                // Only the previously selected entry is carried over when the rebuild dropped it.
                // Other missing old entries are discarded.
                if (n == null && o == selected)
                    list.Items.Add(n = o);
                // The background is compared by reference with the shared Brushes.Green instance,
                // so only items colored with Brushes.Green keep their mark.
                if (n != null && o.Background == Brushes.Green)
                    n.Background = Brushes.Green;
                // When nothing was selected before, selected is null, no old item equals it, and
                // the rebuilt list is left with no selection.
                if (o == selected)
                    list.SelectedItem = n;
            }
        }

        /// <summary>
        /// Forwards to tagConfigChanged only when there is a subscriber and autoUIUpdate is false.
        /// Every user-edit handler in this control goes through it.
        /// </summary>
        protected virtual void On_tagConfigChanged(EventArgs e)
        {
            if (tagConfigChanged != null)
            {
                if (autoUIUpdate == false)
                {
                    tagConfigChanged(this, e);
                }
            }
        }

        /// <summary>
        /// Entry point for showing a tag. It can be called from a non-UI thread because the UI work
        /// is queued.
        /// </summary>
        public void UpdateSafe(object sender, EventArgs e)
        {
            // The tag reference changes at once on the caller's thread, while the controls are
            // refreshed later. Handlers that run in between already see the new tag.
            tag = sender as Mod;
            // Background priority runs Update after pending input and rendering work on the
            // dispatcher. Update does not read e.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, UpdateHandler, e);
        }

        private void Update(EventArgs e)
        {
            // Only the listed models refill the controls. Any other model, such as SGEO or GEO,
            // leaves the controls as they are and only clears autoUIUpdate.
            switch (tag._Model)
            {
                case TagModel.SMOD:
                case TagModel.SMOD_B:
                case TagModel.SMOD_C:
                case TagModel.MOD_PERC1:
                    UpdateMod();
                    break;
                case TagModel.SGEO2:
                case TagModel.SGEO2B:
                    UpdateGeo2();
                    break;
            }
            // UpdateMod and UpdateGeo2 leave autoUIUpdate true when they append an unlisted Argos
            // ID or catch an exception, so it is cleared here in every case.
            autoUIUpdate = false;
        }

        /// <summary>
        /// Loads a SGEO2 or SGEO2B configuration into the controls. The steps match UpdateMod
        /// without the CDR, PT and per-packet checkboxes, and it adds the Geo2 real-time mode
        /// selection.
        /// </summary>
        private void UpdateGeo2()
        {
            // Runs before autoUIUpdate is set, so change events caused by its control writes are
            // not held back by the flag. It also clears three TXMode flags in tagConfig before
            // they are read below.
            InitUIGeo2();
            // Controls are filled from tagConfig, the values read from the tag. The mission type
            // chosen below is written to both tagConfig and userConfig.
            Mod.ModConfig tagConfig = tag.tagConfig;
            autoUIUpdate = true;
            try
            {
                TX_DaysText.Text = tagConfig.TXDays.ToString();
                DateTime startconfigDT;
                DateTime endconfigDT;
                ComboBoxItem temp;
                // MissionStart and MissionEnd count seconds after Packet.start. For example, a
                // MissionEnd of 90000 is one day and one hour after Packet.start.
                startconfigDT = Packet.start.AddSeconds(tagConfig.MissionStart);
                endconfigDT = Packet.start.AddSeconds(tagConfig.MissionEnd);
                MissionStartCalendar.DisplayDate = startconfigDT;
                MissionStartCalendar.SelectedDate = startconfigDT;
                // The end time of day goes into three text boxes without zero padding, so 14:05:30
                // shows as "14", "5" and "30".
                Text_hours.Text = endconfigDT.Hour.ToString();
                Text_minutes.Text = endconfigDT.Minute.ToString();
                Text_seconds.Text = endconfigDT.Second.ToString();
                MissionEndCalendar.SelectedDate = endconfigDT;
                // The display date is moved to midnight of the end day, while the selected date
                // keeps the full end time set just above.
                endconfigDT = new DateTime(endconfigDT.Year,
                                           endconfigDT.Month, endconfigDT.Day);
                MissionEndCalendar.DisplayDate = endconfigDT;
                ATXREPText.Text = tagConfig.ATXrep.ToString();
                // Mission type comes from the flags. Archival with a MissionStart of 0 is Shelf.
                // Non-archival is real-time tracking. Archival with TxArchivalAcq is PSATWithRT.
                // Archival without it only checks ArchivalRadio and leaves MissionType as it was.
                if (tagConfig.TXMode.Archival && tagConfig.MissionStart == 0)
                {
                    ShelfMissionRadio.IsChecked = true;
                    tag.userConfig.MissionType = tag.tagConfig.MissionType
                                               = Mod.MissionTypes.Shelf;
                }
                else
                {
                    // Also sets CurrentRadio to false for archival tags. One of the branches below
                    // then checks the archival radio that applies.
                    CurrentRadio.IsChecked = !tagConfig.TXMode.Archival;
                    if (CurrentRadio.IsChecked.Value)
                        tag.userConfig.MissionType = tag.tagConfig.MissionType
                                                   = Mod.MissionTypes.RealTimeTracking;
                    if (tagConfig.TXMode.Archival && tagConfig.TXMode.TxArchivalAcq)
                    {
                        ArchivalTrackingRadio.IsChecked = true;
                        tag.userConfig.MissionType = tag.tagConfig.MissionType
                                                   = Mod.MissionTypes.PSATWithRT;
                    }
                    else
                    {
                        ArchivalRadio.IsChecked = tagConfig.TXMode.Archival;
                    }

                }
                TX_ActivityHistCheck.IsChecked = false;
                // Maps the TxMode byte to a list index: 0 selects Geo2RTMode index 0, 0x02 selects
                // index 1, 0x40 selects index 2, and 0x23 selects Geo2RTPSATMode index 0. Any
                // other byte leaves both lists unchanged.
                switch (tagConfig.TxMode)
                {
                    case 0:
                        Geo2RTMode.SelectedIndex = 0;
                        break;
                    case 0x40: //64
                        Geo2RTMode.SelectedIndex = 2;
                        break;
                    case 0x02:
                        Geo2RTMode.SelectedIndex = 1;
                        break;
                    case 0x23: //35
                        Geo2RTPSATMode.SelectedIndex = 0;
                        break;
                    default:
                        break;
                }

                // Each surface-detect checkbox is checked only when every bit of its mask is set
                // in SurfaceDetect.
                SSD_VerticalCheck.IsChecked = (tagConfig.SurfaceDetect & Mod.SURF_DET_VERT) == Mod.SURF_DET_VERT;
                SSD_RFCheck.IsChecked = (tagConfig.SurfaceDetect & Mod.SURF_DET_RF) == Mod.SURF_DET_RF;
                SSD_DepthCheck.IsChecked = (tagConfig.SurfaceDetect & Mod.SURF_DET_DEPTH) == Mod.SURF_DET_DEPTH;
                AVTXDText.Text = tagConfig.AVTXd.ToString();


                // The store, compression and statistics controls are enabled only when the HRA_ON
                // bit is set.
                HraEnableCheckbox.IsChecked = (tagConfig.HighResAccelControl & Mod.HRA_ON) == Mod.HRA_ON;
                HraStoreEnableCheckbox.IsChecked = (tagConfig.HighResAccelControl & Mod.HRA_STORE) == Mod.HRA_STORE;
                HraCompressionTextBox.Text = (tagConfig.HighResAccelCompression).ToString();
                HraStatsEnableCheckBox.IsChecked = tagConfig.TXMode.TxHraGstat;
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

                // Runs after HraCompressionTextBox is filled, because UpdateHRAStats reads the
                // compression from that text rather than from the config.
                UpdateHRAStats();
                UpdatePacketLoadStats();

                // An Argos_ID of "0" selects and marks the "Don't transmit" entry. autoUIUpdate is
                // cleared before the early return.
                if (tag.tagConfig.Argos_ID == "0")
                {
                    ArgosIDList.SelectedIndex = 0;
                    (ArgosIDList.Items[0] as ComboBoxItem).Background = Brushes.Green;
                    autoUIUpdate = false;
                    return;
                }

                // Finds the entry whose text equals the upper-cased Argos_ID. The green mark lets
                // RestoreArgosIDs show the tag's own ID again after a later rebuild.
                for (int i = 0; i < ArgosIDList.Items.Count; i++)
                {
                    if (((ComboBoxItem)ArgosIDList.Items[i]).Content.ToString()
                        == tag.tagConfig.Argos_ID.ToString().ToUpper())
                    {
                        ArgosIDList.SelectedIndex = i;
                        (ArgosIDList.Items[i] as ComboBoxItem).Background = Brushes.Green;
                        autoUIUpdate = false;
                        return;
                    }
                }
                // An ID that is not in the list is appended and selected, but is not marked green.
                // Because it is the selection, updateArgosIDList keeps it through later rebuilds.
                temp = new ComboBoxItem();
                temp.Content = tag.tagConfig.Argos_ID.ToString().ToUpper();
                ArgosIDList.Items.Add(temp);
                ArgosIDList.SelectedIndex = ArgosIDList.Items.Count - 1;
            }
            catch (Exception err)
            {
                // Any exception stops filling at that point. Controls already set keep their new
                // values, and Update still clears autoUIUpdate afterwards.
                string temp = err.Message;
            }
        }

        /// <summary>
        /// Sets the SGEO2 layout: hides the MOD-only panels and checkboxes and shows Geo2Options.
        /// </summary>
        private void InitUIGeo2()
        {
            ArgosTransmissionLoadGroup.Visibility = Visibility.Hidden;
            CrushDepthPanel.Visibility = Visibility.Collapsed;
            CDRTextPanel.Visibility = Visibility.Collapsed;
            CDRCheckPanel.Visibility = Visibility.Collapsed;
            HighResAccelGroupBox.Visibility = Visibility.Collapsed;
            TX_DepthHistCheck.Visibility = Visibility.Collapsed;
            HraStatsEnableCheckBox.Visibility = Visibility.Collapsed;
            TX_SensorCheck.Visibility = Visibility.Collapsed;
            PTLoopsPanel.Visibility = Visibility.Collapsed;
            PTDaysPanel.Visibility = Visibility.Collapsed;
            SSD_VerticalCheck.Visibility = Visibility.Collapsed;
            SSD_DepthCheck.Visibility = Visibility.Collapsed;
            TransmitCurrentPanel.Visibility = Visibility.Collapsed;
            Geo2Options.Visibility = Visibility.Visible;
            PriorityPacketSelection.Visibility = Visibility.Collapsed;
            // These flags are cleared in tagConfig, not userConfig. UpdatePacketLoadStats reads
            // userConfig, so the load figures do not change here.
            tag.tagConfig.TXMode.TxHistActivity = false;
            tag.tagConfig.TXMode.TxHistDepth = false;
            tag.tagConfig.TXMode.TxHraGstat = false;
            ArgosTransmissionLoadGroup.Visibility = Visibility.Collapsed;
            TX_PosOnlyCheck.Visibility = Visibility.Collapsed;
            // TX_SameAsArchival is always checked for SGEO2 models, whatever TXPosOnly holds.
            TX_SameAsArchival.IsChecked = true;
        }

        /// <summary>
        /// Loads a SMOD, SMOD_B, SMOD_C or MOD_PERC1 configuration into the controls, covering CDR,
        /// PT loops and days, per-packet checkboxes, surface detection and HRA.
        /// </summary>
        private void UpdateMod()
        {
            // Called here and again after loading. The second call is needed because InitUIMod
            // chooses its layout from ShelfMissionRadio, which is only set further down.
            InitUIMod();
            Mod.ModConfig tagConfig = tag.tagConfig;
            autoUIUpdate = true;
            try
            {
                TX_DaysText.Text = tagConfig.TXDays.ToString();
                DateTime startconfigDT;
                DateTime endconfigDT;
                ComboBoxItem temp;
                startconfigDT = Packet.start.AddSeconds(tagConfig.MissionStart);
                endconfigDT = Packet.start.AddSeconds(tagConfig.MissionEnd);
                MissionStartCalendar.DisplayDate = startconfigDT;
                MissionStartCalendar.SelectedDate = startconfigDT;
                Text_hours.Text = endconfigDT.Hour.ToString();
                Text_minutes.Text = endconfigDT.Minute.ToString();
                Text_seconds.Text = endconfigDT.Second.ToString();
                MissionEndCalendar.SelectedDate = endconfigDT;
                endconfigDT = new DateTime(endconfigDT.Year,
                                           endconfigDT.Month, endconfigDT.Day);
                MissionEndCalendar.DisplayDate = endconfigDT;
                // A CDRDays of 0 means the feature is off: the checkbox is unchecked and the days
                // box is disabled. Any other value checks and enables them.
                CDR_DaysText.Text = tagConfig.CDRDays.ToString();
                if (tagConfig.CDRDays != 0)
                {
                    CDR_EnableCheckbox.IsChecked = true;
                    CDR_DaysText.IsEnabled = true;
                }
                else
                {
                    CDR_EnableCheckbox.IsChecked = false;
                    CDR_DaysText.IsEnabled = false;
                }
                ATXREPText.Text = tagConfig.ATXrep.ToString();
                // SMOD_B and SMOD_C choose the type from TxArchivalAcq and Archival only, ignoring
                // MissionStart. For example, Archival true, TxArchivalAcq false and MissionStart
                // 5000 gives Shelf here, but ArchivalRadio for SMOD.
                if (tag._Model == TagModel.SMOD_B || tag._Model == TagModel.SMOD_C)
                {
                    if (tagConfig.TXMode.TxArchivalAcq && !tagConfig.TXMode.Archival)
                    {
                        CurrentRadio.IsChecked = true;
                        tag.userConfig.MissionType = tag.tagConfig.MissionType
                                                   = Mod.MissionTypes.RealTimeTracking;
                    }
                    else if (tagConfig.TXMode.TxArchivalAcq && tagConfig.TXMode.Archival)
                    {
                        ArchivalTrackingRadio.IsChecked = true;
                        tag.userConfig.MissionType = tag.tagConfig.MissionType
                                                   = Mod.MissionTypes.PSATWithRT;
                    }
                    else
                    {
                        ShelfMissionRadio.IsChecked = true;
                        tag.userConfig.MissionType = tag.tagConfig.MissionType
                                                   = Mod.MissionTypes.Shelf;
                    }
                }
                else
                {
                    // Other models use the same rule as UpdateGeo2: archival with a MissionStart
                    // of 0 is Shelf.
                    if (tagConfig.TXMode.Archival && tagConfig.MissionStart == 0)
                    {
                        ShelfMissionRadio.IsChecked = true;
                        tag.userConfig.MissionType = tag.tagConfig.MissionType
                                                   = Mod.MissionTypes.Shelf;
                    }
                    else
                    {
                        CurrentRadio.IsChecked = !tagConfig.TXMode.Archival;
                        if (CurrentRadio.IsChecked.Value)
                            tag.userConfig.MissionType = tag.tagConfig.MissionType
                                                       = Mod.MissionTypes.RealTimeTracking;
                        if (tagConfig.TXMode.Archival && tagConfig.TXMode.TxArchivalAcq)
                        {
                            ArchivalTrackingRadio.IsChecked = true;
                            tag.userConfig.MissionType = tag.tagConfig.MissionType
                                                       = Mod.MissionTypes.PSATWithRT;
                        }
                        else
                        {
                            ArchivalRadio.IsChecked = tagConfig.TXMode.Archival;
                        }

                    }
                }
                // TX_ActivityHistCheck is always unchecked on load. TX_SameAsArchival is always
                // the inverse of TXPosOnly.
                TX_SummaryCheck.IsChecked = tagConfig.TXMode.TxDaily;
                TX_ActivityHistCheck.IsChecked = false;
                TX_DepthHistCheck.IsChecked = tagConfig.TXMode.TxHistDepth;
                TX_SensorCheck.IsChecked = tagConfig.TXMode.TxSensor;
                TX_PosOnlyCheck.IsChecked = tagConfig.TXMode.TXPosOnly;
                TX_SameAsArchival.IsChecked = !tagConfig.TXMode.TXPosOnly;
                SSD_VerticalCheck.IsChecked = (tagConfig.SurfaceDetect & Mod.SURF_DET_VERT) == Mod.SURF_DET_VERT;
                SSD_RFCheck.IsChecked = (tagConfig.SurfaceDetect & Mod.SURF_DET_RF) == Mod.SURF_DET_RF;
                SSD_DepthCheck.IsChecked = (tagConfig.SurfaceDetect & Mod.SURF_DET_DEPTH) == Mod.SURF_DET_DEPTH;
                AVTXDText.Text = tagConfig.AVTXd.ToString();
                // PT loops and days are shown only here, not in UpdateGeo2.
                PTLoopsText.Text = tagConfig.PT_Loops.ToString();
                PTDaysText.Text = tagConfig.PT_Days.ToString();


                HraEnableCheckbox.IsChecked = (tagConfig.HighResAccelControl & Mod.HRA_ON) == Mod.HRA_ON;
                HraStoreEnableCheckbox.IsChecked = (tagConfig.HighResAccelControl & Mod.HRA_STORE) == Mod.HRA_STORE;
                HraCompressionTextBox.Text = (tagConfig.HighResAccelCompression).ToString();
                HraStatsEnableCheckBox.IsChecked = tagConfig.TXMode.TxHraGstat;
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

                // Same selection rules as in UpdateGeo2. InitUIMod runs before each early return
                // so the layout matches the shelf radio that was just set.
                if (tag.tagConfig.Argos_ID == "0")
                {
                    ArgosIDList.SelectedIndex = 0;
                    (ArgosIDList.Items[0] as ComboBoxItem).Background = Brushes.Green;
                    autoUIUpdate = false;
                    InitUIMod();
                    return;
                }

                for (int i = 0; i < ArgosIDList.Items.Count; i++)
                {
                    if (((ComboBoxItem)ArgosIDList.Items[i]).Content.ToString()
                        == tag.tagConfig.Argos_ID.ToString().ToUpper())
                    {
                        ArgosIDList.SelectedIndex = i;
                        (ArgosIDList.Items[i] as ComboBoxItem).Background = Brushes.Green;
                        autoUIUpdate = false;
                        InitUIMod();
                        return;
                    }
                }
                temp = new ComboBoxItem();
                temp.Content = tag.tagConfig.Argos_ID.ToString().ToUpper();
                ArgosIDList.Items.Add(temp);
                ArgosIDList.SelectedIndex = ArgosIDList.Items.Count - 1;
            }
            catch (Exception err)
            {
                // After an exception, control falls through to the final InitUIMod call, so the
                // layout still matches whatever was loaded.
                string temp = err.Message;
            }
            InitUIMod();
        }

        /// <summary>
        /// Sets the MOD layout. MOD_PERC1 hides the panels it does not use and disables the Current
        /// and Shelf radios. Other models re-enable those radios and show the panels, but only when
        /// Shelf is not checked.
        /// </summary>
        private void InitUIMod()
        {
            if (tag._Model == TagModel.MOD_PERC1)
            {
                CurrentRadio.IsEnabled = false;
                ShelfMissionRadio.IsEnabled = false;
                CrushDepthPanel.Visibility = Visibility.Collapsed;
                CDRTextPanel.Visibility = Visibility.Collapsed;
                CDRCheckPanel.Visibility = Visibility.Collapsed;
                HighResAccelGroupBox.Visibility = Visibility.Collapsed;
                TX_DepthHistCheck.Visibility = Visibility.Visible;
                HraStatsEnableCheckBox.Visibility = Visibility.Collapsed;
                TX_SensorCheck.Visibility = Visibility.Collapsed;
                PTLoopsPanel.Visibility = Visibility.Collapsed;
                PTDaysPanel.Visibility = Visibility.Collapsed;
                SSD_VerticalCheck.Visibility = Visibility.Collapsed;
                SSD_DepthCheck.Visibility = Visibility.Collapsed;
                TransmitCurrentPanel.Visibility = Visibility.Collapsed;
                ArgosTransmissionLoadGroup.Visibility = Visibility.Collapsed;
                PriorityTxTimingGroup.Visibility = Visibility.Collapsed;
            }
            else
            {
                CurrentRadio.IsEnabled = true;
                ShelfMissionRadio.IsEnabled = true;
                // IsChecked is a nullable bool, so "!= true" treats both false and null as not
                // shelf. When Shelf is checked, visibility is left as ShelfMissionRadio_Checked
                // set it.
                if (ShelfMissionRadio.IsChecked != true)
                {
                    CrushDepthPanel.Visibility = Visibility.Visible;
                    CDRTextPanel.Visibility = Visibility.Visible;
                    CDRCheckPanel.Visibility = Visibility.Visible;
                    HighResAccelGroupBox.Visibility = Visibility.Visible;
                    TX_DepthHistCheck.Visibility = Visibility.Visible;
                    HraStatsEnableCheckBox.Visibility = Visibility.Visible;
                    TX_SensorCheck.Visibility = Visibility.Visible;
                    PTLoopsPanel.Visibility = Visibility.Visible;
                    PTDaysPanel.Visibility = Visibility.Visible;
                    SSD_VerticalCheck.Visibility = Visibility.Visible;
                    SSD_DepthCheck.Visibility = Visibility.Visible;
                    TransmitCurrentPanel.Visibility = Visibility.Visible;
                    ArgosTransmissionLoadGroup.Visibility = Visibility.Visible;
                    PriorityTxTimingGroup.Visibility = Visibility.Visible;

                }
            }
        }

        /// <summary>
        /// Checks Archival with tracking first, then resets the fields. SetDefaults runs after the
        /// radio change, so its dates are the last ones written to the calendars.
        /// </summary>
        private void DefaultsButton_Click(object sender, RoutedEventArgs e)
        {
            ArchivalTrackingRadio.IsChecked = true;
            SetDefaults();
        }

        /// <summary>
        /// Resets the transmit, surface-detect, CDR, PT and HRA controls to the Mod default
        /// constants. The start date becomes today and the end date two months later.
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
            // HRA is turned off, and the statistics and compression controls are disabled to
            // match.
            HraStatsEnableCheckBox.IsEnabled = false;
            HraCompressionTextBox.IsEnabled = false;
            UpdatePacketLoadStats();
            UpdateHRAStats();
            // A single change event is raised after all fields are reset. It is dropped if
            // autoUIUpdate is true.
            On_tagConfigChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Fills the HRA measurement period and time-per-point labels. The period comes from the
        /// tag's read basicConfig.Srate, and the compression from HraCompressionTextBox.
        /// </summary>
        void UpdateHRAStats()
        {
            try
            {
                int srate = tag.basicConfig.Srate;
                double period = 0;
                int comp = 0;
                // Srate maps to a period in seconds: 1 gives 0.08, 2 gives 0.16, 3–6 give 0.32,
                // 7–16 give 0.64, 17–32 give 1.28, 33–64 give 2.56, 65–128 give 5, 129 and above
                // give 10, and 0 or less give 0.
                if (srate == 1)
                    period = 0.08;
                else if (srate == 2)
                    period = 0.16;
                else if (srate >= 3 && srate <= 6)
                    period = 0.32;
                else if (srate >= 7 && srate <= 16)
                    period = 0.64;
                else if (srate >= 17 && srate <= 32)
                    period = 1.28;
                else if (srate >= 33 && srate <= 64)
                    period = 2.56;
                else if (srate >= 65 && srate <= 128)
                    period = 5d;
                else if (srate >= 129)
                    period = 10d;
                else
                    period = 0d;
                // Written with two decimals, for example "0.64". UpdatePacketLoadStats parses this
                // text back as the period.
                HraMeasurementRateText.Content = period.ToString("F2");
                // Text that does not parse leaves comp at 0, so the time per point shows "00:00".
                int.TryParse(HraCompressionTextBox.Text, out comp);
                // The product is truncated to whole seconds. For example, a period of 0.64 and a
                // compression of 100 give 64 seconds, shown as "01:04".
                TimeSpan ts = new TimeSpan(0, 0, (int)(period * comp));
                HraTimePerPointText.Content = "";
                string minutes;
                string seconds;
                // Pads minutes and seconds to two digits.
                if (ts.Minutes >= 10)
                    minutes = ts.Minutes.ToString();
                else
                    minutes = "0" + ts.Minutes;
                if (ts.Seconds >= 10)
                    seconds = ts.Seconds.ToString();
                else
                    seconds = "0" + ts.Seconds;
                HraTimePerPointText.Content = minutes + ":" + seconds;
            }
            catch (Exception e)
            {
                string temp = e.Message;
            }

        }
        /// <summary>
        /// Estimates daily Argos packet counts from the userConfig transmit flags: a total, and a
        /// priority count that leaves out sensor data. It refreshes the HRA labels first because it
        /// reads the period from them.
        /// </summary>
        public void UpdatePacketLoadStats()
        {
            UpdateHRAStats();
            try
            {
                double ptotalCount = 0;
                double pPriorityCount = 0;
                double period = 0;
                // period holds the HRA measurement period in seconds, read from
                // the label. If the label cannot be parsed it stays 0, and the HRA term is
                // skipped.
                double.TryParse(HraMeasurementRateText.Content as string, out period);



                // check to see if HRA statistics are on, if so it will be equal to the block size
                if (tag.userConfig.TXMode.TxHraGstat)
                {
                    if (period > 0)
                    {
                        // One HRA statistics packet covers 24 compressed points. For example, a
                        // period of 0.64 and a compression of 100 give 86400 / (0.64 × 100 × 24) =
                        // 56.25 packets per day.
                        ptotalCount += (86400D / (period * tag.userConfig.HighResAccelCompression * 24));
                    }

                }

                // check to see if sensor data are turned on, if so it will be equal to the sample rate
                if (tag.userConfig.TXMode.TxSensor && tag.basicConfigUser.Srate > 0)
                {
                    // One sensor packet per sample interval. For example, an Srate of 60 gives
                    // 86400 / 60 = 1440. The Srate > 0 test prevents division by zero.
                    ptotalCount += 86400 / (tag.basicConfigUser.Srate);
                }

                // check to see if history summary (depth) are turned on, if so it will be equal to the History interval
                if (tag.userConfig.TXMode.TxHistDepth)
                {
                    ptotalCount += (86400 / (tag.userConfig.HistDuration));
                }

                // check to see if history summary (activity) are turned on, if so it will be equal to the History interval
                if (tag.userConfig.TXMode.TxHistActivity)
                {
                    ptotalCount += (86400 / (tag.userConfig.HistDuration));
                }
                if (tag.userConfig.TXMode.TxDaily)
                {
                    // The daily summary adds exactly one packet.
                    ptotalCount++;
                }

                // The priority count repeats the total's terms except the sensor term, so it
                // equals the total minus the sensor packets.
                if (tag.userConfig.TXMode.TxHraGstat)
                {
                    if (period > 0)
                    {
                        pPriorityCount += (86400D / (period * tag.userConfig.HighResAccelCompression * 24));
                    }

                }
                // check to see if history summary (depth) are turned on, if so it will be equal to the History interval
                if (tag.userConfig.TXMode.TxHistDepth)
                {
                    pPriorityCount += (86400 / (tag.userConfig.HistDuration));
                }

                // check to see if history summary (activity) are turned on, if so it will be equal to the History interval
                if (tag.userConfig.TXMode.TxHistActivity)
                {
                    pPriorityCount += (86400 / (tag.userConfig.HistDuration));
                }
                if (tag.userConfig.TXMode.TxDaily)
                {
                    pPriorityCount++;
                }
                // Both counts are shown with two decimals.
                ArgosTotalLoadText.Content = ptotalCount.ToString("F2");
                ArgosPriorityLoadText.Content = pPriorityCount.ToString("F2");

            }
            catch (Exception e)
            {
                // Any exception leaves both load labels showing their previous values.
                string temp = e.Message;
            }
        }

        /// <summary>
        /// Switches to real-time tracking: sets MissionType, hides the date and release boxes, puts
        /// a fixed date into the end calendar, then shows the panels that apply to the tag's model.
        /// tag must already be set.
        /// </summary>
        private void CurrentRadio_Checked(object sender, RoutedEventArgs e)
        {
            tag.userConfig.MissionType = Mod.MissionTypes.RealTimeTracking;
            MissionStartBox.Visibility = Visibility.Collapsed;
            MissionEndBox.Visibility = Visibility.Collapsed;
            ReleaseOptionsGroupBox.Visibility = Visibility.Collapsed;
            DatesBox.Visibility = Visibility.Hidden;
            MissionEndCalendar.SelectedDate = new DateTime(2000, 1, 1);
            DataTransmissionBox.Visibility = Visibility.Visible;
            DataPacketsBox.Visibility = Visibility.Visible;
            TransmitSettingsBox.Visibility = Visibility.Visible;
            PTLoopsPanel.Visibility = Visibility.Collapsed;
            PTDaysPanel.Visibility = Visibility.Collapsed;

            if (tag._Model == TagModel.SMOD ||
                tag._Model == TagModel.SMOD_B ||
                tag._Model == TagModel.SMOD_C) //lots of stuff to change
            {
                HighResAccelGroupBox.Visibility = Visibility.Visible;
                ArgosTransmissionLoadGroup.Visibility = Visibility.Visible;
                PriorityTxTimingGroup.Visibility = Visibility.Collapsed;
                Geo2Options.Visibility = Visibility.Collapsed;

                Geo2RTMode.Visibility = Visibility.Collapsed;
                Geo2RTMode.SelectedIndex = -1;
                Geo2RTPSATMode.Visibility = Visibility.Collapsed;

            }
            else if (tag._Model == TagModel.MOD_PERC1)
            {
                PTLoopsPanel.Visibility = Visibility.Collapsed;
                PTDaysPanel.Visibility = Visibility.Collapsed;
                HighResAccelGroupBox.Visibility = Visibility.Collapsed;
                ArgosTransmissionLoadGroup.Visibility = Visibility.Collapsed;
                RTTransmissionMode.Visibility = Visibility.Collapsed;
                Geo2Options.Visibility = Visibility.Collapsed;

                Geo2RTMode.Visibility = Visibility.Collapsed;
                Geo2RTMode.SelectedIndex = -1;
                Geo2RTPSATMode.Visibility = Visibility.Collapsed;


                PriorityTxTimingGroup.Visibility = Visibility.Collapsed;
                MissionStartBox.Visibility = Visibility.Collapsed;
                // For MOD_PERC1 the start box is hidden and the start date is set to now.
                MissionStartCalendar.SelectedDate = DateTime.Now;
            }
            else if (tag._Model == TagModel.SGEO2 ||
                     tag._Model == TagModel.SGEO2B)
            {
                // SGEO2 models show the PT panels and the Geo2RTMode list, which is cleared so
                // that no mode is chosen until the user picks one.
                PTLoopsPanel.Visibility = Visibility.Visible;
                PTDaysPanel.Visibility = Visibility.Visible;
                ArgosTransmissionLoadGroup.Visibility = Visibility.Collapsed;
                HighResAccelGroupBox.Visibility = Visibility.Collapsed;
                PriorityPacketSelection.Visibility = Visibility.Collapsed;
                RTTransmissionMode.Visibility = Visibility.Collapsed;
                PriorityTxTimingGroup.Visibility = Visibility.Collapsed;
                Geo2Options.Visibility = Visibility.Visible;

                Geo2RTMode.Visibility = Visibility.Visible;
                Geo2RTMode.SelectedIndex = -1;
                Geo2RTPSATMode.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Any other model shows the HRA and transmission load groups.
                HighResAccelGroupBox.Visibility = Visibility.Visible;
                ArgosTransmissionLoadGroup.Visibility = Visibility.Visible;
            }

            // Raised at the end so listeners see the layout and MissionType already updated.
            On_tagConfigChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Switches to an archival mission. It shows the date and release boxes and adjusts the
        /// panels by model. Unlike the other mission radios, it does not write
        /// userConfig.MissionType.
        /// </summary>
        private void ArchivalRadio_Checked(object sender, RoutedEventArgs e)
        {
            // When the start calendar still displays the year tested here, start is moved to
            // tomorrow, setting both selected and display dates.
            if (MissionStartCalendar.DisplayDate.Year == 1970)
            {
                MissionStartCalendar.SelectedDate = MissionStartCalendar.DisplayDate = DateTime.Now.AddDays(1);
            }
            MissionStartBox.Visibility = Visibility.Visible;
            MissionEndBox.Visibility = Visibility.Visible;
            ReleaseOptionsGroupBox.Visibility = Visibility.Visible;
            DatesBox.Visibility = Visibility.Visible;
            // A switch to an archival mission by the user resets the end date to 30 days from
            // today; while a tag is loaded (autoUIUpdate), its own end date stays.
            if (!autoUIUpdate)
                MissionEndCalendar.SelectedDate = DateTime.Today + new TimeSpan(30, 0, 0, 0);
            DataTransmissionBox.Visibility = Visibility.Visible;
            DataPacketsBox.Visibility = Visibility.Visible;
            TransmitSettingsBox.Visibility = Visibility.Visible;
            PTLoopsPanel.Visibility = Visibility.Visible;
            PTDaysPanel.Visibility = Visibility.Visible;
            // The null check lets this handler run before UpdateSafe has set a tag; then only the
            // common boxes are shown.
            if (tag != null)
            {
                if (tag._Model == TagModel.SMOD ||
                    tag._Model == TagModel.SMOD_B ||
                    tag._Model == TagModel.SMOD_C) //lots of stuff to change
                {
                    HighResAccelGroupBox.Visibility = Visibility.Visible;
                    ArgosTransmissionLoadGroup.Visibility = Visibility.Visible;
                    PriorityTxTimingGroup.Visibility = Visibility.Visible;
                    Geo2Options.Visibility = Visibility.Collapsed;
                    Geo2RTMode.Visibility = Visibility.Collapsed;
                    Geo2RTMode.SelectedIndex = -1;
                    Geo2RTPSATMode.Visibility = Visibility.Collapsed;
                }
                else if (tag._Model == TagModel.MOD_PERC1)
                {
                    // MOD_PERC1 hides the start box and sets the start date to now, as in
                    // CurrentRadio_Checked.
                    PTLoopsPanel.Visibility = Visibility.Collapsed;
                    PTDaysPanel.Visibility = Visibility.Collapsed;
                    HighResAccelGroupBox.Visibility = Visibility.Collapsed;
                    ArgosTransmissionLoadGroup.Visibility = Visibility.Collapsed;
                    RTTransmissionMode.Visibility = Visibility.Collapsed;
                    Geo2Options.Visibility = Visibility.Collapsed;
                    Geo2RTMode.Visibility = Visibility.Collapsed;
                    Geo2RTMode.SelectedIndex = -1;
                    Geo2RTPSATMode.Visibility = Visibility.Collapsed;
                    PriorityTxTimingGroup.Visibility = Visibility.Collapsed;
                    MissionStartBox.Visibility = Visibility.Collapsed;
                    MissionStartCalendar.SelectedDate = DateTime.Now;
                }
                else if (tag._Model == TagModel.SGEO2 ||
                         tag._Model == TagModel.SGEO2B)
                {
                    PriorityTxTimingGroup.Visibility = Visibility.Visible;
                    ArgosTransmissionLoadGroup.Visibility = Visibility.Collapsed;
                }
                else // normal stuff
                {
                    HighResAccelGroupBox.Visibility = Visibility.Visible;
                    ArgosTransmissionLoadGroup.Visibility = Visibility.Visible;
                }

            }
            On_tagConfigChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Switches to an archival mission with real-time transmission. It writes PSATWithRT to
        /// userConfig, may set a default start, and shows the panels by model. tag must be set.
        /// </summary>
        private void ArchivalTrackingRadio_Checked(object sender, RoutedEventArgs e)
        {
            tag.userConfig.MissionType = Mod.MissionTypes.PSATWithRT;
            if (MissionStartCalendar.DisplayDate.Year == 1970)
            {
                // The fallback start is one day before now. It is stored as seconds from
                // Packet.start, using the UTC time, while the calendar shows the same moment in
                // local time.
                tag.userConfig.MissionStart = (long)((DateTime.Now.Subtract(new TimeSpan(1, 0, 0, 0)).ToUniversalTime()
                                                     - Packet.start).TotalSeconds);
                MissionStartCalendar.SelectedDate = MissionStartCalendar.DisplayDate = DateTime.Now.Subtract(new TimeSpan(1, 0, 0, 0));
            }
            MissionStartBox.Visibility = Visibility.Visible;
            MissionEndBox.Visibility = Visibility.Visible;
            ReleaseOptionsGroupBox.Visibility = Visibility.Visible;
            DatesBox.Visibility = Visibility.Visible;
            // Like ArchivalRadio_Checked, a user switch resets the end date to 30 days from today,
            // while a loading tag keeps its own end date.
            if (!autoUIUpdate)
                MissionEndCalendar.SelectedDate = DateTime.Today + new TimeSpan(30, 0, 0, 0);
            DataTransmissionBox.Visibility = Visibility.Visible;
            DataPacketsBox.Visibility = Visibility.Visible;
            TransmitSettingsBox.Visibility = Visibility.Visible;
            if (tag._Model == TagModel.SMOD ||
                    tag._Model == TagModel.SMOD_B ||
                    tag._Model == TagModel.SMOD_C) // lots of stuff to change
            {
                PTLoopsPanel.Visibility = Visibility.Visible;
                PTDaysPanel.Visibility = Visibility.Visible;
                HighResAccelGroupBox.Visibility = Visibility.Visible;
                ArgosTransmissionLoadGroup.Visibility = Visibility.Visible;
                RTTransmissionMode.Visibility = Visibility.Visible;
                Geo2Options.Visibility = Visibility.Collapsed;
                Geo2RTMode.Visibility = Visibility.Collapsed;
                Geo2RTMode.SelectedIndex = -1;
                Geo2RTPSATMode.Visibility = Visibility.Collapsed;
                PriorityTxTimingGroup.Visibility = Visibility.Visible;
            }
            else if (tag._Model == TagModel.MOD_PERC1)
            {
                // MOD_PERC1 hides almost everything, including the data transmission and packet
                // boxes that were made visible just above.
                DataTransmissionBox.Visibility = Visibility.Collapsed;
                DataPacketsBox.Visibility = Visibility.Collapsed;
                ReleaseOptionsGroupBox.Visibility = Visibility.Collapsed;
                PTLoopsPanel.Visibility = Visibility.Collapsed;
                PTDaysPanel.Visibility = Visibility.Collapsed;
                HighResAccelGroupBox.Visibility = Visibility.Collapsed;
                ArgosTransmissionLoadGroup.Visibility = Visibility.Collapsed;
                RTTransmissionMode.Visibility = Visibility.Collapsed;
                Geo2Options.Visibility = Visibility.Collapsed;
                Geo2RTMode.Visibility = Visibility.Collapsed;
                Geo2RTMode.SelectedIndex = -1;
                Geo2RTPSATMode.Visibility = Visibility.Collapsed;
                PriorityTxTimingGroup.Visibility = Visibility.Collapsed;
                MissionStartBox.Visibility = Visibility.Collapsed;
                MissionStartCalendar.SelectedDate = DateTime.Now;
            }
            else if (tag._Model == TagModel.SGEO2 ||
                     tag._Model == TagModel.SGEO2B)
            {
                PTLoopsPanel.Visibility = Visibility.Visible;
                PTDaysPanel.Visibility = Visibility.Visible;
                ArgosTransmissionLoadGroup.Visibility = Visibility.Collapsed;
                HighResAccelGroupBox.Visibility = Visibility.Collapsed;
                PriorityPacketSelection.Visibility = Visibility.Collapsed;
                Geo2Options.Visibility = Visibility.Visible;
                Geo2RTMode.Visibility = Visibility.Collapsed;
                // SGEO2 models use the PSAT real-time list instead of Geo2RTMode. It is cleared so
                // that the user must pick a mode.
                Geo2RTPSATMode.Visibility = Visibility.Visible;
                RTTransmissionMode.Visibility = Visibility.Visible;
                Geo2RTPSATMode.SelectedIndex = -1;
            }
            else if (tag._Model == TagModel.SGEO ||
                     tag._Model == TagModel.GEO ||
                     tag._Model == TagModel.GEO_B)
            {
                // SGEO, GEO and GEO_B hide the HRA, load, PT and real-time mode panels. Models in
                // none of the branches keep the common layout only.
                HighResAccelGroupBox.Visibility = Visibility.Collapsed;
                ArgosTransmissionLoadGroup.Visibility = Visibility.Collapsed;
                PTLoopsPanel.Visibility = Visibility.Collapsed;
                PTDaysPanel.Visibility = Visibility.Collapsed;
                RTTransmissionMode.Visibility = Visibility.Collapsed;
            }
            On_tagConfigChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Switches to a shelf mission: hides the date, transmission, HRA and load boxes.
        /// </summary>
        private void ShelfMissionRadio_Checked(object sender, RoutedEventArgs e)
        {
            MissionStartBox.Visibility = Visibility.Collapsed;
            MissionEndBox.Visibility = Visibility.Collapsed;
            ReleaseOptionsGroupBox.Visibility = Visibility.Collapsed;
            DatesBox.Visibility = Visibility.Collapsed;
            DataTransmissionBox.Visibility = Visibility.Collapsed;
            HighResAccelGroupBox.Visibility = Visibility.Collapsed;
            ArgosTransmissionLoadGroup.Visibility = Visibility.Collapsed;
            tag.userConfig.MissionType = Mod.MissionTypes.Shelf;
            // A MissionStart of 0 with Archival true is the pair that UpdateMod and UpdateGeo2
            // read back as Shelf, except for SMOD_B and SMOD_C.
            tag.userConfig.MissionStart = 0;
            tag.userConfig.TXMode.Archival = true;
            On_tagConfigChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Adjusts only visibility. It writes nothing to userConfig and raises no change event.
        /// </summary>
        private void TestMissionRadio_Checked(object sender, RoutedEventArgs e)
        {
            MissionStartBox.Visibility = Visibility.Collapsed;
            MissionEndBox.Visibility = Visibility.Collapsed;
            ReleaseOptionsGroupBox.Visibility = Visibility.Collapsed;
            DatesBox.Visibility = Visibility.Collapsed;
            DataTransmissionBox.Visibility = Visibility.Visible;
            DataPacketsBox.Visibility = Visibility.Collapsed;
            TransmitSettingsBox.Visibility = Visibility.Collapsed;
            HighResAccelGroupBox.Visibility = Visibility.Visible;
            ArgosTransmissionLoadGroup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shared handler for routed change events. It reports the change, then recomputes the HRA
        /// and load labels, even while autoUIUpdate suppresses the event.
        /// </summary>
        private void UI_Changed(object sender, RoutedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
            UpdateHRAStats();
            UpdatePacketLoadStats();
        }

        /// <summary>
        /// Same as the routed-event overload, for TextChanged events.
        /// </summary>
        private void UI_Changed(object sender, TextChangedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
            UpdateHRAStats();
            UpdatePacketLoadStats();
        }

        /// <summary>
        /// The calendar handlers only report the change; they write nothing into userConfig.
        /// </summary>
        private void MissionStartCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
        }

        private void MissionEndCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
        }

        /// <summary>
        /// During a rebuild in updateArgosIDList, autoUIUpdate keeps this from raising the event.
        /// </summary>
        private void ArgosIDList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Once ID0 holds any text, every further key is marked handled, so the box keeps a single
        /// character.
        /// </summary>
        private void ID0_KeyDown(object sender, KeyEventArgs e)
        {
            if (ID0.Text.Length > 0)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shared by several boxes through sender. Once a box holds more than one character,
        /// further keys are marked handled.
        /// </summary>
        private void ID1_KeyDown(object sender, KeyEventArgs e)
        {
            if (((TextBox)sender).Text.Length > 1)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rebuilds the Argos ID list whenever the group box gets focus. GotFocus is a routed event
        /// that bubbles, so focus moving to a child also triggers it. The selection and green marks
        /// survive the rebuild.
        /// </summary>
        private void GroupBox_GotFocus(object sender, RoutedEventArgs e)
        {
            updateArgosIDList(this, new EventArgs());
        }

        /// <summary>
        /// Validates the transmit current and stores it. The default value is green; outside
        /// MIN..MAX is red; inside RMIN..RMAX is light green; anything else is yellow. The default
        /// is tested first, and the value is stored even when red.
        /// </summary>
        private void AVTXDText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // ushort.Parse throws on empty text, non-digits or values outside 0–65535, such as
                // "abc", "-1" or "70000". The catch then colors the box red and leaves userConfig
                // unchanged.
                ushort val = ushort.Parse(AVTXDText.Text);
                if (val == Mod.TX_CURRENT_DEFAULT)
                {
                    AVTXDText.Background = Brushes.Green;
                }
                else if (val > Mod.TX_CURRENT_MAX || val < Mod.TX_CURRENT_MIN)
                {
                    AVTXDText.Background = Brushes.Red;
                }
                else if (val <= Mod.TX_CURRENT_RMAX && val >= Mod.TX_CURRENT_RMIN)
                {
                    AVTXDText.Background = Brushes.LightGreen;
                }
                else
                {
                    AVTXDText.Background = Brushes.Yellow;
                }
                tag.userConfig.AVTXd = val;
            }
            catch (Exception err)
            {
                // A null-reference exception, for example when tag is not yet set, is recognized
                // by its message text and leaves the background unchanged.
                if (err.Message == "Object reference not set to an instance of an object.")
                    return;
                AVTXDText.Background = Brushes.Red;
            }

        }

        /// <summary>
        /// Same validation and coloring as AVTXDText_TextChanged, using the PT loop limits and
        /// storing into PT_Loops.
        /// </summary>
        private void PTLoopsText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort val = ushort.Parse(PTLoopsText.Text);
                if (val == Mod.PT_LOOPS_DEFAULT)
                {
                    PTLoopsText.Background = Brushes.Green;
                }
                else if (val > Mod.PT_LOOPS_MAX || val < Mod.PT_LOOPS_MIN)
                {
                    PTLoopsText.Background = Brushes.Red;
                }
                else if (val <= Mod.PT_LOOPS_RMAX && val >= Mod.PT_LOOPS_RMIN)
                {
                    PTLoopsText.Background = Brushes.LightGreen;
                }
                else
                {
                    PTLoopsText.Background = Brushes.Yellow;
                }
                tag.userConfig.PT_Loops = val;
            }
            catch (Exception err)
            {
                if (err.Message == "Object reference not set to an instance of an object.")
                    return;
                PTLoopsText.Background = Brushes.Red;
            }
        }

        /// <summary>
        /// Same validation and coloring, using the PT day limits and storing into PT_Days.
        /// </summary>
        private void PTDaysText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort val = ushort.Parse(PTDaysText.Text);
                if (val == Mod.PT_DAYS_DEFAULT)
                {
                    PTDaysText.Background = Brushes.Green;
                }
                else if (val > Mod.PT_DAYS_MAX || val < Mod.PT_DAYS_MIN)
                {
                    PTDaysText.Background = Brushes.Red;
                }
                else if (val <= Mod.PT_DAYS_RMAX && val >= Mod.PT_DAYS_RMIN)
                {
                    PTDaysText.Background = Brushes.LightGreen;
                }
                else
                {
                    PTDaysText.Background = Brushes.Yellow;
                }
                tag.userConfig.PT_Days = val;
            }
            catch (Exception err)
            {
                if (err.Message == "Object reference not set to an instance of an object.")
                    return;
                PTDaysText.Background = Brushes.Red;
            }

        }

        /// <summary>
        /// Same validation and coloring, using the CDR day limits and storing into CDRDays. A value
        /// of 0 is the one that UpdateMod shows as CDR disabled.
        /// </summary>
        private void CDR_DaysText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort val = ushort.Parse(CDR_DaysText.Text);
                if (val == Mod.CDR_DAYS_DEFAULT)
                {
                    CDR_DaysText.Background = Brushes.Green;
                }
                else if (val > Mod.CDR_DAYS_MAX || val < Mod.CDR_DAYS_MIN)
                {
                    CDR_DaysText.Background = Brushes.Red;
                }
                else if (val <= Mod.CDR_DAYS_RMAX && val >= Mod.CDR_DAYS_RMIN)
                {
                    CDR_DaysText.Background = Brushes.LightGreen;
                }
                else
                {
                    CDR_DaysText.Background = Brushes.Yellow;
                }
                tag.userConfig.CDRDays = val;
            }
            catch (Exception err)
            {
                if (err.Message == "Object reference not set to an instance of an object.")
                    return;
                CDR_DaysText.Background = Brushes.Red;
            }
        }

        /// <summary>
        /// Same validation and coloring, using the transmit day limits and storing into TXDays.
        /// </summary>
        private void TX_DaysText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort val = ushort.Parse(TX_DaysText.Text);
                if (val == Mod.TX_DAYS_DEFAULT)
                {
                    TX_DaysText.Background = Brushes.Green;
                }
                else if (val > Mod.TX_DAYS_MAX || val < Mod.TX_DAYS_MIN)
                {
                    TX_DaysText.Background = Brushes.Red;
                }
                else if (val <= Mod.TX_DAYS_RMAX && val >= Mod.TX_DAYS_RMIN)
                {
                    TX_DaysText.Background = Brushes.LightGreen;
                }
                else
                {
                    TX_DaysText.Background = Brushes.Yellow;
                }
                tag.userConfig.TXDays = val;
            }
            catch (Exception err)
            {
                if (err.Message == "Object reference not set to an instance of an object.")
                    return;
                TX_DaysText.Background = Brushes.Red;
            }
        }

        /// <summary>
        /// Uses lighter colors than the other fields: the default and recommended ranges are light
        /// green, out of range is light pink, and yellow becomes light yellow. Text that does not
        /// parse still turns red.
        /// </summary>
        private void ATXREPText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort val = ushort.Parse(ATXREPText.Text);
                if (val == Mod.TX_REP_DEFAULT)
                {
                    ATXREPText.Background = Brushes.LightGreen;
                }
                else if (val > Mod.TX_REP_MAX || val < Mod.TX_REP_MIN)
                {
                    ATXREPText.Background = Brushes.LightPink;
                }
                else if (val <= Mod.TX_REP_RMAX && val >= Mod.TX_REP_RMIN)
                {
                    ATXREPText.Background = Brushes.LightGreen;
                }
                else
                {
                    ATXREPText.Background = Brushes.LightYellow;
                }
                tag.userConfig.ATXrep = val;
            }
            catch (Exception err)
            {
                if (err.Message == "Object reference not set to an instance of an object.")
                    return;
                ATXREPText.Background = Brushes.Red;
            }
        }

        /// <summary>
        /// Unchecking writes "0" into the CDR days box and disables it, matching how UpdateMod
        /// shows a CDRDays of 0. Checking only re-enables the box and keeps the text as it is.
        /// </summary>
        private void CDR_EnableCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if (CDR_EnableCheckbox.IsChecked.Value == false)
            {
                CDR_DaysText.Text = 0.ToString();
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
        /// Enabling HRA sets HRA_ON and enables the dependent controls, but does not set HRA_STORE.
        /// Disabling HRA clears HRA_ON and HRA_STORE and unchecks the store and statistics boxes.
        /// </summary>
        private void HraEnableCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked.Value)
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
                // OR then XOR clears the bit whatever its previous state, and leaves all other
                // bits unchanged.
                tag.userConfig.HighResAccelControl |= Mod.HRA_ON;
                tag.userConfig.HighResAccelControl ^= Mod.HRA_ON;
                tag.userConfig.HighResAccelControl |= Mod.HRA_STORE;
                tag.userConfig.HighResAccelControl ^= Mod.HRA_STORE;
                // HRA statistics cannot stay on without HRA. As in HraStatsEnableCheckBox_Click,
                // TxMode is re-encoded after the flag change.
                tag.userConfig.TXMode.TxHraGstat = false;
                tag.userConfig.TxMode = Mod.DataTxModeToByte(tag.userConfig.TXMode);
            }
        }

        /// <summary>
        /// Sets or clears only the HRA_STORE bit, using the same OR-then-XOR clearing as above.
        /// </summary>
        private void HraStoreEnableCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked.Value)
            {
                tag.userConfig.HighResAccelControl |= Mod.HRA_STORE;
            }
            else
            {
                tag.userConfig.HighResAccelControl |= Mod.HRA_STORE;
                tag.userConfig.HighResAccelControl ^= Mod.HRA_STORE;
            }
        }

        /// <summary>
        /// Keeps the encoded TxMode byte in step with the TxHraGstat flag, then refreshes the load
        /// figures because the HRA terms depend on that flag.
        /// </summary>
        private void HraStatsEnableCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked.Value)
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
        /// Accepts a compression from 1 to 500, colors the box green and stores the value. Other
        /// values, or text that does not parse (read as 0), turn it red and keep the last stored
        /// value.
        /// </summary>
        private void HraCompressionTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox temp = sender as TextBox;
            try
            {
                ushort comp = 0;
                ushort.TryParse(temp.Text, out comp);
                if (comp >= 1 && comp <= 500)
                {
                    temp.Background = Brushes.Green;
                    tag.userConfig.HighResAccelCompression = comp;
                }
                else
                {
                    temp.Background = Brushes.Red;
                }
                // Runs for invalid input too. UpdateHRAStats parses the text itself, so "600" is
                // still used in the time-per-point label even though it is not stored.
                UpdateHRAStats();
                UpdatePacketLoadStats();
            }
            catch
            {

            }
        }

        /// <summary>
        /// The end time-of-day boxes only report the change; they write nothing into userConfig.
        /// </summary>
        private void MissionEndHours_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            try
            {
                On_tagConfigChanged(EventArgs.Empty);
            }
            catch (Exception)
            {
            }
            On_tagConfigChanged(EventArgs.Empty);
        }

        private void MissionEndMinutes_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
        }

        private void MissionEndSeconds_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            On_tagConfigChanged(EventArgs.Empty);
        }
        //GEO2 Stuff
        private void Geo2RTMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1, set when a radio handler clears the list, falls to the default
            // branch. The flags stay as they are, but the event is still raised.
            int mode = (sender as ComboBox).SelectedIndex;
            switch (mode)
            {
                // Index 0 (Disabled) also clears TxArchivalAcq. Enabled and Beacon differ only in
                // TXPosOnly and TxDaily. These writes go to userConfig, the settings to be written.
                case 0: // disabled
                    // These writes to userConfig happen even while autoUIUpdate is true; only the
                    // change event is held back then.
                    tag.userConfig.TXMode.Archival = false;
                    tag.userConfig.TXMode.TxArchivalAcq = false;
                    tag.userConfig.TXMode.TxDaily = false;
                    break;
                case 1: // enabled 
                    tag.userConfig.TXMode.Archival = false;
                    tag.userConfig.TXMode.TXPosOnly = false;
                    tag.userConfig.TXMode.TxDaily = true;
                    break;
                case 2: //beacon
                    tag.userConfig.TXMode.Archival = false;
                    tag.userConfig.TXMode.TXPosOnly = true;
                    tag.userConfig.TXMode.TxDaily = false;
                    break;
                default:
                    break;
            }
            On_tagConfigChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Only index 0 sets the Archival, TxArchivalAcq and TxDaily flags. Any other index only
        /// reports the change. The null check lets a selection made before any tag is loaded pass
        /// without effect.
        /// </summary>
        private void Geo2RTPSATMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            if (tag == null)
                return;
            if (cb.SelectedIndex == 0)
            {
                tag.userConfig.TXMode.Archival = true;
                tag.userConfig.TXMode.TxArchivalAcq = true;
                tag.userConfig.TXMode.TxDaily = true;
            }
            On_tagConfigChanged(EventArgs.Empty);
        }
    }
}
