/*
 * Relays menu and button clicks to the shared dock controller, mostly by setting its operation
 * state, and enables or disables the action buttons as that state changes. The constructor hands
 * the shared dock port to the embedded port selector. State-change events come in through
 * UpdateButtons(object, args), which posts the new state to the Dispatcher; the work then runs in
 * the UpdateButtons(OperationState) overload on the UI thread, where buttons are switched per
 * state and per tag model. The remaining handlers open helper windows, send raw commands, start
 * external processes or check for updates.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Management;
using SOLLATRA.Communication.Serial;
using System.IO;
using System.Reflection;
using SOLLATRA.SeaTag.SeaLib.Docks.UI;
using SOLLATRA.SeaTag.SeaLib.Docks;
using SOLLATRA.SeaTag.SeaLib.Tags;
using SeaDock.User_Interface.Windows;
using SeaDock.User_Interface.Widgets;
using SOLLATRA.SeaTag.SeaLib.AutoUpdate;
using System.Windows.Threading;

namespace SeaDock
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : UserControl
    {

        /// <summary>
        /// Update manifest address that UpdateButton_Click passes to AutoUpdateDialog.
        /// </summary>
        private const string updateUrl = "https://www.tagvendor.example/WebSite/Files4Download/seatag/SeaDockAutoUpdateLatest.xml";
        /// <summary>
        /// The same Port object held by IOConnections; the constructor passes it on to the port
        /// selector.
        /// </summary>
        public Port dserial;                                                            

        public MainMenu()
        {
            InitializeComponent();
            // Built once so the event handler can hand a ready delegate to Dispatcher.BeginInvoke.
            UpdateButtonsHandler = new UpdateButtonsDel(UpdateButtons);

            //Comms and Old dock port
            dserial = IOConnections.dockPort;
            // SetPort keeps only the first port it is given, and it checks that port's radio
            // button only if the port is listed and opens.
            DockPortConfig.SetPort(dserial);
        }

        public void Exit()
        {
            // The selector sets rawDisplay back to null when that window closes, so a non-null
            // value means the window is still open.
            if (DockPortConfig.rawDisplay != null) DockPortConfig.rawDisplay.Close();
        }

        #region "Update Buttons for Operation State"

        private delegate void UpdateButtonsDel(DockControl.OperationState opState);
        private UpdateButtonsDel UpdateButtonsHandler;
        public void UpdateButtons(object sender, opStateChangedEventArgs e)
        {
            // BeginInvoke returns at once, and the button changes run later at Normal priority on
            // the UI thread, so the buttons can briefly lag behind the controller's state.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, UpdateButtonsHandler, e.newState);
        }

        /// <summary>
        /// Idle is the one state that turns action buttons on, and it does not clear them first, so
        /// any button it leaves alone keeps its previous state.
        /// </summary>
        public void UpdateButtons(DockControl.OperationState opState)
        {

            switch (opState)
            {
                case DockControl.OperationState.ConnectToTag:
                    UpdateFirmwareBtn.IsEnabled = false;
                    DisableActionButtons();
                    break;
                case DockControl.OperationState.DetectTag:
                    DisableActionButtons();
                    // DetectTag still allows a firmware upload, because a tag with no firmware is
                    // never detected.
                    UpdateFirmwareBtn.ToolTip = "A tag without firmware won't be detected but you can still upload firmware to it right now.";
                    UpdateFirmwareBtn.IsEnabled = true;
                    break;
                case DockControl.OperationState.Sleep:
                    DisableActionButtons();
                    // In Sleep the wake button is the only action left enabled.
                    WakeDockBtn.IsEnabled = true;
                    break;
                case DockControl.OperationState.Idle:
                    UpdateFirmwareBtn.ToolTip = "Upgrade your tag's software.";
                    UpdateFirmwareBtn.IsEnabled = true;
                    // A full download is offered only when the tag expects packets. For example, a
                    // count of 0 leaves DLLogsBtn as an earlier state left it.
                    if (IOConnections.dockController.tag.basicConfig.ExpectedPacketCount > 0)
                        DLLogsBtn.IsEnabled = true;
                    DLLogsPartialBtn.IsEnabled = true;
                    EraseLogsBtn.IsEnabled = true;
                    ReadSettingsBtn.IsEnabled = true;
                    SaveSettingsBtn.IsEnabled = true;

                    // Per model: GEO and GEO_B gain the calibration report, the three SMOD models
                    // also gain the release and sensor tests, and MOD_PERC1 gains the calibration
                    // report and sensor test.
                    switch (IOConnections.dockController.tag._Model)
                    {
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.GEO:
                            CalReportBtn.IsEnabled = true;
                            break;
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.GEO_B:
                            CalReportBtn.IsEnabled = true;
                            break;
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD:
                            ReleaseTestBtn.IsEnabled = true;
                            SensorTestBtn.IsEnabled = true;
                            CalReportBtn.IsEnabled = true;
                            break;
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_B:
                            ReleaseTestBtn.IsEnabled = true;
                            SensorTestBtn.IsEnabled = true;
                            CalReportBtn.IsEnabled = true;
                            break;
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.SMOD_C:
                            ReleaseTestBtn.IsEnabled = true;
                            SensorTestBtn.IsEnabled = true;
                            CalReportBtn.IsEnabled = true;
                            break;
                        case SOLLATRA.SeaTag.SeaLib.Tags.Tag.TagModel.MOD_PERC1:
                            CalReportBtn.IsEnabled = true;
                            SensorTestBtn.IsEnabled = true;
                            CalReportBtn.IsEnabled = true;
                            break;
                        // For other models the release test is the only button switched off.
                        default:
                            ReleaseTestBtn.IsEnabled = false;
                            break;
                    }
                    break;
                // Every state not listed above, such as Download or Erase, leaves all action
                // buttons disabled.
                default:
                    DisableActionButtons();
                    break;
            }
        }

        /// <summary>
        /// Turns off all ten action buttons, the wake button among them.
        /// </summary>
        private void DisableActionButtons()
        {
            UpdateFirmwareBtn.IsEnabled = false;
            DLLogsBtn.IsEnabled = false;
            DLLogsPartialBtn.IsEnabled = false;
            EraseLogsBtn.IsEnabled = false;
            ReadSettingsBtn.IsEnabled = false;
            SaveSettingsBtn.IsEnabled = false;
            WakeDockBtn.IsEnabled = false;
            ReleaseTestBtn.IsEnabled = false;
            SensorTestBtn.IsEnabled = false;
            CalReportBtn.IsEnabled = false;
        }


        #endregion
        private void UploadTagFirmware_Click(object sender, RoutedEventArgs e)
        {
            // Try to close the raw window
            if (IOConnections.dockController.rawCommsDisplay != null)
                IOConnections.dockController.rawCommsDisplay.Close();
            // Assigning opState is how these handlers ask the controller for work.
            IOConnections.dockController.opState = DockControl.OperationState.UploadTagFirmware;
        }

        public void Download_Click(object sender, RoutedEventArgs e)
        {
            // Clears any range left by an earlier partial download, so this download covers the
            // full log.
            IOConnections.dockController.tag._PartialDLOptions.Enabled = false;
            IOConnections.dockController.opState = DockControl.OperationState.Download;
        }

        public void DownloadPartial_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before the dialog opens, so cancelling it leaves no partial range enabled.
            IOConnections.dockController.tag._PartialDLOptions.Enabled = false;
            PartialDownloadDialog partialDialog = new PartialDownloadDialog();
            partialDialog.ShowDialog();
            // A download starts only if the dialog was accepted and its options are enabled.
            // Otherwise nothing changes.
            if (partialDialog.DialogResult == true && partialDialog.options.Enabled == true)
            {
                IOConnections.dockController.tag._PartialDLOptions = partialDialog.options;
                IOConnections.dockController.opState = DockControl.OperationState.Download;
            }
        }

        public void ReadSettings_Click(object sender, RoutedEventArgs e)
        {
            IOConnections.dockController.opState = DockControl.OperationState.ReadConfig;
        }

        public void WriteSettings_Click(object sender, RoutedEventArgs e)
        {
            // If checkConfig fails, no write is requested.
            if (IOConnections.dockController.tag.checkConfig())
            {
                IOConnections.dockController.opState = DockControl.OperationState.WriteConfig;
            }
        }

        private About aboutWindow;
        private void About_Click(object sender, RoutedEventArgs e)
        {
            // Keeps to one About window: a new one opens only when none exists or the last one is
            // no longer visible.
            if (!(aboutWindow == null) && aboutWindow.IsVisible == true) return;
            aboutWindow = new About();
            aboutWindow.Show();
        }

        private void ZDockRadio_Click(object sender, RoutedEventArgs e)
        {
            IOConnections.dockController.dockType = DockControl.DockTypes.ZDOCK;
        }

        private void SDockRadio_Click(object sender, RoutedEventArgs e)
        {
            IOConnections.dockController.dockType = DockControl.DockTypes.SDOCK1;
        }


        public void EraseLogsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to erase the logs from your tag?", "Confirm Erase", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                IOConnections.dockController.opState = DockControl.OperationState.Erase;
        }

        private void UpdateDockFirmwareBtn_Click(object sender, RoutedEventArgs e)
        {
            IOConnections.dockController.opState = DockControl.OperationState.UploadDockFirmware;
        }

        private void WakeDockBtn_Click(object sender, RoutedEventArgs e)
        {
            IOConnections.dockController.opState = DockControl.OperationState.DetectTag;
        }

        private void ReleaseTestBtn_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation before the release test is requested.
            if (MessageBox.Show("Are you sure you want to trigger the release? This will trigger the release 10 minutes from now.", "Trigger Release", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                IOConnections.dockController.opState = DockControl.OperationState.ReleaseTest;
        }

        #region "Open Logs Viewer Menu"
        private ArgosLogLoader argosLoader;
        public void LoadArgosLogMenu_Click(object sender, RoutedEventArgs e)
        {
            // Check if the window is visible
            if (!(argosLoader == null) && argosLoader.IsVisible == true) return;

            argosLoader = new ArgosLogLoader();
            argosLoader.Show();
        }
        #endregion

        private void SensorTestBtn_Click(object sender, RoutedEventArgs e)
        {
            //Reveal the Raw Display, and send the command.
            DockPortConfig.ShowRaw_Click(this, new RoutedEventArgs());
            // Commands go out as text ending in CR LF. The raw display is shown first so the reply
            // can be seen.
            IOConnections.dockController.CmdOut("$B,0,SR\r\n");
        }

        private void CalReportBtn_Click(object sender, RoutedEventArgs e)
        {
            //Reveal the Raw Display, and send the command.
            DockPortConfig.ShowRaw_Click(this, new RoutedEventArgs());
            IOConnections.dockController.CmdOut("$B,0,CR\r\n");
        }

        #region "Open Log Files Directory for Configuration Readouts"

        public void OpenConfigLogsMenu_Click(object sender, RoutedEventArgs e)
        {
            // The folder is Logs\TagConfigs under the folder that holds the running executable.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            path += "\\Logs\\TagConfigs\\";
            System.Diagnostics.Process.Start("explorer.exe", path);
        }

        #endregion

        private void FAQ_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://203.0.113.10/FAQ/categories/SeaTag/");
        }

        private void Facebook_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.facebook.com/tagvendorpage");
        }

        private void SOLLATRAWebsite_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.tagvendor.example");
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {

            if (AutoUpdateDialog.ShowIfUpdateAvailable(SeaDock.Properties.Settings.Default, updateUrl))
            {
                System.Windows.Forms.MessageBox.Show("SeaDock is already up to date.");
            }
        }

        private void NoiseTestDockBtn_Click(object sender, RoutedEventArgs e)
        {
            IOConnections.dockController.doNoiseTest();
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private void OpenLogFolder_Click_1(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(Log.DefaultLogFolder);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // grab updates
            try
            {
              // Looks up the update list published for the application name "SeaDock".
              GardeVia.Core.ApplicationUpdates.ApplicationType up = GardeVia.Core.UpdateReader.GetUpdatesForApplication("SeaDock");



              // A null result is thrown as an exception, so the catch below shows the error
              // message.
              if (up == null) throw new Exception("No Updates");

              // Compares the running entry assembly's version with the highest UpdateVersion
              // listed. For example, 1.2 running against a highest listing of 1.3 reports an
              // update.
              if (System.Reflection.Assembly.GetEntryAssembly().GetName().Version < up.Update.Max((x) => { return x.UpdateVersion; }))
                MessageBox.Show("An update is available.");
              else
                MessageBox.Show("Application is up to date.");
            }
            catch (Exception)
            {
              MessageBox.Show("An error occured when checking for updates.");
            }
        }


    }

}
