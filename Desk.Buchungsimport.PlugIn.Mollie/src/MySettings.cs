/*
 * Holds the plugin's editable settings, each with a display name and some with a category; the
 * plugin checks them at the start of every import.
 */
using System.ComponentModel;

namespace Desk.Buchungsimport.PlugIn.Mollie
{
    public class MySettings
    {
        [Category("Dateiformat de/en"), DisplayName("Ländereinstellung")]
        public string culture { get; set; }

        [DisplayName("Steuercode")]
        public string Steuercode { get; set; }
        /// <summary>
        /// Compared with "ja" regardless of letter case; any other text books fees without tax.
        /// </summary>
        [DisplayName("Gebühr mit Steuer buchen (ja/nein)")]
        public string GebuehrMitSteuerBuchen { get; set; }

        [DisplayName("Sachkonto Mollie")]
        public string SachkontoMollie { get; set; }

        [DisplayName("Sachkonto Klärung")]
        public string SachkontoKlaerung { get; set; }

        [DisplayName("Sachkonto Gebühr")]
        public string SachkontoGebuehr { get; set; }

        [Category("Buchungserfassung"), DisplayName("Name der Sitzung")]
        public string SitzungName { get; set; }
    }
}
