using System;
using System.IO;

namespace Desk.Buchungsimport.Tools
{
    /// <summary>
    /// Appends dated lines to the import log, Desk.Buchungsimport.log in the user's temp folder.
    /// </summary>
    public static class Logger
    {
        public static readonly string LogFile = Path.Combine(Path.GetTempPath(), "Desk.Buchungsimport.log");

        public static void LogInformation(string message, object details = null)
        {
            Write(details == null ? message : message + " " + details);
        }

        public static void LogException(Exception exception, string message = null)
        {
            Write((message == null ? "" : message + " ") + exception);
        }

        private static void Write(string text)
        {
            try
            {
                File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
            }
            catch (IOException)
            {
            }
        }
    }
}
