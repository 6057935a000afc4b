/*
 * Holds the plug-in's user settings as strings, labelled for a property editor by Category and
 * DisplayName; Saferpay checks the three accounts, the culture and the tax pair before an import
 * and reads the rest while building postings.
 */
using System.ComponentModel;

namespace Desk.Buchungsimport.PlugIn.Saferpay
{
    public class MySettings
    {
        [Category("Dateiformat de/en")]
        [DisplayName("Ländereinstellung")]
        public string culture { get; set; }

        /// <summary>
        /// Debit account of every payment and fee posting the import builds.
        /// </summary>
        [DisplayName("Sachkonto Saverpay")]
        public string SachkontoKlarna { get; set; }

        [DisplayName("Sachkonto Klärung")]
        public string SachkontoKlaerung { get; set; }

        [DisplayName("Sachkonto Gebühr")]
        public string SachkontoGebuehr { get; set; }


        [Category("Buchungserfassung")]
        [DisplayName("Name der Sitzung")]
        public string SitzungName { get; set; }


        [Category("Buchungserfassung")]
        [DisplayName("Referenzfeld")]
        public string Referenzfeld { get; set; }


        [DisplayName("Steuercode")]
        public string Steuercode { get; set; }


        /// <summary>
        /// Only the value JA, in any letter case, books the fee with Steuercode.
        /// </summary>
        [DisplayName("Gebühr mit Steuer buchen (ja/nein)")]
        public string GebuehrMitSteuerBuchen { get; set; }

    }
}
