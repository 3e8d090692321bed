using System;
namespace GardeVia.Core.UI
{

    public class StartupNextInstanceEventArgs : EventArgs
    {
        private readonly string[] m_Args;
        /// <summary>
        /// Gets or sets whether the already running instance of the application should be
        /// brought to the foreground.
        /// </summary>
        public bool BringToForeground { get; set; }

        /// <summary>
        /// Gets the commandline arguments for the second instance of the application.
        /// </summary>
        public string[] Args
        {
            get { return m_Args; }
        }

        /// <summary>
        /// Defaults to bringing the running instance to the foreground.
        /// </summary>
        public StartupNextInstanceEventArgs(string[] args) : this(args, true)
        { }

        public StartupNextInstanceEventArgs(string[] args, bool bringToFront)
        {
            // A null argument list becomes an empty array, so Args never returns null.
            if (args == null)
            {
                args = new string[0];
            }
            m_Args = args;
            this.BringToForeground = bringToFront;
        }

    }
}
