/*
 * Describes one row of an eBay transaction report in CSV form so that LINQtoCSV can fill it. Each
 * property is bound to a column by the header text in its CsvColumnAttribute, not by the
 * property's own name or its position. Every value is kept as a string, so amounts, rates, counts
 * and dates arrive unparsed, and whoever reads these objects has to convert them. The class holds
 * no logic and no shared state, and each parsed row is an independent instance.
 */
using System.Collections.Concurrent;
using System.Drawing;
using Desk.Buchungsimport;
using Desk.Buchungsimport.ClearingBasic;
using Desk.Buchungsimport.IPlugIn;
using LINQtoCSV;
using Newtonsoft.Json;

namespace Desk.Buchungsimport.PlugIn.Ebay
{
    internal class DataEbay
    {
        /// <summary>
        /// LINQtoCSV matches a column to a property only through this Name, so the text must equal
        /// the report header exactly, including spaces, umlauts and punctuation.
        /// </summary>
        [CsvColumnAttribute(Name = "Datum der Transaktionserstellung")]
        public string Transaktionsdatum { get; set; }

        [CsvColumnAttribute(Name = "Typ")]
        public string Typ { get; set; }

        [CsvColumnAttribute(Name = "Bestellnummer")]
        public string Bestellnummer { get; set; }

        [CsvColumnAttribute(Name = "Alte Bestellnummer")]
        public string AlteBestellnummer { get; set; }

        [CsvColumnAttribute(Name = "Nutzername des Käufers")]
        public string Nutzername { get; set; }

        [CsvColumnAttribute(Name = "Name des Käufers")]
        public string name { get; set; }

        [CsvColumnAttribute(Name = "Versandziel - Ort")]
        public string VersandzielOrt { get; set; }

        [CsvColumnAttribute(Name = "Versand nach Provinz/Region/Bundesland")]
        public string VersandNachProvinz { get; set; }

        [CsvColumnAttribute(Name = "Versandziel - PLZ")]
        public string VersandzielPLZ { get; set; }

        [CsvColumnAttribute(Name = "Versandziel - Land")]
        public string VersandzielLand { get; set; }

        /// <summary>
        /// This is the net amount after costs, while Transaktionsbetrag below is the amount
        /// including costs. Both are strings, so mixing them up would not be caught by the type
        /// system.
        /// </summary>
        [CsvColumnAttribute(Name = "Betrag abzügl. Kosten")]
        public string Betrag { get; set; }

        [CsvColumnAttribute(Name = "Auszahlungswährung")]
        public string Auszahlungswaehrung { get; set; }

        [CsvColumnAttribute(Name = "Auszahlungsdatum")]
        public string Auszahlungsdatum { get; set; }

        [CsvColumnAttribute(Name = "Auszahlung Nr.")]
        public string Auszahlungsnr { get; set; }

        [CsvColumnAttribute(Name = "Auszahlungsmethode")]
        public string Auszahlungsmethode { get; set; }

        [CsvColumnAttribute(Name = "Auszahlungsstatus")]
        public string Status { get; set; }

        [CsvColumnAttribute(Name = "Grund für Einbehalt")]
        public string GrundfurrEinbehalt { get; set; }

        [CsvColumnAttribute(Name = "Artikelnr.")]
        public string Artikelnummer { get; set; }

        [CsvColumnAttribute(Name = "Transaktionsnr.")]
        public string Transaktionsnummer { get; set; }

        [CsvColumnAttribute(Name = "Angebotstitel")]
        public string Angebotstitel { get; set; }

        [CsvColumnAttribute(Name = "Bestandseinheit")]
        public string Bestandseinheit { get; set; }

        /// <summary>
        /// The quantity is held as text, so a blank or non-numeric cell does not stop the row from
        /// being read here.
        /// </summary>
        [CsvColumnAttribute(Name = "Stückzahl")]
        public string Stueckzahl { get; set; }

        [CsvColumnAttribute(Name = "Zwischensumme Artikel")]
        public string ZwischensummeArtikel { get; set; }

        [CsvColumnAttribute(Name = "Verpackung und Versand")]
        public string Verpackung_und_Versand { get; set; }

        [CsvColumnAttribute(Name = "Vom Verkäufer eingezogene Steuer")]
        public string Vom_Verkaeufer_eingezogene_Steuer { get; set; }

        [CsvColumnAttribute(Name = "Vom Verkäufer angegebener MwSt.-Satz")]
        public string VerkaeuferMwStSatz { get; set; }

        [CsvColumnAttribute(Name = "Von eBay eingezogene Steuer")]
        public string VoneBayeingezogeneSteuer { get; set; }

        [CsvColumnAttribute(Name = "Fixer Anteil der Verkaufsprovision")]
        public string Fixer_Anteil_der_Verkaufsprovision { get; set; }

        [CsvColumnAttribute(Name = "Variabler Anteil der Verkaufsprovision")]
        public string Variabler_Anteil_der_Verkaufsprovision { get; set; }

        /// <summary>
        /// The Name contains typographic quotation marks exactly as they appear in the header.
        /// Replacing them with plain quotes would make it stop matching that column.
        /// </summary>
        [CsvColumnAttribute(Name = "Gebühr für sehr hohe Quote an „nicht wie beschriebenen Artikeln“")]
        public string GebuehNichtWieBeschrieben { get; set; }

        [CsvColumnAttribute(Name = "Gebühr für unterdurchschnittlichen Servicestatus")]
        public string Gebuehr_fuer_unterdurchschnittlichen_Servicestatus { get; set; }

        /// <summary>
        /// Written with the umlaut, as in _HEADER. The Name must follow the spelling the report
        /// actually uses, not the spelling of the property.
        /// </summary>
        [CsvColumnAttribute(Name = "Internationale Gebühr")]
        public string Internationale_Gebuehr { get; set; }

        [CsvColumnAttribute(Name = "Transaktionsbetrag (inkl. Kosten)")]
        public string Transaktionsbetrag { get; set; }

        /// <summary>
        /// Unlike the other properties, this identifier itself contains an umlaut. The binding
        /// still depends only on the Name in the attribute.
        /// </summary>
        [CsvColumnAttribute(Name = "Transaktionswährung")]
        public string Transaktionswährung { get; set; }

        /// <summary>
        /// The exchange rate is text whose decimal separator depends on the report's language, the
        /// de/en choice in PlugIn_SettingsEbay.culture. It must be parsed with a matching culture,
        /// or a value written with a comma could be misread.
        /// </summary>
        [CsvColumnAttribute(Name = "Wechselkurs")]
        public string Wechselkurs { get; set; }

        [CsvColumnAttribute(Name = "Referenznummer")]
        public string Referenznummer { get; set; }

        [CsvColumnAttribute(Name = "Beschreibung")]
        public string Beschreibung { get; set; }
    }
}
