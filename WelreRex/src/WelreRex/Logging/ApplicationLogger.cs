using System;
using System.Diagnostics;
using System.Threading;

namespace WelreRex.Logging
{
    /// <summary>
    /// Process-wide message log. Every line is timestamped and written through System.Diagnostics.Trace,
    /// so the host chooses where it goes by adding trace listeners.
    /// </summary>
    /// <remarks>Thread safe. Log never throws: it is called from catch blocks, worker threads and finalizers.</remarks>
    public class ApplicationLogger
    {
        #region Enumerations

        public enum Severity
        {
            Debug,
            Info,
            Warning,
            MinorError,
            Error,
            Critical,

            // Other spellings used by callers
            DEBUG = Debug,
            INFO = Info,
            WARN = Warning,
            WARNING = Warning,
            ERR = Error,
            ERROR = Error,
            ERRORR = Error,
            EXCEPTION = Error
        }

        #endregion

        #region Private Data

        private static readonly ApplicationLogger _instance = new ApplicationLogger();
        private readonly object _lock = new object();
        private static readonly string[] _severityNames = { "Debug", "Info", "Warning", "MinorError", "Error", "Critical" };

        #endregion

        #region Constructor

        protected ApplicationLogger()
        {
        }

        #endregion

        #region Properties

        public static ApplicationLogger Instance
        {
            get { return _instance; }
        }

        #endregion

        #region Public Methods

        public void Log(string msg)
        {
            Log(msg, Severity.Info);
        }

        public void Log(Exception ex)
        {
            Log(ex == null ? "" : ex.GetType().Name + ": " + ex.Message + Environment.NewLine + ex.StackTrace, Severity.Error);
        }

        public void Log(string msg, Exception ex)
        {
            Log(msg + (ex == null ? "" : ": " + ex.GetType().Name + ": " + ex.Message + Environment.NewLine + ex.StackTrace), Severity.Error);
        }

        public void Log(string msg, Severity sev)
        {
            try
            {
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + Thread.CurrentThread.ManagedThreadId + "] "
                    + _severityNames[(int)sev] + ": " + msg;

                lock (_lock)
                {
                    Trace.WriteLine(line);
                }
            }
            catch
            {
                // Logging must never take the caller down.
            }
        }

        #endregion
    }
}
