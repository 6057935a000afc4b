/*
 * Imports a Saferpay CSV export as postings. It checks the settings, parses the file with a
 * JSON-described layout, and then handles each row that has a readable date and a transaction ID.
 * For each such row it builds a payment posting and a fee posting and saves both through
 * ClearingBuchungsautomat. Init must run before those saves, and the session it creates is
 * returned at the end. The buche methods read the settings and _buchungsDatum, which
 * ParseImportFile sets before the row loop. The file is then moved into an Archiv folder beside
 * it.
 */
using System;
using System.Collections.Generic;
using Desk.Buchungsimport.IPlugIn;
using Desk.Buchungsimport.ClearingBasic;
using Desk.Buchungsimport.ClearingBasic.Transformatoren;
using Desk.Buchungsimport.ClearingBasic.Models;
using Desk.Buchungsimport.Tools;
using Newtonsoft.Json;
using Desk.CSVManager;
using System.IO;
using Desk.Buchungsimport.ClearingBasic.Validators;

namespace Desk.Buchungsimport.PlugIn.Saferpay
{
    public class Saferpay : IDeskPlugIn
    {
        #region Plugin Name, Version, ValidFileExtention
        private const string plugInName = "Saferpay";
        private const string plugInVersion = "9.0.0.1";
        private const string plugInValidFileExtension = ".CSV";
        #endregion


        #region IDeskPlugIn Members

        public string Name
        {
            get { return plugInName; }
        }

        public string Version
        {
            get { return plugInVersion; }
        }

        public string ValidFileExtension
        {
            get { return plugInValidFileExtension; }
        }

        public System.Drawing.Image Icon
        {
            get { return new System.Drawing.Bitmap(Properties.Resources.Saferpay, new System.Drawing.Size(80, 40)); }
        }

        public Type SettingsType
        {
            get { return typeof(MySettings); }
        }

        public string TransactionIDFieldName { get; set; }

        /// <summary>
        /// Holds the booking date of the current import, so the buche methods give every posting
        /// the date passed to ParseImportFile.
        /// </summary>
        System.DateTime _buchungsDatum;

        private MySettings settings = new MySettings();

        /// <summary>
        /// The setter uses as, so any value that is not a MySettings leaves the field null.
        /// </summary>
        object IDeskPlugIn.Settings
        {
            get { return settings; }
            set { settings = value as MySettings; }
        }

        /// <summary>
        /// Always throws, so callers must use the overload that takes a layout config.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// config is JSON deserialized into ImportFileConfig, which supplies the delimiter, the
        /// data start line and the column mapping used by the transformer. Settings problems return
        /// a result with session -1 and the message, before the file is read.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum, string config)
        {

            Logger.LogInformation("Starte Import Saferpay Version " + plugInVersion, null);

            string error = string.Empty;
            string errorBelegTransfer = string.Empty;
            int counter = 0;
            bool saveResult = false;
            bool saveResultGebuehr = false;
            bool isAnUmsatzRow = false;
            string saveResultFehler = string.Empty;
            // The payment, fee and clearing accounts are checked together, and the first problem
            // aborts the import.
            List<string> sachkonten = new List<string>();
            sachkonten.Add(settings.SachkontoKlarna);
            sachkonten.Add(settings.SachkontoGebuehr);
            sachkonten.Add(settings.SachkontoKlaerung);


            // The validator reports problems through the out string, so emptiness of error decides
            // the abort. It runs before the file is opened.
            SachkontenValidator.exists(sachkonten, out error);
            if (!string.IsNullOrEmpty(error))
                return new ParseImportFileResult(-1, null, error);

            // The culture is needed because the transformer uses it to read dates and amounts from
            // each row.
            if (string.IsNullOrEmpty(settings.culture))
                return new ParseImportFileResult(-1, null, "Bitte Ländereinstellung engeben");


            if (!SteuerValidator.validate(settings.GebuehrMitSteuerBuchen, settings.Steuercode, out error))
            {
                Logger.LogInformation("Fehler: " + error, null);
                return new ParseImportFileResult(-1, null, error);
            }

            ImportFileConfig importFileConfig = JsonConvert.DeserializeObject<ImportFileConfig>(config);
      
            CSVManager.CSVManager csv = new CSVManager.CSVManager(Filename, importFileConfig.Delimiter, importFileConfig.DataStartLine);

            var parsedFileLines = csv.Parse();


            // Opens the session that every later save2 call writes into. Its Sitzung value becomes
            // the returned result.
            ClearingBasic.ClearingBuchungsautomat.Init("", Filename, Name, settings.SitzungName);

            _buchungsDatum = Buchungsdatum;
            foreach (List<string> fileLine in parsedFileLines)
            {

                counter++;
                TransformToBaseObject TBO = new TransformToBaseObject();

                ClearingBaseObject line = TBO.Transform(fileLine, importFileConfig, settings.culture);
                saveResult = false;
                saveResultGebuehr = false;
                isAnUmsatzRow = false;

                // Rows whose date does not parse are skipped without an error message, such as
                // lines that hold no transaction.
                if (!DateTime.TryParse(line.TransactionDate.ToString(), out DateTime x))
                {
                    continue;
                }

                // Rows without a transaction ID produce no postings at all.
                if (!string.IsNullOrEmpty(line.TransactionID))
                {
                    isAnUmsatzRow = true;

                    BuchungsTransferObject captureRefund = new BuchungsTransferObject();
                    bucheCaptureRefund2(captureRefund, line);
                    ClearingBasic.ClearingBuchungsautomat.save2(captureRefund, line);
                    // Only errorCode 400 after saving counts as a failure. errorBelegTransfer is
                    // overwritten, so with several failures only the last message reaches the
                    // result.
                    if (captureRefund.errorCode == "400")
                    {
                        errorBelegTransfer = "Falscher Fehler Zahlung";

                    }
                    else saveResult = true;


                    // The fee posting is built and saved even when the payment posting for the
                    // same row failed.
                    BuchungsTransferObject captureRefundGebuehr = new BuchungsTransferObject();
                    bucheGebuehr2(captureRefundGebuehr, line);
                    ClearingBasic.ClearingBuchungsautomat.save2(captureRefundGebuehr, line);
                    if (captureRefundGebuehr.errorCode == "400")
                    {
                        errorBelegTransfer = "Falscher Fehler Gebühr";
                    }
                    else saveResultGebuehr = true;
                
                }

            }

            // The file is moved only after all rows are processed. A file with the same name
            // archived before is kept, and this one gets the time of the import in front.
            string path = Path.Combine(Path.GetDirectoryName(Filename), "Archiv");
            // The Archiv folder is created on first use next to the imported file.
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            File.Move(Filename, BasicTools.ArchivDatei(path, Filename));


            

            // The result carries the session created by the automat, and a posting that could not
            // be saved.
            return new ParseImportFileResult(ClearingBasic.ClearingBuchungsautomat.Sitzung, null, string.IsNullOrEmpty(errorBelegTransfer) ? null : errorBelegTransfer);

        }

        /// <summary>
        /// Fills a payment posting. The reference is TransactionID2 when Referenzfeld is exactly
        /// IhreReferenz, otherwise TransactionID. The reference is used to look up the invoice
        /// (Beleg) through TransactionIDFieldName. A matching invoice in the same currency gives an
        /// open-item posting against the debtor. Any other case books to the clearing account.
        /// </summary>
        private void bucheCaptureRefund2(BuchungsTransferObject Buchung, ClearingBaseObject line)
        {
            int periode = 0;
            string referenz = line.TransactionID;

            if (settings.Referenzfeld == "IhreReferenz")
                referenz = line.TransactionID2;
            else referenz = line.TransactionID;

            periode = BasicTools.Date2Periode(line.TransactionDate);

            ClearingBuchung.BelegInfo beleg = BasicTools.GetBelIDByOrderID(referenz, this.TransactionIDFieldName);

            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = referenz;
            Buchung.Buchungstext = line.Description;
            // The document number holds at most 20 characters, so a 25-character reference keeps
            // only its first 20.
            Buchung.Belegnummer = StringWithMaxLength(referenz, 20);
            Buchung.Betrag = line.Amount;
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = periode;
            Buchung.Belegdatum = line.TransactionDate;
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.WKZ = line.CurrencyCode;

            // When the currency check fails, BelID is reset to 0 so the clearing branch below is
            // taken, and the text is prefixed with WKZ DIF and the invoice recipient.
            if (!BuchungValidator.checkWKZ(beleg))
            {
                beleg.BelID = 0;
                Buchung.Buchungstext = "WKZ DIF " + beleg.Rechnungsempfaenger + " " + Buchung.Buchungstext;

            }
            // Clearing case: payment account against clearing account, both Sachkonto, marked
            // klaerung.
            if (beleg.BelID == 0 || beleg.WKZ != line.CurrencyCode)
            {
                Buchung.KontoSoll = this.settings.SachkontoKlarna;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = this.settings.SachkontoKlaerung;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
            }
            else
            {
                Buchung.Adresse = beleg.AdressHandle;
                Buchung.KontoSoll = this.settings.SachkontoKlarna;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = beleg.Rechnungsempfaenger;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Debitor;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.OP;
                // Code 100 is not 400, so the import loop does not treat an invoice missing in the
                // ledger as a failure. The posting is still saved with this error text.
                if (beleg.FibuTan == 0)
                {
                    Buchung.errorCode = "100";
                    Buchung.error = "Beleg nicht in Fibu übergeben";
                }
                Buchung.OPNummer = beleg.BelegnummerFormatiert;
                // When no open-item number exists for the FibuTan, the item's amount is the
                // payment amount, and its date and due date are the moment of the import.
                if (string.IsNullOrEmpty(BasicTools.GetOPNummer(beleg.FibuTan)))
                {
                    Buchung.OPNummer = beleg.BelegnummerFormatiert;
                    Buchung.OPBetrag = Buchung.Betrag;
                    Buchung.OPNummer = beleg.BelegnummerFormatiert;
                    Buchung.OPFaelligkeit = DateTime.Now;
                    Buchung.OPDatum = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Fills the fee posting for a row. It uses the same reference rule as the payment, takes
        /// its amount from Amount1 and books the payment account against the fee account, marked
        /// klaerung. No invoice lookup is made.
        /// </summary>
        private void bucheGebuehr2(BuchungsTransferObject Buchung, ClearingBaseObject line)
        {
            int periode = 0;
            string referenz = line.TransactionID;

            if (settings.Referenzfeld == "IhreReferenz")
                referenz = line.TransactionID2;
            else referenz = line.TransactionID;

            periode = BasicTools.Date2Periode(line.TransactionDate);
            string Buchungstext = "Saferpay Gebühr";
            Buchung.Buchungsmemo = referenz;
            Buchung.Buchungstext = Buchungstext;
            Buchung.Belegnummer = StringWithMaxLength(referenz,20);
            Buchung.Periode = periode;
            Buchung.Belegdatum = line.TransactionDate;
            Buchung.Buchungsdatum = _buchungsDatum;

            Buchung.KontoSoll = this.settings.SachkontoKlarna;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = this.settings.SachkontoGebuehr;
            
            Buchung.Betrag = line.Amount1;
            Buchung.WKZ = line.CurrencyCode;
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;

            // ToUpper makes the check case-insensitive, so ja, Ja and JA all add the tax fields.
            // Any other value books the fee without tax.
            if (settings.GebuehrMitSteuerBuchen.ToUpper() == "JA")
            {
                Buchung.Steuerart = "VH";
                Buchung.Steuerberechnung = 0;
                Buchung.Steuercode = settings.Steuercode;
            }
        }

        /// <summary>
        /// Builds a posting with the text Nicht zugeordnet from the payment account to the clearing
        /// account, marked klaerung. Its memo joins the reference and the row description with a
        /// space.
        /// </summary>
        private void bucheNichtZugeordneterUmsatz2(BuchungsTransferObject Buchung, ClearingBaseObject line, int mode)
        {
            int periode = 0;
            string referenz = line.TransactionID;

            if (settings.Referenzfeld == "IhreReferenz")
                referenz = line.TransactionID2;
            else referenz = line.TransactionID;

            periode = BasicTools.Date2Periode(line.TransactionDate);
            
            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = referenz + " " + line.Description;
            Buchung.Buchungstext = "Nicht zugeordnet";
            Buchung.Belegnummer = StringWithMaxLength(referenz, 20);
            Buchung.WKZ = line.CurrencyCode;
            if (mode == 1)
            {
                Buchung.Betrag = line.Amount;
            }
            else Buchung.Betrag = line.Amount;
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = periode;
            Buchung.Belegdatum = line.TransactionDate;
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = this.settings.SachkontoKlarna;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = this.settings.SachkontoKlaerung;
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
        }

        /// <summary>
        /// Returns the value unchanged when it fits, otherwise its first maxLength characters. For
        /// example, ABCDEFGHIJKLMNOPQRSTUVW (23 characters) with 20 gives ABCDEFGHIJKLMNOPQRST.
        /// value must not be null.
        /// </summary>
        public string StringWithMaxLength(string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }


        #endregion
    }
}
