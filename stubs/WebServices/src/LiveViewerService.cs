// Stand-in for the com.belnetix LiveViewerService web-service proxy and its server: each status sent is
// appended as a line to a local file (setting LiveViewerStatusFile).
using System;
using System.Globalization;
using System.IO;

namespace ArmadilloWizardLib.com.belnetix.services.LiveViewerService
{
    public class AGMStatus
    {
        public DateTime Timestamp { get; set; }
        public string AGMName { get; set; }
        public string Details { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Source { get; set; }
    }

    /// <summary>
    /// The server's answer; Message is never null.
    /// </summary>
    public class Result
    {
        public bool IsError { get; set; }
        public string Message { get; set; }
    }

    public class LiveViewerService
    {
        public const string SETTING_STATUS_FILE = "LiveViewerStatusFile";

        private static readonly object _lock = new object();

        /// <summary>
        /// The file the statuses go to: the setting LiveViewerStatusFile, else
        /// LiveViewerStatus.txt in the temporary folder.
        /// </summary>
        public static string StatusFile
        {
            get
            {
                string file = Settings.Read(SETTING_STATUS_FILE);
                if (String.IsNullOrEmpty(file))
                    file = Path.Combine(Path.GetTempPath(), "LiveViewerStatus.txt");
                return file;
            }
        }

        /// <summary>
        /// Appends the status as one tab-separated line: timestamp (round-trip format), AGM name,
        /// latitude, longitude (invariant culture), source, details; tabs and line breaks inside a
        /// field become spaces. A file that cannot be written gives an error result.
        /// </summary>
        public Result AddAGMStatus(AGMStatus status)
        {
            Result result = new Result();
            result.Message = "";
            string line = String.Join("\t", new string[]
            {
                status.Timestamp.ToString("o", CultureInfo.InvariantCulture),
                _Field(status.AGMName),
                status.Latitude.ToString("R", CultureInfo.InvariantCulture),
                status.Longitude.ToString("R", CultureInfo.InvariantCulture),
                _Field(status.Source),
                _Field(status.Details)
            });
            try
            {
                lock (_lock)
                {
                    File.AppendAllText(StatusFile, line + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                result.IsError = true;
                result.Message = "Could not store the status: " + ex.Message;
            }
            return result;
        }

        private static string _Field(string value)
        {
            return (value ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }
    }
}
