using System;
using System.IO;
using System.Text;

namespace RennoRio.Business
{
    /// <summary>
    /// Writes the program's log file (DorbeRex.log in GlobalController.OutputPath) and hands every
    /// message to the log subscribers.
    /// </summary>
    public static class Logger
    {
        private static readonly StringBuilder pending = new StringBuilder();
        private static readonly object logLock = new object();

        /// <summary>
        /// Raised with each message that is written, as a line with its line end.
        /// </summary>
        public static event EventHandler<GlobalLogEventArgs> logReady;

        public static string LogFile
        {
            get { return Path.Combine(GlobalController.OutputPath ?? Path.GetTempPath(), GlobalController.ApplicationName + ".log"); }
        }

        /// <summary>
        /// Logs a message when logging is on.
        /// </summary>
        public static void WriteLog(string message)
        {
            WriteLog(message, false);
        }

        /// <summary>
        /// Logs a message; an important one is written even when logging is off.
        /// </summary>
        public static void WriteLog(string message, bool isImportant)
        {
            if (isImportant || GlobalController.IsLogging)
            {
                Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message);
            }
        }

        /// <summary>
        /// Logs an error, always, and adds it to GlobalController.Errors.
        /// </summary>
        public static void WriteError(string error)
        {
            Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ERROR " + error);
            GlobalController.AddError(error);
            FlushLogs();
        }

        /// <summary>
        /// Appends the messages not yet written to the log file.
        /// </summary>
        public static void FlushLogs(object state = null)
        {
            lock (logLock)
            {
                if (pending.Length == 0)
                {
                    return;
                }
                try
                {
                    File.AppendAllText(LogFile, pending.ToString());
                    pending.Clear();
                }
                catch (IOException)
                {
                    // The file is busy: the messages stay pending for the next flush.
                }
            }
        }

        private static void Write(string line)
        {
            bool flush;
            lock (logLock)
            {
                pending.AppendLine(line);
                flush = pending.Length > 8192;
            }
            logReady?.Invoke(null, new GlobalLogEventArgs(line + Environment.NewLine));
            if (flush)
            {
                FlushLogs();
            }
        }
    }
}
