/*
 * Writes a Trace message naming the method that called TraceCurrentCallsite, read from stack frame
 * 1, through the NLog logger "ProgramTrace".
 */
using System;
using NLog;
using System.Diagnostics;

namespace SeaDock.Config_Files
{
    public class Logging
    {
        public static void TraceCurrentCallsite()
        {
            Logger log = LogManager.GetLogger("ProgramTrace");
            StackFrame frame = (new StackTrace()).GetFrame(1);
            log.Trace(String.Format("Executing {0}", frame.GetMethod().Name));
        }
    }
}
