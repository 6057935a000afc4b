/*
 * String settings for the Cdiscount plug-in, labelled and grouped for display by their DisplayName
 * and Category attributes; culture must be a culture name, because amounts are parsed with
 * CultureInfo.GetCultureInfo(culture), and an empty value stops the import.
 */
using System.ComponentModel;

namespace Desk.Buchungsimport.PlugIn.Cdiscount
{
    public class PlugIn_SettingsCdiscount
    {
        // "Dateiformat"
        [DisplayName("Ländereinstellung"), Category("Dateiformat de/en")]
        public string culture { get; set; }

        // Sachkonten
        [DisplayName("Sachkonto Cdiscount")]
        public string SachkontoCdiscount { get; set; }
        [DisplayName("Sachkonto Klärung")]
        public string SachkontoKlaerung { get; set; }
        [DisplayName("Sachkonto Gebühr")]
        public string SachkontoGebuehr { get; set; }
        [DisplayName("Sachkonto Andere Gebühr")]
        public string SachkontoAndereGebuehr { get; set; }


        // Buchungserfassung
        [DisplayName("Name der Sitzung"), Category("Buchungserfassung")]
        public string SitzungName { get; set; }
        [DisplayName("Steuercode")]
        public string Steuercode { get; set; }
        /// <summary>
        /// Only "ja", in any letter case, turns on tax for fee bookings; Steuercode is then used as
        /// their tax code.
        /// </summary>
        [DisplayName("Gebühr mit Steuer buchen (ja/nein)")]
        public string GebuehrMitSteuerBuchen { get; set; }
    }
}
