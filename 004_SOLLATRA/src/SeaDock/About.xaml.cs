/*
 * Window that, once its XAML content is built, shows the version number of the assembly holding
 * its runtime type in a label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using SOLLATRA.SeaTag.SeaLib.Docks;
using SOLLATRA.Communication.Serial;
using Microsoft.Win32;

namespace SeaDock
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        
        #region methods
        /// <summary>
        /// Constructor
        /// </summary>
        public About()
        {
            // Must run first, because it creates aboutMenuVersion, which the next line writes to.
            InitializeComponent();
            aboutMenuVersion.Content = this.GetType().Assembly.GetName().Version.ToString();
        }

        #endregion

        
    }
}
