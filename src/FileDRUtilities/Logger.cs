using System;
using System.IO;

namespace Utilities
{
    /// <summary>
    /// Log of the tool: FileDRUtilities.log in the temp folder
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// One file shared by every run and every thread, only ever appended to here.
        /// </summary>
        private static readonly string logFile = Path.Combine(Path.GetTempPath(), "FileDRUtilities.log");
        private static readonly object logLock = new object();

        /// <summary>
        /// Appends a timestamped line to the log
        /// </summary>
        /// <param name="message">Text of the line</param>
        public static void WriteToLog(string message)
        {
            // The lock keeps lines from threads of this process whole; it does nothing about other
            // processes writing the same file.
            lock (logLock)
            {
                File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
        }

        /// <summary>
        /// Appends a timestamped line to the log, marked as info
        /// </summary>
        /// <param name="message">Text of the line</param>
        public static void WriteToFileInfo(string message)
        {
            WriteToLog("INFO: " + message);
        }
    }
}
