/*
 * Holds the eBay import plugin's settings, labelled in German through System.ComponentModel
 * attributes that editors such as a property grid read. Every option, including account numbers
 * and the yes/no switch, is held as free text, and nothing here validates it.
 */
using System.ComponentModel;

namespace Desk.Buchungsimport.PlugIn.Ebay
{
public class PlugIn_SettingsEbay
    {
        /// <summary>
        /// This selects between the German and English report formats, which decides how dates and
        /// decimal amounts in DataEbay rows have to be read.
        /// </summary>
        [Category("Dateiformat de/en")]
        [DisplayName("Ländereinstellung")]
        public string culture { get; set; }

        [DisplayName("Sachkonto Ebay")]
        public string SachkontoEbay { get; set; }

        [DisplayName("Sachkonto Klärung")]
        public string SachkontoKlaerung { get; set; }

        [DisplayName("Steuercode")]
        public string Steuercode { get; set; }

        [DisplayName("Gebühr mit Steuer buchen (ja/nein)")]
        public string GebuehrMitSteuerBuchen { get; set; }

        [DisplayName("Sachkonto Gebühr")]
        public string SachkontoGebuehr { get; set; }

        [DisplayName("Sachkonto Internationale-Gebühr")]
        public string SachkontoInternationaleGebuehr { get; set; }

        [DisplayName("Sachkonto Andere Gebühr")]
        public string SachkontoAndereGebuehr { get; set; }


        [Category("Buchungserfassung")]
        [DisplayName("Name der Sitzung")]
        public string SitzungName { get; set; }
    }
}
