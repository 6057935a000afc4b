/*
 * Imports a CSV file of Limango payments as clearing bookings. The three-argument ParseImportFile
 * checks the settings, reads the delimiter and start line from a JSON config and parses the rows.
 * It turns each row into a ClearingBaseObject and trims its TransactionID. bucheCaptureRefund then
 * builds a booking, which ClearingBuchungsautomat.save2 stores, and the file is finally moved into
 * an archive folder. The settings object and _buchungsDatum are shared state, and _buchungsDatum
 * must be set before bucheCaptureRefund reads it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Desk.Buchungsimport.ClearingBasic;
using Desk.Buchungsimport.ClearingBasic.Models;
using Desk.Buchungsimport.ClearingBasic.Transformatoren;
using Desk.Buchungsimport.IPlugIn;
using Desk.Buchungsimport.PlugIn.Limango.Properties;
using Desk.Buchungsimport.Tools;
using Newtonsoft.Json;
using Desk.CSVManager;


namespace Desk.Buchungsimport.PlugIn.Limango
{
    public class Limango : IDeskPlugIn
    {
        /// <summary>
        /// The host replaces this through IDeskPlugIn.Settings. Because of the "as" cast, an object
        /// of another type leaves it null, and the first settings access in ParseImportFile then
        /// throws.
        /// </summary>
        private MySettings settings = new MySettings();


        private const string plugInName = "Limango";
        private const string plugInVersion = "9.0.0.7";
        private const string plugInValidFileExtension = ".CSV";
        private DateTime _buchungsDatum;

        #region IDeskPlugIn Necessary methods

        public string Name => plugInName;
        public string Version => plugInVersion;
        public string ValidFileExtension => plugInValidFileExtension;
        /// <summary>
        /// Each read creates a new bitmap, scaled to 55 by 32 pixels.
        /// </summary>
        public System.Drawing.Image Icon => new Bitmap(Resources.limango, new Size(55, 32));

        public Type SettingsType => typeof(MySettings);
        /// <summary>
        /// Passed to BasicTools.GetBelIDByOrderID as the field used to find a document by order ID.
        /// </summary>
        public string TransactionIDFieldName { get; set; }
        object IDeskPlugIn.Settings { get => settings; set => settings = value as MySettings; }

        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum)
        {
            // Only the overload that takes a JSON config can import.
            throw new NotSupportedException();
        }

        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum, string config)
        {

            Logger.LogInformation($"Starte Import Limango Version {plugInVersion}");

            string sResult = string.Empty;
            string sError = string.Empty;

            // Both ledger accounts are checked together. A non-empty sResult is returned as the
            // error text, before the file is opened.
            List<String> sachkonten = new List<string>();
            sachkonten.Add(settings.SachkontoLimango);
            sachkonten.Add(settings.SachkontoKlaerung);

            SachkontenValidator.exists(sachkonten, out sResult);

            if (!string.IsNullOrEmpty(sResult))
            {
                return new ParseImportFileResult(-1, null, sResult);
            }

            if (string.IsNullOrEmpty(settings.culture))
                return new ParseImportFileResult(-1, null, "Bitte Ländereinstellung engeben");

            if (string.IsNullOrEmpty(settings.BuchungsdatumAuswahl))
                return new ParseImportFileResult(-1, null, "Bitte Auswahl Buchungsdatum angeben");

            // ToUpper makes this accept "ja", "Ja" or "JA" as well as any casing of "nein". Any
            // other value stops the import.
            if (!(settings.BuchungsdatumAuswahl.ToUpper() == "JA" ||
                       settings.BuchungsdatumAuswahl.ToUpper() == "NEIN"))
            {
                return new ParseImportFileResult(-1, null, "Bitte Auswahl Buchungsdatum buchen mit ja/nein eingeben");
            }

            // The config supplies Delimiter and DataStartLine for the CSV reader.
            ImportFileConfig importFileConfig = JsonConvert.DeserializeObject<ImportFileConfig>(config);

            CSVManager.CSVManager csv = new CSVManager.CSVManager(Filename, importFileConfig.Delimiter, importFileConfig.DataStartLine);
            List<List<string>> lines = csv.Parse();

            // Runs once, before the loop calls save2, with the session name from the settings.
            ClearingBuchungsautomat.Init("", Filename, Name, settings.SitzungName);

            _buchungsDatum = Buchungsdatum;

            foreach (var row in lines)
            {

                TransformToBaseObject transform = new TransformToBaseObject();

                ClearingBaseObject line = transform.Transform(row, importFileConfig, settings.culture);

                

                // The line's date is replaced by the booking date chosen for the import, so every
                // booking carries that date.
                line.TransactionDate = Buchungsdatum;

                // Only checks that the date's string form parses back; the parsed value is
                // discarded.
                if (DateTime.TryParse(line.TransactionDate.ToString(), out _))
                {
                    // AbZeichen is a 1-based start position: a value of 3 keeps the TransactionID
                    // from its third character on (Substring(2)). Zero or less leaves the ID
                    // whole; a non-numeric or empty setting throws, and an ID too short for the
                    // position becomes empty.
                    if (Convert.ToInt32(settings.AbZeichen.ToString()) > 0) line.TransactionID = line.TransactionID.Substring(Math.Min(Convert.ToInt32(settings.AbZeichen.ToString()) - 1, line.TransactionID.Length));

                    // Rows whose ID is empty after trimming get no booking.
                    if (!string.IsNullOrEmpty(line.TransactionID))
                    {
                        BuchungsTransferObject Buchung = new BuchungsTransferObject();
                        bucheCaptureRefund(Buchung, line);
                        ClearingBuchungsautomat.save2(Buchung, line);

                        // Only code "400" sets the message returned to the caller, and a later
                        // such row overwrites the same text. Code "100" from bucheCaptureRefund
                        // does not set it.
                        if(Buchung.errorCode== "400")
                        {
                            sError = "Falscher Fehler Versandkosten";

                        }
                    }
                }
            }

            // The archive folder lies next to the import file. A file of the same name archived
            // before is kept, and this one gets the time of the import in front.
            string archivFolder = Path.Combine(Path.GetDirectoryName(Filename), "Archiv");
            if (!Directory.Exists(archivFolder)) Directory.CreateDirectory(archivFolder);

            // Reached only after all rows are processed, so an exception in the loop leaves the
            // file where it was.
            File.Move(Filename, BasicTools.ArchivDatei(archivFolder, Filename));


            // A booking that could not be saved is reported with the session.
            return new ParseImportFileResult(Desk.Buchungsimport.ClearingBasic.ClearingBuchungsautomat.Sitzung, null, string.IsNullOrEmpty(sError) ? null : sError);

        }

        /// <summary>
        /// Fills Buchung from one line. In ParseImportFile, line.TransactionDate and _buchungsDatum
        /// both hold the passed booking date, so both period sources give the same period there.
        /// </summary>
        private void bucheCaptureRefund(BuchungsTransferObject Buchung, ClearingBaseObject line)
        {
            int hPeriode = 0;
            string sOrderID = line.TransactionID;

            hPeriode = BasicTools.Date2Periode(line.TransactionDate);

            // With "JA" the period comes from the chosen booking date instead of the line date.
            // Unlike the check in ParseImportFile this compare is case-sensitive, so "ja" keeps
            // the line-date period.
            if (settings.BuchungsdatumAuswahl == "JA") hPeriode = BasicTools.Date2Periode(_buchungsDatum);

            // A BelID of 0 means no document was found for the order ID, which selects the
            // clearing branch below.
            ClearingBuchung.BelegInfo aBelegInfo = BasicTools.GetBelIDByOrderID(sOrderID, TransactionIDFieldName);

            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = sOrderID;
            Buchung.Buchungstext = line.Description;
            // The document number keeps at most 20 characters. A 25-character order ID keeps its
            // first 20.
            Buchung.Belegnummer = StringWithMaxLength(sOrderID, 20);
            Buchung.Betrag = line.Amount;
            // The sign follows Amount2. With Amount 12.50 and Amount2 -12.50, Betrag becomes
            // -12.50.
            if (line.Amount2 <0) Buchung.Betrag = line.Amount * -1;

                Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = hPeriode;
            Buchung.Belegdatum = _buchungsDatum;
            Buchung.Buchungsdatum = _buchungsDatum;

            // No matching document: the amount goes from the Limango account to the clearing
            // account and is marked for clearing.
            if (aBelegInfo.BelID == 0)
            {
                Buchung.KontoSoll = settings.SachkontoLimango;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = settings.SachkontoKlaerung;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;

            }
            else
            {
                // Matching document: the credit side is the invoice recipient as a debtor, and the
                // booking is marked as an open item.
                Buchung.Adresse = aBelegInfo.AdressHandle;
                Buchung.KontoSoll = settings.SachkontoLimango;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = aBelegInfo.Rechnungsempfaenger;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Debitor;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.OP;


                // The error code is only recorded. The open-item fields are still filled, and the
                // booking is still saved.
                if (aBelegInfo.FibuTan == 0)
                {
                    Buchung.errorCode = "100";
                    Buchung.error = "Beleg nicht in Fibu übergeben";
                }


                Buchung.OPNummer = aBelegInfo.BelegnummerFormatiert;

                // When no open-item number exists for the FibuTan, the open item gets the booking
                // amount, with the current time as due date and date.
                if (string.IsNullOrEmpty(BasicTools.GetOPNummer(aBelegInfo.FibuTan)))
                {
                    Buchung.OPNummer = aBelegInfo.BelegnummerFormatiert;
                    Buchung.OPBetrag = Buchung.Betrag;
                    Buchung.OPNummer = aBelegInfo.BelegnummerFormatiert;
                    Buchung.OPFaelligkeit = DateTime.Now;
                    Buchung.OPDatum = DateTime.Now;
                }
            }
        }

        #endregion IDeskPlugIn Necessary methods

        #region Hilfsfunktionen

        /// <summary>
        /// Cuts value to its first maxLength characters and returns shorter strings unchanged. A
        /// null value throws.
        /// </summary>
        public string StringWithMaxLength(string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }
        #endregion Hilfsfunktionen
    }

    /// <summary>
    /// Edited by the host through SettingsType. The user sees the properties under these display
    /// names and categories.
    /// </summary>
    public class MySettings
    {
        #region Ländereinstellungen

        /// <summary>
        /// Must not be empty. It is passed to the row transformer to read the file's formats.
        /// </summary>
        [Category("Dateiformat de/en")]
        [DisplayName("Ländereinstellung")]
        public string culture { get; set; }

        #endregion

        #region Sachkonten
        
        /// <summary>
        /// Must be "ja" or "nein" in any casing. Only the exact uppercase "JA" changes the period
        /// source in bucheCaptureRefund.
        /// </summary>
        [DisplayName("Auswahl Buchungsdatum verwenden")]
        public string BuchungsdatumAuswahl { get; set; }

        [DisplayName("Sachkonto Limango")]
        public string SachkontoLimango { get; set; }

        [DisplayName("Sachkonto Klärung")]
        public string SachkontoKlaerung { get; set; }

        #endregion

        #region Buchungserfassung
        /// <summary>
        /// Used to start the clearing session and written into every booking.
        /// </summary>
        [Category("Buchungserfassung")]
        [DisplayName("Name der Sitzung")]
        public string SitzungName { get; set; }

        #endregion

        #region TransactionID einlesen

        /// <summary>
        /// Held as text and converted to an integer for each row.
        /// </summary>
        [Category("TransactionID einlesen")]
        [DisplayName("Ab Zeichen")]
        public string AbZeichen { get; set; }

        #endregion

        #region Steuer
        
        [DisplayName("Steuercode")]
        public string Steuercode { get; set; }
        #endregion
    }

}
