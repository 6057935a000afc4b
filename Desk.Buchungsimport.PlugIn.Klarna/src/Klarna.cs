/*
 * Turns the rows of a Klarna settlement CSV into clearing bookings. ParseImportFile checks the
 * settings, reads the delimiter and start line from a JSON config, parses the file and converts
 * each row into a ClearingBaseObject. It sends SALE and RETURN rows to bucheCaptureRefund2, FEE
 * rows to bucheGebuehr2, and every other type to bucheNichtZugeordneterUmsatz2, saving each filled
 * BuchungsTransferObject through ClearingBuchungsautomat.save2. The three helpers share the
 * settings and _buchungsDatum, which must be set before the row loop. When all rows are done the
 * file is moved into an Archiv folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Drawing;
using System.IO;
using Desk.Buchungsimport.ClearingBasic;
using Desk.Buchungsimport.ClearingBasic.Models;
using Desk.Buchungsimport.IPlugIn;
using Desk.Buchungsimport.ClearingBasic.Transformatoren;
using Desk.Buchungsimport.PlugIn.Klarna.Properties;
using Desk.Buchungsimport.ClearingBasic.Validators;
using Desk.Buchungsimport.Tools;
using Desk.Buchungsimport;

namespace Desk.Buchungsimport.PlugIn.Klarna
{
    /// <summary>
    /// Import plug-in for the host. The host passes settings through IDeskPlugIn.Settings and sets
    /// TransactionIDFieldName before calling ParseImportFile.
    /// </summary>
    public class Klarna: IDeskPlugIn
    {
        /// <summary>
        /// Starts as an empty instance and is replaced by the interface setter; a value that is not
        /// a MySettings turns it into null, because the setter uses an "as" cast.
        /// </summary>
        private MySettings settings = new MySettings();
        private const string plugInName = "Klarna";
        private const string plugInVersion = "9.0.0.7";
        private const string plugInValidFileExtension = ".CSV";
        public string Name { get { return plugInName; } }
        public string Version { get { return plugInVersion; } }
        public string ValidFileExtension { get { return plugInValidFileExtension; } }
        /// <summary>
        /// The booking date chosen for the current import. ParseImportFile sets it, and all three
        /// booking helpers read it for Buchungsdatum and, with option JA, for the period.
        /// </summary>
        private DateTime _buchungsDatum;
        public Image Icon
        {
            get
            {
                // Builds a new Bitmap from the embedded resource on every read.
                return new Bitmap(Resources.klarna);
            }
        }

        public Type SettingsType
        {
            get
            {
                return typeof(MySettings);
            }
        }
        /// <summary>
        /// Field name given to BasicTools.GetBelIDByOrderID along with the reference id to find the
        /// matching invoice. This class never assigns it.
        /// </summary>
        public string TransactionIDFieldName { get; set; }

        object IDeskPlugIn.Settings
        {
            get
            {
                return settings;
            }
            set
            {
                settings = value as MySettings;
            }
        }

        /// <summary>
        /// This overload always throws NotSupportedException, so callers must pass a config.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each settings check that fails returns -1 with a message before the file is opened. On
        /// success it returns the clearing session with the last "400" error text, or null when
        /// there was none.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum, string config)
        {
            Logger.LogInformation("Starte Import Klarna Version " + plugInVersion, null);
            string msg = string.Empty;
            string errorMessage = string.Empty;
            int zahlungenImported = 0;
            bool zahlungImported = false;
            bool gebuehrImported = false;
            bool nzImported = false;
            string payoutID = string.Empty;
           
            // All three accounts are checked in one call, so one message covers whichever of them
            // is missing.
            List<String> konten = new List<String>();
            konten.Add(settings.SachkontoKlarna);
            konten.Add(settings.SachkontoGebuehr);
            konten.Add(settings.SachkontoKlaerung);

            // The validator reports only through msg; a non-empty msg is treated as failure.
            SachkontenValidator.exists(konten, out msg);
            if (!string.IsNullOrEmpty(msg))
            {
                return new ParseImportFileResult(-1, null, msg);
            }
           
            // The culture goes to TransformToBaseObject.Transform for every row, so it must be set
            // before parsing starts.
            if (string.IsNullOrEmpty(settings.culture))
            {
                return new ParseImportFileResult(-1, null, "Bitte Ländereinstellung engeben");
            }
            
            if (!SteuerValidator.validate(settings.GebuehrMitSteuerBuchen, settings.Steuercode, out msg))
            {
                Logger.LogInformation("Fehler: " + msg, null);
                return new ParseImportFileResult(-1, null, msg);
            }

            if (string.IsNullOrEmpty(settings.GebuehrBuchen))
            {
                return new ParseImportFileResult(-1, null, "Bitte angeben ob Gebühr gebucht werden soll");
            }
            // The check ignores case, so "ja" or "Nein" pass and any other word such as "yes" is
            // rejected.
            if (settings.GebuehrBuchen.ToUpper() != "JA" && settings.GebuehrBuchen.ToUpper() != "NEIN")
            {
                return new ParseImportFileResult(-1, null, "Bitte Gebühr buchen mit ja/nein eingeben");
            }
            if (string.IsNullOrEmpty(settings.BuchungsdatumAuswahl))
            {
                return new ParseImportFileResult(-1, null, "Bitte Auswahl Buchungsdatum angeben");
            }
            if (settings.BuchungsdatumAuswahl.ToUpper() != "JA" && settings.BuchungsdatumAuswahl.ToUpper() != "NEIN")
            {
                return new ParseImportFileResult(-1, null, "Bitte Auswahl Buchungsdatum buchen mit ja/nein eingeben");
            }
            
            // Besides Delimiter and DataStartLine, the same config object goes to Transform for
            // every row.
            ImportFileConfig CSVImportConfig = JsonConvert.DeserializeObject<ImportFileConfig>(config);
            
            Desk.CSVManager.CSVManager csv = new Desk.CSVManager.CSVManager(Filename, CSVImportConfig.Delimiter, CSVImportConfig.DataStartLine);
            List<List<String>> csvData = csv.Parse();
            
            // Must run before the first save2 call; ClearingBuchungsautomat.Sitzung is read from
            // it for the result.
            ClearingBuchungsautomat.Init("", Filename, Name, settings.SitzungName);
            // Every booking copies the chosen date into Buchungsdatum; with the option "JA" it
            // also gives period and document date.
            _buchungsDatum = Buchungsdatum;
            foreach (List<String> data in csvData)
            {
                // Counts every row, including the ones skipped below. The three flags are reset
                // for each row.
                zahlungenImported++;
                TransformToBaseObject tto = new TransformToBaseObject();
                ClearingBaseObject cbo = tto.Transform(data, CSVImportConfig, settings.culture);
                zahlungImported = false;
                gebuehrImported = false;
                nzImported = false;
                
                DateTime d;
                // A row whose transaction date does not parse back from its string form, or that
                // has no TransactionID, is skipped with no booking and no error.
                if (!DateTime.TryParse(cbo.TransactionDate.ToString(), out d))
                {
                    continue;
                }
                if (string.IsNullOrEmpty(cbo.TransactionID))
                {
                    continue;
                }

                switch (cbo.TypeString1)
                {
                    case "SALE":
                    case "RETURN":
                        nzImported = true;
                        BuchungsTransferObject bnz = new BuchungsTransferObject();
                        bucheCaptureRefund2(bnz, cbo);
                        ClearingBuchungsautomat.save2(bnz, cbo);
                        // Only error code "400" from save2 produces a message. A later failure
                        // replaces the text of an earlier one, and the loop carries on with the
                        // next row.
                        if (bnz.errorCode == "400")
                        {
                            errorMessage = "Falscher Fehler Zahlung";
                            break;
                        }
                        zahlungImported = true;
                        break;
                    case "FEE":
                        BuchungsTransferObject bg = new BuchungsTransferObject();
                        // With GebuehrBuchen NEIN a FEE row is dropped entirely and is not booked
                        // to the clearing account either.
                        if (settings.GebuehrBuchen.ToUpper() != "JA")
                        {
                            break;
                        }
                        bucheGebuehr2(bg, cbo);
                        ClearingBuchungsautomat.save2(bg, cbo);
                        if (bg.errorCode == "400")
                        {
                            errorMessage = "Falscher Fehler Gebühr";
                            break;
                        }
                        gebuehrImported = true;
                        break;
                    // Any type other than SALE, RETURN or FEE is booked to the clearing account as
                    // unassigned.
                    default:
                        BuchungsTransferObject b1 = new BuchungsTransferObject();
                        bucheNichtZugeordneterUmsatz2(b1, cbo, 1);
                        ClearingBuchungsautomat.save2(b1, cbo);
                        break;
                }
            }
            // Runs only after every row has been handled, so the file is archived even when rows
            // were skipped or bookings returned error code "400"; that error is returned with the
            // session. The Archiv folder sits next to the source file and is created on first use.
            string archiv = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Filename), "Archiv");
            if (!System.IO.Directory.Exists(archiv))
                System.IO.Directory.CreateDirectory(archiv);
            // A file of the same name archived before is kept, and this one gets the time of the
            // import in front.
            System.IO.File.Move(Filename, BasicTools.ArchivDatei(archiv, Filename));
            return new ParseImportFileResult(ClearingBuchungsautomat.Sitzung, null, string.IsNullOrEmpty(errorMessage) ? null : errorMessage);
        }
        /// <summary>
        /// Books a payment or refund. It looks up the invoice for the reference and credits the
        /// debtor as an open item when the invoice exists and its currency matches. Otherwise it
        /// credits the clearing account.
        /// </summary>
        private void bucheCaptureRefund2(BuchungsTransferObject Buchung, ClearingBaseObject line)
        {
            int p = 0;
            string refid = line.TransactionID;
            // The comparison is exact and case-sensitive: only "Rechnungsnummer" switches to
            // TransactionID2, and any other value keeps TransactionID.
            if (settings.Referenzfeld == "Rechnungsnummer")
                refid = line.TransactionID2;
            p = BasicTools.Date2Periode(line.TransactionDate);
            // With JA the period and document date follow the chosen booking date, and the memo
            // below keeps the row's own transaction date so that date is not lost.
            if (settings.BuchungsdatumAuswahl.ToUpper() == "JA")
            {
                p = BasicTools.Date2Periode(_buchungsDatum);
                Buchung.Belegdatum = _buchungsDatum;
            }
            else
            {
                Buchung.Belegdatum = line.TransactionDate;
            }

            ClearingBasic.ClearingBuchung.BelegInfo bm = BasicTools.GetBelIDByOrderID(refid, TransactionIDFieldName);
            
            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = refid;
            if (settings.BuchungsdatumAuswahl.ToUpper() == "JA")
                Buchung.Buchungsmemo = Buchung.Buchungsmemo + " " + line.TransactionDate.ToShortDateString();
            Buchung.Buchungstext = line.Description;
            // Cut to 20 characters; a 25-character reference keeps its first 20.
            Buchung.Belegnummer = StringWithMaxLength(refid, 20);
            Buchung.Betrag = line.Amount;
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.WKZ = line.CurrencyCode;
            // Returns flip the sign of the file amount, so 50.00 becomes -50.00 and -50.00 becomes
            // 50.00; BetragEW is copied again so both stay equal.
            if (line.TypeString1 == "RETURN")
            {
                Buchung.Betrag = Buchung.Betrag * (-1);
                Buchung.BetragEW = Buchung.Betrag;
            }
           
            Buchung.Periode = p;
            Buchung.Buchungsdatum = _buchungsDatum;
            // A failed currency check sets BelID to 0, which forces the clearing branch below. The
            // text is prefixed with "WKZ DIF" and the invoice recipient so the case can be found
            // in clearing.
            if (!BuchungValidator.checkWKZ(bm))
            {
                bm.BelID = 0;
                Buchung.Buchungstext = "WKZ DIF " + bm.Rechnungsempfaenger + " "  + Buchung.Buchungstext;
            }
            // Clearing is used when no invoice was found or its currency differs from the row's
            // currency.
            if (bm.BelID == 0 || bm.WKZ != line.CurrencyCode)
            {
                Buchung.KontoSoll = settings.SachkontoKlarna;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = settings.SachkontoKlaerung;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;

            }
            else
            {
                // The invoice's recipient becomes the credit debtor account and the booking is
                // marked as an open item.
                Buchung.Adresse = bm.AdressHandle;
                Buchung.KontoSoll = settings.SachkontoKlarna;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = bm.Rechnungsempfaenger;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Debitor;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.OP;
                
                // Error code 100 is attached but the booking is still filled and saved;
                // ParseImportFile reports only code "400".
                if (bm.FibuTan == 0)
                {
                    Buchung.errorCode = "100";
                    Buchung.error = "Beleg nicht in Fibu übergeben";
                }

                Buchung.OPNummer = bm.BelegnummerFormatiert;
                // When no open-item number exists for the invoice's FibuTan, the open-item amount
                // is the booking amount, and its date and due date are the moment of import.
                if (String.IsNullOrEmpty(BasicTools.GetOPNummer(bm.FibuTan)))
                {
                    Buchung.OPNummer = bm.BelegnummerFormatiert;
                    Buchung.OPBetrag = Buchung.Betrag;
                    Buchung.OPNummer = bm.BelegnummerFormatiert;
                    Buchung.OPFaelligkeit = DateTime.Now;
                    Buchung.OPDatum = DateTime.Now;
                }

            }
        }
        /// <summary>
        /// Books a Klarna fee from the Klarna account to the fee account, always marked for
        /// clearing, with tax fields added only when fees are booked with tax.
        /// </summary>
        private void bucheGebuehr2(BuchungsTransferObject Buchung, ClearingBaseObject line)
        {
            int p = 0;
            string refid = line.TransactionID;
            if (settings.Referenzfeld == "Rechnungsnummer")
                refid = line.TransactionID2;
            p = BasicTools.Date2Periode(line.TransactionDate);
            if (settings.BuchungsdatumAuswahl.ToUpper() == "JA")
            {
                p = BasicTools.Date2Periode(_buchungsDatum);
                Buchung.Belegdatum = _buchungsDatum;
            }
            else
            {
                Buchung.Belegdatum = line.TransactionDate;
            }
            string Buchungstext = "Klarna Gebühr";
            Buchung.Buchungsmemo = line.Description + " " + refid;
            if (settings.BuchungsdatumAuswahl.ToUpper() == "JA")
                Buchung.Buchungsmemo = Buchung.Buchungsmemo + " " + line.TransactionDate.ToShortDateString();
            Buchung.Buchungstext = Buchungstext;
            Buchung.Belegnummer = StringWithMaxLength(refid, 20);
            Buchung.WKZ = line.CurrencyCode;
           
            Buchung.Periode = p;
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = settings.SachkontoKlarna;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = settings.SachkontoGebuehr;
            Buchung.Betrag = line.Amount;
            // A missing Vorzeichentausch is treated like NEIN, so the fee keeps the sign it has in
            // the file.
            if ((settings.Vorzeichentausch ?? string.Empty).ToUpper() == "JA")
                Buchung.Betrag = Buchung.Betrag * (-1);
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.SitzungsName = settings.SitzungName;
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
            // Steuercode was already checked by SteuerValidator together with this option at the
            // start of the import.
            if (settings.GebuehrMitSteuerBuchen.ToUpper() == "JA")
            {
                Buchung.Steuerart = "VH";
                Buchung.Steuerberechnung = 0;
                Buchung.Steuercode = settings.Steuercode;
            }
        }
        /// <summary>
        /// Books a row of unknown type from the Klarna account to the clearing account.
        /// ParseImportFile calls it with mode 1, and the amount keeps its file sign.
        /// </summary>
        private void bucheNichtZugeordneterUmsatz2(BuchungsTransferObject Buchung, ClearingBaseObject line, int mode)
        {
            int p = 0;
            string refid = line.TransactionID;
            if (settings.Referenzfeld == "Rechnungsnummer")
                refid = line.TransactionID2;
            p = BasicTools.Date2Periode(line.TransactionDate);
            // Only the period follows the chosen date here; no transaction date is added to the
            // memo.
            if (settings.BuchungsdatumAuswahl.ToUpper() == "JA")
                p = BasicTools.Date2Periode(_buchungsDatum);
            
            string kontoHaben = settings.SachkontoKlaerung;
            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = refid + " " + line.Description;
            Buchung.Buchungstext = "Nicht zugeordnet";
            Buchung.Belegnummer = StringWithMaxLength(refid, 20);
            Buchung.WKZ = line.CurrencyCode;
         
            if (mode == 1)//umsatz
            {
                Buchung.Betrag = line.Amount;
            }
            else
                Buchung.Betrag = line.Amount;
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = p;
            // Unlike the other two helpers, the document date always stays the row's transaction
            // date, even with option JA.
            Buchung.Belegdatum = line.TransactionDate;
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = settings.SachkontoKlarna;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = kontoHaben;
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
        
        }
        /// <summary>
        /// Returns the value unchanged up to maxLength characters, otherwise its first maxLength
        /// characters; value must not be null, as its Length is read directly.
        /// </summary>
        public string StringWithMaxLength(string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }
    }
    /// <summary>
    /// Plug-in options as plain strings, edited through their display names. The ja/nein options
    /// are compared upper-cased.
    /// </summary>
    public class MySettings
    {
        /// <summary>
        /// Required; JA books period and document date on the date chosen at import, NEIN uses each
        /// row's transaction date.
        /// </summary>
        [DisplayName("Auswahl Buchungsdatum verwenden")]
        public string BuchungsdatumAuswahl { get; set; }
        [DisplayName("Sachkonto Klarna")]
        public string SachkontoKlarna { get; set; }
        [DisplayName("Sachkonto Klärung")]
        public string SachkontoKlaerung { get; set; }
        [DisplayName("Sachkonto Gebühr")]
        public string SachkontoGebuehr { get; set; }
        [Category("Buchungserfassung")]
        [DisplayName("Name der Sitzung")]
        public string SitzungName { get; set; }
        /// <summary>
        /// The exact value "Rechnungsnummer" makes TransactionID2 the reference; any other value
        /// uses TransactionID.
        /// </summary>
        [Category("Buchungserfassung")]
        [DisplayName("Referenzfeld")]
        public string Referenzfeld { get; set; }
        /// <summary>
        /// Required; passed to the row transformation to read numbers and dates.
        /// </summary>
        [Category("Dateiformat de/en")]
        [DisplayName("Ländereinstellung")]
        public string culture { get; set; }
        /// <summary>
        /// Used only for fee bookings; JA flips the fee amount's sign.
        /// </summary>
        [Category("Vorzeichen")]
        [DisplayName("Vorzeichentausch Gebühr ja/nein")]
        public string Vorzeichentausch { get; set; }
        [DisplayName("Steuercode")]
        public string Steuercode { get; set; }
        /// <summary>
        /// Required, ja or nein; with nein FEE rows are not booked at all.
        /// </summary>
        [Category("Gebühr")]
        [DisplayName("Gebühr buchen ja/nein")]
        public string GebuehrBuchen { get; set; }
        [Category("Gebühr")]
        [DisplayName("Gebühr mit Steuer buchen")]
        public string GebuehrMitSteuerBuchen { get; set; }
    }

}
