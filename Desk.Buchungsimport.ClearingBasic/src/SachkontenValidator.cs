/*
 * Checks a list of general ledger account numbers with BasicTools.SachkontoExist and collects one
 * message line for each account that does not exist. It returns true only when no account is
 * missing.
 */
using System.Collections.Generic;
using System;

namespace Desk.Buchungsimport.ClearingBasic
{
    public static class SachkontenValidator
    {
        /// <summary>
        /// An empty list returns true with an empty message. A duplicate missing account is
        /// reported once for each occurrence.
        /// </summary>
        public static bool exists(List<string> Sachkonten, out string SachkontenFehler)
        {
            SachkontenFehler = string.Empty;
            string Fehler = string.Empty;
            Sachkonten.ForEach(sachkonto => 
            {
                if (!BasicTools.SachkontoExist(sachkonto))
                    Fehler +="Sachkonto "+ sachkonto+ " existiert nicht" + Environment.NewLine;
            });
            SachkontenFehler = Fehler;
            return string.IsNullOrEmpty(SachkontenFehler);
        }
    }
}
