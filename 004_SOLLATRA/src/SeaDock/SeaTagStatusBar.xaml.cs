/*
 * Shows the dock's operation state as label text and background color, a progress bar and the
 * enabled state of a cancel button. State changes arrive as opStateChangedEventArgs; UpdateSafe
 * queues their handling onto the UI thread, and Update unwraps the new state and applies it
 * through one switch. Progress figures are read from the shared dock controller at the moment a
 * state is handled, not carried in the event.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using SOLLATRA.SeaTag.SeaLib.Docks;
using System.Windows.Threading;

namespace SeaDock
{
    /// <summary>
    /// Interaction logic for SeaTagStatusBar.xaml
    /// </summary>
    public partial class SeaTagStatusBar : UserControl
    {
        
        /// <summary>
        /// Matches the (sender, args) Update overload so the dispatcher can pass both arguments
        /// through.
        /// </summary>
        private delegate void UpdateStatus(object sender, opStateChangedEventArgs e);

        private UpdateStatus UpdateStatusHandler;

        public SeaTagStatusBar()
        {
            System.Timers.Timer dockTest = new System.Timers.Timer();
            dockTest.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);
            dockTest.Interval = 250;  //250 miliseconds
            // Binds to the (object, opStateChangedEventArgs) overload, which is chosen by the
            // delegate's signature.
            UpdateStatusHandler = new UpdateStatus(Update);

            InitializeComponent();
        }

        private void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            if (IOConnections.dockController.opState > DockControl.OperationState.Idle)
                StatusProgress.IsIndeterminate = true;
            else
                StatusProgress.IsIndeterminate = false;
        }

        /// <summary>
        /// Sets only the text; background, bar and Cancel stay as the last Update left them.
        /// </summary>
        public void SetState(string State)
        {
            StatusState.Content = State;
        }

        /// <summary>
        /// Touches controls directly, so it must run on the UI thread; UpdateSafe covers calls from
        /// other threads.
        /// </summary>
        public void Update(object sender, opStateChangedEventArgs e)
        {
            Update(e.newState);
        }
        public void UpdateSafe(object sender,opStateChangedEventArgs e)
        {
            // BeginInvoke queues the call and returns at once, so several state changes are
            // applied later in the order they were queued.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, UpdateStatusHandler, sender, e);
        }
        /// <summary>
        /// Changes the state and color of the status bar based on messages returned from the dock
        /// </summary>
        /// <param name="opState"></param>
        public void Update(DockControl.OperationState opState)
        {
            // Each case sets its own subset of controls; anything a case does not set keeps the
            // value from the previous state, and states with no case change nothing.
            switch (opState)
            {
                case DockControl.OperationState.Disconnected:
                    StatusProgress.Value = 0;
                    StatusProgress.IsIndeterminate = false;
                    StatusState.Background = Brushes.Red;
                    StatusState.Content = "Disconnected";
                    CancelButton.IsEnabled = false;
                    break;

                // The bar spins while the connection is tested, but the label stays red, as it is
                // when disconnected.
                case DockControl.OperationState.ConnectionTest:
                    StatusProgress.Value = 0;
                    StatusProgress.IsIndeterminate = true;
                    StatusState.Background = Brushes.Red;
                    StatusState.Content = "Connection Test";
                    CancelButton.IsEnabled = false;
                    break;


                // Sleep, Download and ReadConfig are the only states here that enable Cancel.
                case DockControl.OperationState.Sleep:
                    StatusProgress.Value = 0;
                    StatusProgress.IsIndeterminate = true;
                    StatusState.Background = Brushes.Red;
                    StatusState.Content = "Dock Sleep Mode";
                    CancelButton.IsEnabled = true;
                    break;

                case DockControl.OperationState.ConnectToTag:
                    // Determinate: the bar shows the controller's connectProgress as read at this
                    // moment.
                    StatusProgress.Value = IOConnections.dockController.connectProgress;
                    StatusProgress.IsIndeterminate = false;
                    StatusState.Background = Brushes.Yellow;
                    StatusState.Content = "Connecting";
                    CancelButton.IsEnabled = false;
                    break;

                case DockControl.OperationState.DetectTag:
                    StatusProgress.Value = 0;
                    StatusProgress.IsIndeterminate = true;
                    StatusState.Background = Brushes.Orange;
                    StatusState.Content = "Detecting";
                    CancelButton.IsEnabled = false;
                    break;

                case DockControl.OperationState.Charging:
                    StatusProgress.Value = 0;
                    StatusProgress.IsIndeterminate = true;
                    StatusState.Background = Brushes.GreenYellow;
                    StatusState.Content = "Charging";
                    CancelButton.IsEnabled = false;
                    break;

                case DockControl.OperationState.Idle:
                    StatusProgress.Value = 0;
                    StatusProgress.IsIndeterminate = false;
                    StatusState.Background = Brushes.Green;
                    StatusState.Content = "Connected";
                    CancelButton.IsEnabled = false;
                    break;

                // CancelButton is not set here, so it keeps whatever the previous state left.
                case DockControl.OperationState.Erase:
                    StatusProgress.Value = 0;
                    StatusProgress.IsIndeterminate = true;
                    StatusState.Background = Brushes.Green;
                    StatusState.Content = "Erasing tag";
                    break;

                case DockControl.OperationState.Download:
                    StatusProgress.Value = 0;
                    StatusProgress.IsIndeterminate = false;
                    StatusState.Background = Brushes.Green;
                    StatusState.Content = "Downloading";
                    CancelButton.IsEnabled = true;
                    break;

                // Sent repeatedly during a download: Content and CancelButton stay as the Download
                // case set them, the bar shows the controller's progress, and the tooltip reads,
                // for example, "42%".
                case DockControl.OperationState.DownloadInProcess:
                    StatusProgress.Value = IOConnections.dockController.progress;
                    StatusProgress.ToolTip = StatusProgress.Value + "%";
                    // Alternates green and GhostWhite on each progress update so the label
                    // flashes; the comparison is by reference against the brush this method
                    // assigns.
                    if (StatusState.Background == Brushes.Green)
                        StatusState.Background = Brushes.GhostWhite;
                    else
                    {
                        StatusState.Background = Brushes.Green;
                    }

                    break;
                // ReadConfig, WriteConfig, UploadTagFirmware and LoadArgosLog leave
                // StatusProgress.Value untouched and only switch the bar to indeterminate.
                case DockControl.OperationState.ReadConfig:
                    StatusState.Background = Brushes.Green;
                    StatusProgress.IsIndeterminate = true;
                    StatusState.Content = "Reading tag";
                    CancelButton.IsEnabled = true;
                    break;
                case DockControl.OperationState.WriteConfig:
                    StatusState.Background = Brushes.Green;
                    StatusProgress.IsIndeterminate = true;
                    StatusState.Content = "Writing options";
                    CancelButton.IsEnabled = false;
                    break;
                case DockControl.OperationState.UploadTagFirmware:
                    StatusState.Background = Brushes.Green;
                    StatusProgress.IsIndeterminate = true;
                    StatusState.Content = "Uploading Firmware";
                    CancelButton.IsEnabled = false;
                    break;
                // Unlike DownloadInProcess, this case leaves Content and the tooltip unchanged, so
                // the label keeps "Uploading Firmware" if that state came first.
                case DockControl.OperationState.UploadFirmwareInProcess:
                    StatusProgress.IsIndeterminate = false;
                    if (StatusState.Background == Brushes.Green)
                        StatusState.Background = Brushes.GhostWhite;
                    else
                        StatusState.Background = Brushes.Green;
                    // Read after the flash toggle; the bar was made determinate above, so this
                    // value is drawn.
                    StatusProgress.Value = IOConnections.dockController.progress;
                    break;
                case DockControl.OperationState.LoadArgosLog:
                    StatusState.Background = Brushes.Green;
                    StatusProgress.IsIndeterminate = true;
                    StatusState.Content = "Loading Argos Log";
                    CancelButton.IsEnabled = false;
                    break;
            }

        }
    }
}
