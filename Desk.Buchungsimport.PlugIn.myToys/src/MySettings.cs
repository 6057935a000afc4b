/*
 * Settings of the plug-in, labelled for editing by their DisplayName and Category attributes.
 * ParseImportFile rejects an empty culture and validates the three Sachkonto values before reading
 * the file.
 */
using Desk.Buchungsimport.PlugIn.myToys.Properties;
using System.Drawing.Design;

namespace Desk.Buchungsimport.PlugIn.myToys
{
    public class MySettings
    {
  
        /// <summary>
        /// Passed to the row transformation to read amounts and dates.
        /// </summary>
        [System.ComponentModel.Category("Dateiformat de/en")]
        [System.ComponentModel.DisplayName("Ländereinstellung")]
        public string culture { get; set; }

        [System.ComponentModel.DisplayName("Sachkonto myToys")]
        public string SachkontomyToys { get; set; }

        [System.ComponentModel.DisplayName("Sachkonto Klärung")]
        public string SachkontoKlaerung { get; set; }


        [System.ComponentModel.DisplayName("Sachkonto Gebühr")]
        public string SachkontoGebuehr { get; set; }


        /// <summary>
        /// Used both for the Init call and as SitzungsName of every booking.
        /// </summary>
        [System.ComponentModel.Category("Buchungserfassung")]
        [System.ComponentModel.DisplayName("Name der Sitzung")]
        public string SitzungName { get; set; }
    }
}
