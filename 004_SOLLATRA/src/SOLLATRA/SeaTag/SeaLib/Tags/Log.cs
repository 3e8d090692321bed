using System;
using System.IO;

using SOLLATRA.SeaTag.SeaLib;
using static SOLLATRA.SeaTag.SeaLib.Docks.Protocol;

namespace SOLLATRA.SeaTag.SeaLib.Tags
{
    /// <summary>
    /// A simple interface around a stream writer, to provide a unified place to "log" the real time status of the tag interface.
    /// </summary>
    public class Log : IDisposable
    {
        /// <summary>
        /// Guards Dispose so the writer is only disposed while this flag is false.
        /// </summary>
        bool _isDisposed = false;
        StreamWriter _logWriter;
        /// <summary>
        /// This is the Documents and Settings\User\Personal\GardeVia Systems\SeaDock\SeaTag Logs path.  This is where all the log files will go.
        /// </summary>                
        public static String DefaultLogFolder
        {
            get 
            {
                // Built from the user's Personal (Documents) folder. It is not created here.
                return System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\GardeVia Systems\SeaDock\SeaTag Logs";
            }
        }

        /// <summary>
        /// Constructor.  Requires a target tag (reference to Tag object) and a complete path.
        /// </summary>
        /// <remarks>
        /// <para>You can create a valid path by starting with <see cref="DefaultLogFolder"/> and appending a file name of the form
        /// SL_123_20110101_00_00_00.txt for serial number SL_123 with a timestamp at the beginning of operations.
        /// </para>
        /// <para>
        /// Use the Path.Combine command of the System.IO.Path class to safely and correctly combine your filename and path
        /// </para>
        /// </remarks>
        /// <param name="targetTag">The tag (reference to Tag object) this log is being opened for</param>
        /// <param name="logPath">The full path of the log file to create.</param>
        public Log(Tag targetTag, String logPath)
        {
            // CreateText overwrites any existing file at logPath rather than appending.
            _logWriter = File.CreateText(logPath);

            _logWriter.WriteLine("GardeVia Systems LLC SeaTag Log File");
            // Records the assembly version of the tag's concrete type, which identifies the
            // library build that produced the log.
            _logWriter.WriteLine("Log from SeaLib version: {0}", targetTag.GetType().Assembly.GetName().Version);
            _logWriter.WriteLine("Tag Serial Number: {0}", targetTag.ID);
        }

        /// <summary>
        /// Writes the ToString() output of the provided packet onto a new line in the log file.
        /// </summary>
        /// <param name="packet">Reference to Packet to log</param>
        public void WritePacket(Packet packet)
        {
            // One line per packet. The format is whatever the packet's ToString override returns.
            _logWriter.WriteLine(packet.ToString());
        }

        /// <summary>
        /// Flushes and closes the log file.
        /// </summary>
        public void Dispose()
        {
            if (!_isDisposed)
            {
                _logWriter.Dispose();
            }
        }
    }
}
