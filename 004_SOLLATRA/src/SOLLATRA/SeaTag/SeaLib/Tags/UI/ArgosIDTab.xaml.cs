/*
 * Shows the Argos transmitter list from ArgosConfig.data.Radios in an editable grid and keeps that
 * shared list in step with the grid. The constructor copies the radios into a local list and wraps
 * it in the default collection view. It routes the view's add and remove notifications to
 * TransmittersChanged, which repeats them on Radios. Every mirrored add or remove, and every
 * property edit of a transmitter, calls On_radiosChanged so listeners of the shared config hear
 * about it. A lock button switches the grid's editability and stores that choice in DockConfig.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Threading;
using SOLLATRA.SeaTag.SeaLib.Docks;
using System.Collections.Specialized;

namespace SOLLATRA.SeaTag.SeaLib.Tags.UI
{
    /// <summary>
    /// Interaction logic for ArgosIDTab.xaml
    /// </summary>
    public partial class ArgosIDTab : UserControl
    {

        public ICollectionView Transmitters { get; private set; }

        /// <summary>
        /// Filled with the entries of Radios; only additions and removals made through the view are
        /// copied back, by TransmittersChanged.
        /// </summary>
        public List<Transmitter> _transmitters;


        public ArgosIDTab()
        {
            int len = ArgosConfig.data.Radios.Count; // this is the default list

            // initialize list of transmitters
            _transmitters = new List<Transmitter>();
            foreach(Transmitter transmitter in ArgosConfig.data.Radios)
            {
                _transmitters.Add(transmitter);
                // Edits to a transmitter's properties reach ArgosIDTab_PropertyChanged, which
                // announces them as a change to Radios.
                transmitter.PropertyChanged += new PropertyChangedEventHandler(ArgosIDTab_PropertyChanged);
            }
            ArgosConfig.data.On_radiosChanged(new EventArgs());

            // setup notifying collection view
            Transmitters = CollectionViewSource.GetDefaultView(_transmitters);
            Transmitters.CollectionChanged += new NotifyCollectionChangedEventHandler(TransmittersChanged);

            // Set before InitializeComponent so the XAML bindings to Transmitters find this
            // control as their source.
            this.DataContext = this;

            InitializeComponent();

            // Read after InitializeComponent because ArgosIDData and LockButton exist only once
            // the XAML is loaded.
            if (DockConfig.data.ArgosTableLocked)
            {
                ArgosIDData.IsEnabled = false;
                LockButton.Content = "Unlock Table";
            }
            else
            {
                ArgosIDData.IsEnabled = true;
                LockButton.Content = "Lock Table";
            }
        }

        // called when a transmitter in the dataGrid has changed
        public void TransmittersChanged(object sender,NotifyCollectionChangedEventArgs e)
        {
            Transmitter tContainer = new Transmitter();
            Type ttype = tContainer.GetType();

            ///e.Action = 0 for Add
            ///e.Action = 1 for Remove
            ///e.Action = 2 for Replace
            ///e.Action = 3 for Move
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if(e.NewItems != null)
                {
                    // Only the first new item's exact runtime type is checked; if it is not
                    // Transmitter, none of the batch is mirrored.
                    if(e.NewItems[0].GetType() == ttype)
                    {
                        for(int i=0;i<e.NewItems.Count;i++)
                        {
                            // Each added row is appended to Radios, announced, and subscribed so
                            // that its later edits are announced too.
                            ArgosConfig.data.Radios.Add((Transmitter)e.NewItems[i]);
                            ArgosConfig.data.On_radiosChanged(new EventArgs());
                            ((Transmitter)e.NewItems[i]).PropertyChanged += new PropertyChangedEventHandler(ArgosIDTab_PropertyChanged);
                        }
                    }
                }
            }
            else if(e.Action == NotifyCollectionChangedAction.Remove)
            {
                // An exception here, such as null OldItems or an item that is not a Transmitter,
                // is swallowed, leaving Radios as far as the loop got.
                try
                {
                    foreach (Transmitter t in e.OldItems)
                    {
                        ArgosConfig.data.Radios.Remove(t);
                        ArgosConfig.data.On_radiosChanged(new EventArgs());
                    }
                }
                catch
                { }
            }

            NotifyCollectionChangedAction naction = e.Action;

        }

        private void ArgosIDTab_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ArgosConfig.data.On_radiosChanged(new EventArgs());
        }


        private void DockData_Error(object sender, ValidationErrorEventArgs e)
        {
        }

        private void LockButton_Click(object sender, RoutedEventArgs e)
        {
            // The grid's current enabled state decides the direction; the new flag goes into
            // DockConfig.data and is saved at once, which is where the constructor reads it.
            if(ArgosIDData.IsEnabled)
            {
                DockConfig.data.ArgosTableLocked = true;
                ArgosIDData.IsEnabled = false;
                LockButton.Content = "Unlock Table";
                DockConfig.Save();
            }
            else
            {
                DockConfig.data.ArgosTableLocked = false;
                ArgosIDData.IsEnabled = true;
                LockButton.Content = "Lock Table";
                DockConfig.Save();
            }
        }
    }
}
