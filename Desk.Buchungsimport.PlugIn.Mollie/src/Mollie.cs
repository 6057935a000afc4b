/*
 * Imports a Mollie settlement CSV as clearing bookings. ParseImportFile checks the configured
 * ledger accounts, the culture and the tax settings, then parses the file with the delimiter and
 * start line from a JSON config. Each row with a valid date becomes a booking: rows with a
 * transaction ID go through bucheCaptureRefund, rows without one through bucheGebuehr, and either
 * can be followed by a second booking from bucheNichtZugeordneterUmsatz2. All bookings are saved
 * through ClearingBuchungsautomat, which is initialised first, and the import date is kept in
 * _buchungsDatum for the booking methods. Finally the processed file is moved into an Archiv
 * folder beside it.
 */
using Desk.Buchungsimport.ClearingBasic;
using Desk.Buchungsimport.ClearingBasic.Models;
using Desk.Buchungsimport.ClearingBasic.Validators;
using Desk.Buchungsimport.IPlugIn;
using Desk.Buchungsimport.Tools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace Desk.Buchungsimport.PlugIn.Mollie
{
    public class Mollie : IDeskPlugIn
    {
        private const string plugInName = "Mollie";
        private const string plugInVersion  = "9.0.0.2";
        private const string plugInValidFileExtension = ".CSV";

        /// <summary>
        /// Replaced through IDeskPlugIn.Settings; every import reads its accounts, culture, tax
        /// choice and session name from here.
        /// </summary>
        private MySettings settings = new MySettings();

        /// <summary>
        /// Set by ParseImportFile before any row is booked. Capture and refund bookings use it as
        /// both document date and posting date; the other two booking methods use it only as the
        /// posting date.
        /// </summary>
        private DateTime _buchungsDatum;

        #region Properties

        public string Name { get { return plugInName; } }
        public string Version { get { return plugInVersion; } }
        public string ValidFileExtension {  get { return plugInValidFileExtension; } }

        /// <summary>
        /// A new 70x28 bitmap is created on every read of the property; the resource image it is
        /// scaled from is released.
        /// </summary>
        public Image Icon { get { using (var bild = Properties.Resources.molli) return new Bitmap(bild, new Size(70, 28)); } }

        public Type SettingsType { get { return typeof(MySettings); } }

        object IDeskPlugIn.Settings
        {
            get { return settings; }
            // A value that is not a MySettings instance leaves the field null.
            set { settings = value as MySettings; }
        }

        /// <summary>
        /// Field name passed to BasicTools.GetBelIDByOrderID when the document for a transaction ID
        /// is looked up.
        /// </summary>
        public string TransactionIDFieldName { get; set; }
        #endregion




        #region Public Methodes

        /// <summary>
        /// Always throws, so callers must use the overload that takes a config string.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum)
        {
            throw new NotSupportedException();
        }

        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum, string config)
        {
            

            Logger.LogInformation("Starte Import Mollie Version " + plugInVersion);

            var errorMsg = string.Empty;
            var message = string.Empty;
            var zeileNummer = 0;
            var zeilenFehler = false;

            List<string> sachkonten = new List<string>();
            sachkonten.Add(settings.SachkontoMollie);
            sachkonten.Add(settings.SachkontoGebuehr);
            sachkonten.Add(settings.SachkontoKlaerung);
            // exists reports a problem only through errorMsg, so a non-empty message aborts the
            // import before the file is read. Every failed check returns session -1 together with
            // its message.
            SachkontenValidator.exists(sachkonten, out errorMsg);

            if (!string.IsNullOrEmpty(errorMsg)) return new ParseImportFileResult(-1, null, errorMsg);
            if (string.IsNullOrEmpty(settings.culture)) return new ParseImportFileResult(-1, null, "Bitte Ländereinstellung engeben");

            if (!SteuerValidator.validate(settings.GebuehrMitSteuerBuchen, settings.Steuercode, out errorMsg))
            {
                Logger.LogInformation("Fehler: " + errorMsg);
                return new ParseImportFileResult(-1, null, errorMsg);
            }

            // The JSON config supplies the CSV delimiter and the first data line, and it is also
            // passed to the transformer for each row.
            var importConfig = JsonConvert.DeserializeObject<ImportFileConfig>(config);

            var parser = new Desk.CSVManager.CSVManager(Filename, importConfig.Delimiter, importConfig.DataStartLine);
            List<List<String>> parsedData = parser.Parse();

            // Opens the session that save2 writes into and whose Sitzung is returned at the end,
            // so it must run before the loop.
            ClearingBuchungsautomat.Init("", Filename, this.Name, settings.SitzungName);

            _buchungsDatum = Buchungsdatum;



            foreach (List<string> ZeilenDaten in parsedData)
            {
                zeileNummer++;
                var transformator = new Desk.Buchungsimport.ClearingBasic.Transformatoren.TransformToBaseObject();
                var Zeile =  transformator.Transform(ZeilenDaten, importConfig, settings.culture);

                zeilenFehler = false;

                // Rows whose transaction date does not parse back from its string form are skipped
                // without any booking.
                if (!DateTime.TryParse(Zeile.TransactionDate.ToString(), out DateTime testbuchungsdatum))
                {
                    continue;
                }
                // A row with a transaction ID is treated as a payment or refund to be matched to a
                // document; a row without one is booked as a fee.
                if (!string.IsNullOrEmpty(Zeile.TransactionID))
                {
                    var buchung = new BuchungsTransferObject();
                    bucheCaptureRefund(buchung, Zeile);
                    ClearingBuchungsautomat.save2(buchung, Zeile);
                    // zeilenFehler stays false only when save2 leaves errorCode "400". In that
                    // case one more booking of the same row to the clearing account follows below.
                    if (buchung.errorCode == "400")
                    {
                        message = "Falscher Fehler Zahlung";
                    }
                    else zeilenFehler = true;
                } else
                {
                    var buchung = new BuchungsTransferObject();
                    bucheGebuehr(buchung, Zeile);
                    ClearingBuchungsautomat.save2(buchung, Zeile);
                    if (buchung.errorCode == "400")
                    {
                        message = "Falscher Fehler Gebühr";
                    }
                    else zeilenFehler = true;

                }

                // Reached only for rows whose first booking came back with error code "400".
                if (!zeilenFehler)
                {
                    var buchung = new BuchungsTransferObject ();
                    bucheNichtZugeordneterUmsatz2(buchung, Zeile);
                    ClearingBuchungsautomat.save2(buchung, Zeile);

                }


            }

            // The file is moved only after all rows have been saved, so an exception during
            // booking leaves it where it was.
            String archiv = Path.Combine(Path.GetDirectoryName(Filename), "Archiv");
            if (!Directory.Exists(archiv))
                Directory.CreateDirectory(archiv);

            // A file of the same name archived before, for example when a settlement file is
            // imported twice, is kept, and this one gets the time of the import in front.
            File.Move(Filename, BasicTools.ArchivDatei(archiv, Filename));

            // The session number from ClearingBuchungsautomat reports success, unlike the -1
            // returned on early exits.
            return new ParseImportFileResult(ClearingBuchungsautomat.Sitzung, null, null);
        }


        #endregion

        #region private Methodes

        /// <summary>
        /// Builds the booking for a payment or refund. The transaction ID is looked up as an order
        /// ID, and the booking goes to the customer's open item only when a document is found and
        /// its currency matches the row; otherwise it debits the Mollie account against the
        /// clearing account.
        /// </summary>
        private void bucheCaptureRefund(BuchungsTransferObject Buchung, ClearingBaseObject line)
        {
            var periode = 0;
            var orderid = line.TransactionID;
            periode = BasicTools.Date2Periode(line.TransactionDate);

            ClearingBasic.ClearingBuchung.BelegInfo info = BasicTools.GetBelIDByOrderID(orderid, TransactionIDFieldName);



            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = orderid;
            // Falls back to the order number when the row has no description.
            if (!string.IsNullOrEmpty(line.Description))
                Buchung.Buchungstext = line.Description;
            else
                Buchung.Buchungstext = line.OrderNumber;
            Buchung.Belegnummer = StringWithMaxLength(orderid, 20);
            Buchung.Betrag = line.Amount;
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = periode;
            Buchung.Belegdatum = _buchungsDatum;
            Buchung.Buchungsdatum = _buchungsDatum;


            // A failed currency check sets BelID to 0, so the clearing branch below is taken. It
            // also prefixes the text with the invoice recipient.
            if (!BuchungValidator.checkWKZ(info))
            {
                info.BelID = 0;
                Buchung.Buchungstext = "WKZ DIF " + info.Rechnungsempfaenger + " " + Buchung.Buchungstext;
            }
            if (info.BelID == 0  || info.WKZ != line.CurrencyCode)
            {
                Buchung.KontoSoll = settings.SachkontoMollie;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = settings.SachkontoKlaerung;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;

            }
            else
            {
                Buchung.Adresse = info.AdressHandle;
                Buchung.KontoSoll = settings.SachkontoMollie;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = info.Rechnungsempfaenger;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Debitor;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.OP;
                // The booking is still built as an open-item posting, but error code 100 marks
                // that the document has not been passed to the ledger.
                if (info.FibuTan == 0)
                {
                    Buchung.errorCode = "100";
                    Buchung.error = "Beleg nicht in Fibu übergeben";
                }
                Buchung.OPNummer = info.BelegnummerFormatiert;
                // When no open item number exists for FibuTan, the open item is created with this
                // booking's amount, and today's date serves as both its due date and its date.
                if (string.IsNullOrEmpty(BasicTools.GetOPNummer(info.FibuTan)))
                {
                    Buchung.OPNummer = info.BelegnummerFormatiert;
                    Buchung.OPBetrag = Buchung.Betrag;
                    Buchung.OPNummer = info.BelegnummerFormatiert;
                    Buchung.OPFaelligkeit = DateTime.Now;
                    Buchung.OPDatum = DateTime.Now;
                }

            }
        }

        /// <summary>
        /// Builds a fee booking from the Mollie account against the fee account. It is always
        /// flagged for clearing and uses the row's own date as the document date.
        /// </summary>
        private void bucheGebuehr(BuchungsTransferObject Buchung, ClearingBaseObject line)
        {
            var periode = 0;
            var orderid = line.TransactionID;
            // An empty transaction ID becomes "1", so the document number is never empty.
            if (string.IsNullOrEmpty(orderid)) orderid = "1";
            periode = BasicTools.Date2Periode(line.TransactionDate);
            String buchungstext = "Gebühr";

            Buchung.Buchungsmemo = line.Description + " " + orderid;
            Buchung.Buchungstext = buchungstext;
            Buchung.Belegnummer = StringWithMaxLength(orderid, 20);
            Buchung.Periode = periode;
            Buchung.Belegdatum = line.TransactionDate;
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = settings.SachkontoMollie;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = settings.SachkontoGebuehr;
            Buchung.Betrag= line.Amount;
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
            // Tax fields are set only when the setting reads "ja" in any letter case; any other
            // value books the fee without tax.
            if (settings.GebuehrMitSteuerBuchen.ToUpper() == "JA")
            {
                Buchung.Steuerart = "VH";
                Buchung.Steuerberechnung = 0;
                Buchung.Steuercode = settings.Steuercode;
            }

        }

        /// <summary>
        /// Books the row's full amount from the Mollie account to the clearing account with the
        /// fixed text "Nicht zugeordnet". It runs as a follow-up booking after a capture, refund or
        /// fee booking.
        /// </summary>
        private void bucheNichtZugeordneterUmsatz2(BuchungsTransferObject Buchung, ClearingBaseObject line)
        {
            var periode = 0;
            var orderid = line.TransactionID;
            periode = BasicTools.Date2Periode(line.TransactionDate);

            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = orderid + " " + line.Description;
            Buchung.Buchungstext = "Nicht zugeordnet";
            Buchung.Belegnummer = StringWithMaxLength(orderid, 20);
            Buchung.Betrag= line.Amount;
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = periode;
            Buchung.Belegdatum = line.TransactionDate;
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = settings.SachkontoMollie;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = settings.SachkontoKlaerung;
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;

        }

        /// <summary>
        /// Cuts value to its first maxLength characters. For example, a 25-character ID with
        /// maxLength 20 keeps its first 20 characters, and a shorter string is returned unchanged.
        /// value must not be null.
        /// </summary>
        public string StringWithMaxLength(string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        #endregion


    }
}
