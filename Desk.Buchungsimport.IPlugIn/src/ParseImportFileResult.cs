/*
 * Carries what ParseImportFile returns: a StapelID, an Exception and an Info text.
 */
using System;

namespace Desk.Buchungsimport.IPlugIn
{
    public class ParseImportFileResult
    {
        /// <summary>
        /// Stores the arguments as given and checks none of them, so exception and info may be
        /// null.
        /// </summary>
        public ParseImportFileResult(int stapelID, Exception exception, string info)
        {
            this.StapelID = stapelID;
            this.Exception = exception; 
            this.Info = info;
        }

        public int StapelID { get; set; }
        public Exception Exception { get; set; }
        public string Info { get; set; }
    }
}
