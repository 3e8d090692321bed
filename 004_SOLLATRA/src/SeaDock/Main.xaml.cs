/*
 * Runs the SeaDock main window. It connects the dock controller held in IOConnections to the
 * status bar, main menu, tag panels and window title, and connects it again whenever the dock
 * changes. The window's own event handlers queue their work on its dispatcher before they touch
 * controls. When a tag is reported, its events and the settings panels' events are linked both
 * ways according to its model, and a finished configuration read decides which tabs are shown.
 * Closing the window stops the controller and saves configuration before IOConnections closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO;

using SOLLATRA.SeaTag.SeaLib.Docks;
using SOLLATRA.SeaTag.SeaLib.AutoUpdate;
using static SOLLATRA.SeaTag.SeaLib.Tags.Log;
using SOLLATRA.SeaTag.SeaLib.Tags;

namespace SeaDock
{
    public partial class Main : System.Windows.Window
    {
        
        /// <summary>
        /// Reads the AutoUpdateLocation app setting once for the whole type. The built-in address
        /// is used only when the key is absent and the lookup returns null.
        /// </summary>
        private static readonly string updateUrl = System.Configuration.ConfigurationManager.AppSettings["AutoUpdateLocation"] ?? @"https://downloads.example/WebSite/Files4Download/seatag/SeaDockAutoUpdateLatest.xml";
        DispatcherTimer idleTimer = new DispatcherTimer();
        Protocol protocol = new Protocol();
        /// <summary>
        /// These typed delegates let Dispatcher.BeginInvoke call the handlers with an explicit
        /// argument list. The constructor creates them once, before any controller event is wired,
        /// so the Safe methods never queue a null delegate.
        /// </summary>
        private delegate void UpdateTagStatus(object sender, opStateChangedEventArgs e);
        private delegate void DockChangedDelegate(object sender, EventArgs e);
        UpdateTagStatus TagStatusChangedHandler;
        DockChangedDelegate DockChangedHandler;

        public Main()
        {
            TagStatusChangedHandler = new UpdateTagStatus(TagStatusChanged);
            DockChangedHandler = new DockChangedDelegate(DockChanged);
            
            // CreateDirectory also creates any missing parent folders. The Exists check only skips
            // the call when the log folder is already there.
            if (!Directory.Exists(Log.DefaultLogFolder))
            {
                Directory.CreateDirectory(Log.DefaultLogFolder);
            }

            InitializeComponent();
            this.Title = "SeaDock " + this.GetType().Assembly.GetName().Version.ToString();
            if (SeaDock.Properties.Settings.Default.IsBeta)
            {
                this.Title += " BETA";
            }
            
            // Wires the controller that exists at startup. DockChanged calls addDockEvents again
            // for each replacement controller.
            addDockEvents();
            ArgosConfig.data.radiosChanged += new EventHandler( MissionSettings.updateArgosIDListSafe );
            // The status bar and menu are set from the current state directly, because the
            // handlers wired above only report later state changes.
            MyStatusBar.Update(IOConnections.dockController.opState);
            mainMenu.UpdateButtons(IOConnections.dockController.opState);
            // A DispatcherTimer raises Tick on the UI thread, here every 3 seconds.
            idleTimer.Tick += new EventHandler(idleTimerTick);
            idleTimer.Interval = new TimeSpan(0, 0, 3);
            idleTimer.Start();
            // The Close command is always allowed and closes the window, whose Closed handler runs
            // Exit, so closing by command also saves the configuration, once.
            CommandBinding cb = new CommandBinding(ApplicationCommands.Close, new ExecutedRoutedEventHandler(Exit), new CanExecuteRoutedEventHandler(CloseCmdCanExecute));
            CommandBindings.Add(cb);
        }

        /// <summary>
        /// Passes the application settings and updateUrl to the update dialog and returns whatever
        /// it reports.
        /// </summary>
        private bool CheckForUpdate()
        {
            return AutoUpdateDialog.ShowIfUpdateAvailable(SeaDock.Properties.Settings.Default, updateUrl);
        }
        
        /// <summary>
        /// Subscribes to the current IOConnections.dockController only. Calling it twice for the
        /// same controller would attach every handler twice, so it runs once per controller. The
        /// status bar listens to four controller events, and the title listens to both download and
        /// upload progress.
        /// </summary>
        private void addDockEvents(){
            IOConnections.dockController.opStateChanged += new EventHandler<opStateChangedEventArgs>( MyStatusBar.UpdateSafe );          // Status bar shared event
            IOConnections.dockController.opStateChanged += new EventHandler<opStateChangedEventArgs>( tagData.UpdateStatusSafe );
            IOConnections.dockController.opStateChanged += new EventHandler<opStateChangedEventArgs>( tagConfig.UpdateStatusSafe );
            IOConnections.dockController.opStateChanged += new EventHandler<opStateChangedEventArgs>( TagStatusChangedSafe );
            IOConnections.dockController.dockChanged += new EventHandler<EventArgs>( DockChangedSafe );
            IOConnections.dockController.connectProgressChanged += new EventHandler<opStateChangedEventArgs>( MyStatusBar.UpdateSafe );      // Status bar shared event
            IOConnections.dockController.dlProgressChanged += new EventHandler<opStateChangedEventArgs>( MyStatusBar.UpdateSafe );           // Status bar shared event
            IOConnections.dockController.dlProgressChanged += new EventHandler<opStateChangedEventArgs>( this.UpdateTitle );
            IOConnections.dockController.ulProgressChanged += new EventHandler<opStateChangedEventArgs>( this.UpdateTitle );                  
            IOConnections.dockController.ulProgressChanged += new EventHandler<opStateChangedEventArgs>( MyStatusBar.UpdateSafe );            // Status bar shared event
            IOConnections.dockController.tagChanged += new EventHandler<tagChangedEventArgs>(dockController_tagChanged);
            IOConnections.dockController.opStateChanged += mainMenu.UpdateButtons;
            // The Cancel button calls the controller's cancel directly. DockChanged detaches it
            // from the old controller before the replacement is wired.
            MyStatusBar.CancelButton.Click += new RoutedEventHandler( IOConnections.dockController.cancel );
        }

        /// <summary>
        /// Runs each time the controller reports a tag. It connects the tag's heartbeat, basic data
        /// and basic settings events to the panels, then links the model-specific panels in both
        /// directions: panel edits go into the tag, and tag changes refresh the panels.
        /// </summary>
        private void dockController_tagChanged(object sender, tagChangedEventArgs t)
        {
            t.tag.HeartBeatChanged += new EventHandler(HeartDisplay.UpdateHeart);
            t.tag.BasicDataChanged += new EventHandler( tagData.UpdateSafe );
            t.tag.BasicSettingsChanged += new EventHandler( tagConfig.UpdateSafe );
            // Every Mod model feeds the advanced settings tab and takes its edits.
            if (t.tag is Mod)
            {
                AdvancedSettings.tagConfigChanged += new EventHandler(((Mod)t.tag).UpdateExperimentalOptions);
                ((Mod)t.tag).ModConfigChanged += new EventHandler(AdvancedSettings.UpdateSafe);
            }
            
            // The cases cast the tag to Mod or Geo without checking, so a tag whose object type
            // does not match its _Model throws InvalidCastException. For example, an SMOD tag gets
            // basic, ArgosConfig and histogram wiring, while an SGEO2 tag uses
            // UpdateArgosConfigGeo2 and gets no histogram link.
            switch (t.tag._Model)
            {
                // A tag of model NA gets no configuration wiring beyond the handlers attached
                // above the switch.
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.NA:
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.GEO:
                    tagConfig.tagConfigChanged += new EventHandler<EventArgs>(((Geo)t.tag).UpdateBasicConfig);
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD:
                    tagConfig.tagConfigChanged += new EventHandler<EventArgs>(((Mod)t.tag).UpdateBasicConfig);
                    MissionSettings.tagConfigChanged += new EventHandler(((Mod)t.tag).UpdateArgosConfig);
                    HistogramSettings.tagConfigChanged += new EventHandler(((Mod)t.tag).UpdateHistogramConfig);
                    ((Mod)t.tag).ModConfigChanged += new EventHandler(MissionSettings.UpdateSafe);
                    ((Mod)t.tag).ArgosSettingsChanged += new EventHandler(ArgosConfig.data.TagConfigRead);
                    ((Mod)t.tag).HistogramSettingsChanged += new EventHandler(HistogramSettings.UpdateSafe);
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_B:
                    tagConfig.tagConfigChanged += new EventHandler<EventArgs>(((Mod)t.tag).UpdateBasicConfig);
                    MissionSettings.tagConfigChanged += new EventHandler(((Mod)t.tag).UpdateArgosConfig);
                    HistogramSettings.tagConfigChanged += new EventHandler(((Mod)t.tag).UpdateHistogramConfig);
                    ((Mod)t.tag).ModConfigChanged += new EventHandler(MissionSettings.UpdateSafe);
                    ((Mod)t.tag).ArgosSettingsChanged += new EventHandler(ArgosConfig.data.TagConfigRead);
                    ((Mod)t.tag).HistogramSettingsChanged += new EventHandler(HistogramSettings.UpdateSafe);
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_C:
                    tagConfig.tagConfigChanged += new EventHandler<EventArgs>(((Mod)t.tag).UpdateBasicConfig);
                    MissionSettings.tagConfigChanged += new EventHandler(((Mod)t.tag).UpdateArgosConfig);
                    HistogramSettings.tagConfigChanged += new EventHandler(((Mod)t.tag).UpdateHistogramConfig);
                    ((Mod)t.tag).ModConfigChanged += new EventHandler(MissionSettings.UpdateSafe);
                    ((Mod)t.tag).ArgosSettingsChanged += new EventHandler(ArgosConfig.data.TagConfigRead);
                    ((Mod)t.tag).HistogramSettingsChanged += new EventHandler(HistogramSettings.UpdateSafe);
                    break;
                // The SGEO2 and SGEO2B cases send mission edits through UpdateArgosConfigGeo2 and
                // leave HistogramSettings unconnected, to match the tabs that TagStatusChanged
                // shows for these models.
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SGEO2:
                    tagConfig.tagConfigChanged += new EventHandler<EventArgs>( ( ( Mod )t.tag ).UpdateBasicConfig );
                    MissionSettings.tagConfigChanged += new EventHandler( ( ( Mod )t.tag ).UpdateArgosConfigGeo2 );
                    ( ( Mod )t.tag ).ModConfigChanged += new EventHandler( MissionSettings.UpdateSafe );
                    ( ( Mod )t.tag ).ArgosSettingsChanged += new EventHandler( ArgosConfig.data.TagConfigRead );
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SGEO2B:
                    tagConfig.tagConfigChanged += new EventHandler<EventArgs>( ( ( Mod )t.tag ).UpdateBasicConfig );
                    MissionSettings.tagConfigChanged += new EventHandler( ( ( Mod )t.tag ).UpdateArgosConfigGeo2 );
                    ( ( Mod )t.tag ).ModConfigChanged += new EventHandler( MissionSettings.UpdateSafe );
                    ( ( Mod )t.tag ).ArgosSettingsChanged += new EventHandler( ArgosConfig.data.TagConfigRead );
                    break;
                case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.MOD_PERC1:
                    tagConfig.tagConfigChanged += new EventHandler<EventArgs>( ( ( Mod )t.tag ).UpdateBasicConfig );
                    MissionSettings.tagConfigChanged += new EventHandler( ( ( Mod )t.tag ).UpdateArgosConfig );
                    HistogramSettings.tagConfigChanged += new EventHandler( ( ( Mod )t.tag ).UpdateHistogramConfig );
                    ( ( Mod )t.tag ).ModConfigChanged += new EventHandler( MissionSettings.UpdateSafe );
                    ( ( Mod )t.tag ).ArgosSettingsChanged += new EventHandler( ArgosConfig.data.TagConfigRead );
                    ( ( Mod )t.tag ).HistogramSettingsChanged += new EventHandler( HistogramSettings.UpdateSafe );
                    break;
                default:
                    // Any other model wires only basic configuration, through the tag's own
                    // UpdateBasicConfig without a cast.
                    tagConfig.tagConfigChanged += new EventHandler<EventArgs>(t.tag.UpdateBasicConfig);
                    break;
            }
        }

        /// <summary>
        /// The Close command handler closes the window. The actual shutdown work runs from
        /// Window_Closed through the parameterless Exit.
        /// </summary>
        private void Exit(object target, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shuts down in a fixed order: menu, then controller stop, then both saves, then
        /// IOConnections closes last. If the ArgosConfig save fails, the message is shown and
        /// shutdown still carries on.
        /// </summary>
        private void Exit()
        {
            mainMenu.Exit();
            IOConnections.dockController.Stop();
            if (!ArgosConfig.Save())
                MessageBox.Show("The Argos IDs could not be saved.");
            ApplicationConfig.Save();
            IOConnections.Close();
        }

        /// <summary>
        /// Shows a percentage in the title only while a download or firmware upload is between 0
        /// and 100 exclusive. For example, progress 37 gives "SeaDock (37%) " followed by the
        /// version, and progress 0 or 100 gives the plain title. Progress events come from the
        /// dock's worker thread, so the call is queued on the dispatcher when made off the UI thread.
        /// </summary>
        public void UpdateTitle(object sender, opStateChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EventHandler<opStateChangedEventArgs>(UpdateTitle), sender, e);
                return;
            }
            // Both in-progress states use the same rule. Every other state, such as Idle after a
            // download, resets the title to the plain version text.
            int i ;
            switch (IOConnections.dockController.opState)
            {
                case DockControl.OperationState.DownloadInProcess:
                    i = IOConnections.dockController.progress;
                    if (i == 0 || i == 100)
                        this.Title = "SeaDock " + this.GetType().Assembly.GetName().Version.ToString();
                    else
                        this.Title = "SeaDock (" + i + "%) " + this.GetType().Assembly.GetName().Version.ToString();
                    break;
                case DockControl.OperationState.UploadFirmwareInProcess:
                    i = IOConnections.dockController.progress;
                    if (i == 0 || i == 100)
                        this.Title = "SeaDock " + this.GetType().Assembly.GetName().Version.ToString();
                    else
                        this.Title = "SeaDock (" + i + "%) " + this.GetType().Assembly.GetName().Version.ToString();
                    break;
                default:
                    this.Title = "SeaDock " + this.GetType().Assembly.GetName().Version.ToString();
                    break;
            }
            // The title is rebuilt from scratch on each call, so the beta suffix is added again
            // here as the constructor does.
            if (SeaDock.Properties.Settings.Default.IsBeta)
                this.Title += " BETA";
        }

        /// <summary>
        /// Always queues the work, even when called on the UI thread, and passes this window as
        /// sender in place of the controller.
        /// </summary>
        public void DockChangedSafe (object sender, EventArgs e)
        {            
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, DockChangedHandler, this, e);
        }

        /// <summary>
        /// Replaces the controller after a dock change. It detaches the old controller's menu and
        /// Cancel links, marks the old controller Disconnected, builds a new controller of the same
        /// dock type, rewires it and starts tag detection.
        /// </summary>
        public void DockChanged(object sender, EventArgs e)
        {
            // The menu and the Cancel button follow only the current controller.
            IOConnections.dockController.opStateChanged -= mainMenu.UpdateButtons;
            MyStatusBar.CancelButton.Click -= new RoutedEventHandler( IOConnections.dockController.cancel );
            // The replaced controller stops: its timers end themselves outside their own states.
            Formatter raw = IOConnections.dockController.rawCommsDisplay;
            IOConnections.dockController.opState = DockControl.OperationState.Disconnected;
            switch (IOConnections.dockController.dockType)
            {
                case DockControl.DockTypes.ZDOCK:
                    // A new controller object replaces the old one, so every handler from
                    // addDockEvents has to be attached again. The other handlers on the old
                    // controller stay attached to it.
                    IOConnections.dockController = new ZDockControl();
                    // Only the ZDOCK branch sets dockType. The default branch leaves a new
                    // DockControl with whatever dockType its constructor gives it.
                    IOConnections.dockController.dockType = DockControl.DockTypes.ZDOCK;
                    addDockEvents();
                    // The new controller is wired before its state is set to DetectTag, so the
                    // handlers from addDockEvents are already in place for that change.
                    IOConnections.dockController.opState = DockControl.OperationState.DetectTag;
                    break;
                default:
                    IOConnections.dockController = new DockControl();
                    addDockEvents();
                    IOConnections.dockController.opState = DockControl.OperationState.DetectTag;
                    break;
            }
            // The raw data window goes on showing what the new controller sends.
            IOConnections.dockController.rawCommsDisplay = raw;
        }

        /// <summary>
        /// Registered on opStateChanged, whose arguments are opStateChangedEventArgs, so e can be
        /// passed on to TagStatusChanged's typed parameter.
        /// </summary>
        public void TagStatusChangedSafe(object sender, EventArgs e)
        {// call update delegate in GUI thread
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, TagStatusChangedHandler, this, e);
        }
        
        public void TagStatusChanged(object sender, opStateChangedEventArgs e)
        {//change the gui tab visibility based on the tag model
            // Only the step from ReadConfig to Idle, which means a finished configuration read,
            // changes the tab set. The model is taken from the controller's current tag.
            if (e.oldState == DockControl.OperationState.ReadConfig && e.newState == DockControl.OperationState.Idle)
            {//tag was read, show mission settings tab if it is a mod tag
                switch(IOConnections.dockController.tag._Model)
                {
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD:
                        this.MissionSettingsTab.Visibility = Visibility.Visible;
                        this.HistogramTab.Visibility = Visibility.Visible;
                        this.HeartDisplay.Visibility = Visibility.Hidden;
                        break;
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_B:
                        this.MissionSettingsTab.Visibility = Visibility.Visible;
                        this.HistogramTab.Visibility = Visibility.Visible;
                        this.HeartDisplay.Visibility = Visibility.Hidden;
                        break;
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_C:
                        this.MissionSettingsTab.Visibility = Visibility.Visible;
                        this.HistogramTab.Visibility = Visibility.Visible;
                        this.HeartDisplay.Visibility = Visibility.Hidden;
                        break;
                    // SGEO2, SGEO2B and MOD_PERC1 leave HistogramTab and HeartDisplay as they
                    // were. After a no-tag state, that means HistogramTab stays collapsed and
                    // HeartDisplay stays visible.
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SGEO2:
                        this.MissionSettingsTab.Visibility = Visibility.Visible;
                        break;
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SGEO2B:
                        this.MissionSettingsTab.Visibility = Visibility.Visible;
                        break;
                    case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.MOD_PERC1:
                        this.MissionSettingsTab.Visibility = Visibility.Visible;
                        break;
                    default:
                        this.MissionSettingsTab.Visibility = Visibility.Collapsed;
                        this.HistogramTab.Visibility = Visibility.Collapsed;
                        this.HeartDisplay.Visibility = Visibility.Visible;
                        break;
                }
                // The advanced settings tab goes with the mission settings tab.
                this.AdvancedSettingsTab.Visibility = this.MissionSettingsTab.Visibility;
            }
            else if (e.newState <= DockControl.OperationState.DetectTag)
            {// no tag is connected, hide mission settings tab
                this.MissionSettingsTab.Visibility = Visibility.Collapsed;
                this.HistogramTab.Visibility = Visibility.Collapsed;
                this.AdvancedSettingsTab.Visibility = Visibility.Collapsed;
                this.HeartDisplay.Visibility = Visibility.Visible;
                Start_Tab.IsSelected = true;
            }
        }

        private void CloseCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Close is always enabled, whatever the controller's state.
            e.CanExecute = true;
        }

        private void idleTimerTick(object sender, EventArgs e)
        {
        }

        private void Erase_Click(object sender, RoutedEventArgs e)
        {
            // Answering No does nothing.
            if (MessageBox.Show("Are you sure you want to erase the tag?", "Erase Verification", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                MyStatusBar.Update(IOConnections.dockController.opState);
            }
        }

        private void SelectFile_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
            openFile.DefaultExt = "s19";
            openFile.Filter = "Firmware Files(*.s19) | *.s19";

            // The dialog's result is not checked. A cancelled dialog leaves FileName empty, and in
            // that case the controller's previous fileName is kept.
            openFile.ShowDialog();

            if (openFile.FileName == "")
                return;

            IOConnections.dockController.fileName = openFile.FileName;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Exit();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The update check runs after the window has loaded, so any update dialog appears over
            // the shown window.
            CheckForUpdate();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            Formatter form = IOConnections.dockController.rawCommsDisplay;
        }

        private void Start_Tab_GotFocus(object sender, RoutedEventArgs e)
        {
            // Each time the Start tab gets focus, the maximum log days in the tag configuration
            // panel are recalculated.
            tagConfig.UpdateMaxLogDays();
        }

        private void MissionSettingsTab_GotFocus(object sender, RoutedEventArgs e)
        {
            // Each time the mission settings tab gets focus, its packet load statistics are
            // refreshed.
            MissionSettings.UpdatePacketLoadStats();
        }

        /// <summary>
        /// Either Ctrl key together with one of seven letters calls the matching menu click handler
        /// directly, with this window as sender. Other keys, and letters pressed without Ctrl, are
        /// ignored.
        /// </summary>
        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
            {
                if (e.Key == Key.D)
                {   // ctrl+D - download all
                    mainMenu.Download_Click(this, new System.Windows.RoutedEventArgs());
                }
                else if (e.Key == Key.S)
                { // ctrl+S - download config data only
                    mainMenu.DownloadPartial_Click(this, new System.Windows.RoutedEventArgs());
                }
                else if (e.Key == Key.W)
                {   // ctrl+W - upload configuration
                    mainMenu.WriteSettings_Click(this, new System.Windows.RoutedEventArgs());
                }
                else if (e.Key == Key.R)
                {   // ctrl+R - read tag configuration
                    mainMenu.ReadSettings_Click( this, new System.Windows.RoutedEventArgs() );
                }
                else if (e.Key == Key.E)
                {   // ctrl+E - erase memory
                    mainMenu.EraseLogsBtn_Click(this, new System.Windows.RoutedEventArgs());
                }
                else if (e.Key == Key.L)
                {   // ctrl+L - load argos log
                    mainMenu.LoadArgosLogMenu_Click(this, new System.Windows.RoutedEventArgs());
                }
                else if (e.Key == Key.O)
                {   // ctrl+O - load config and argos log from seatag file.
                    mainMenu.OpenConfigLogsMenu_Click( this, new System.Windows.RoutedEventArgs() );
                }
            }
        }
    }
}
