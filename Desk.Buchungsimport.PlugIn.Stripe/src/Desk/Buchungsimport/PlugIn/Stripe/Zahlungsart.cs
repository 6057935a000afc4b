/*
 * Turns a Stripe balance CSV into bookings as a Desk import plug-in. ParseImportFile checks the
 * configured accounts, culture and tax setting, reads the rows into DataStripe through LINQtoCSV,
 * checks the periods of the created dates and initialises ClearingBuchungsautomat with the header
 * line. Each row then goes by reporting_category to bucheCaptureRefund, bucheGebuehr or
 * bucheError, which fill a BuchungsTransferObject that is saved at once; charge rows get a second,
 * customer-fee booking. The helpers read _Buchungsdatum, which ParseImportFile sets first, and on
 * success the file is moved to an Archiv subfolder and the session is returned as the batch ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;

using Desk.Buchungsimport.IPlugIn;

using Desk.Buchungsimport;
using Desk.Buchungsimport.ClearingBasic;
using Desk.Buchungsimport.ClearingBasic.Validators;
using Desk.Buchungsimport.Tools;
using System.IO;
using System.Globalization;
using LINQtoCSV;
using Desk.Buchungsimport.PlugIn.Stripe.Properties;


namespace Desk.Buchungsimport.PlugIn.Stripe
{
    public class Zahlungsart : IDeskPlugIn
    {
        private const string plugInName = "Stripe";
        private const string plugInVersion = "9.0.0.4";
        private const string plugInValidFileExtension = ".CSV";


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
        public Image Icon
        {
            // Each read builds a new 40×32 Bitmap scaled from the embedded logo.
            get
            {
                return new System.Drawing.Bitmap(
                   Resources.stripeLogo,
                   new System.Drawing.Size(40, 32)
                        );

            }
        }

        public Type SettingsType
        {
            get { return typeof(MySettings); }
        }

        private MySettings settings = new MySettings();
        object IDeskPlugIn.Settings
        {
            get
            {
                return this.settings;
            }
            set
            {
                // The cast uses as, so a value of another type leaves settings null, and the next
                // import then fails inside its try block with -1.
                settings = value as MySettings;
            }
        }


        /// <summary>
        /// Field name for the first document lookup by order ID and for the lookup by
        /// shopware_order_transaction_id; the description lookup falls back to "TransactionID2".
        /// </summary>
        public string TransactionIDFieldName { get; set; }

        /// <summary>
        /// The config argument is not used; the call is passed on unchanged.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum, string config)
        {
            return ParseImportFile(Filename, Buchungsdatum);
        }

        /// <summary>
        /// Returns -1 with a message when a check fails, -1 with the exception when anything
        /// throws, and the session of ClearingBuchungsautomat on success.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum)
        {
            // Kept in a field because the buche helpers set Buchungsdatum from it instead of
            // taking a parameter.
            _Buchungsdatum = Buchungsdatum;

            List<DataStripe> data_stripe = new List<DataStripe>();
            string data;

            try
            {
                Logger.LogInformation("Starte Import Stripe Version " + plugInVersion, null);

                string Kopfzeile = "";
                // The file is read twice: here for the raw header line, and again by CsvContext
                // for the rows. An empty file throws on sourceFile[0], which the catch turns into
                // -1.
                string[] sourceFile = File.ReadAllLines(Filename);

                Kopfzeile = sourceFile[0];

                string onError;



                onError = string.Empty;
                // SACHKONTEN VERIFY

                List<string> sKontenPrim = new List<string>();

                sKontenPrim.Add(settings.Sachkonto);
                sKontenPrim.Add(settings.GebuehrenKonto);
                sKontenPrim.Add(settings.Klaerungskonto);
                // All three configured accounts are checked in one call; any text in onError stops
                // the import before any row is parsed or saved.
                SachkontenValidator.exists(sKontenPrim, out onError);

                if (!string.IsNullOrEmpty(onError))
                {
                    return new ParseImportFileResult(-1, null, onError);
                }

                // Every amount is parsed with CultureInfo.GetCultureInfo(settings.culture), so an
                // empty culture is refused here.
                if (string.IsNullOrEmpty(settings.culture))
                {
                    return new ParseImportFileResult(-1, null, "Bitte Ländereinstellung engeben");
                }


                if (!SteuerValidator.validate(settings.GebuehrMitSteuerBuchen, settings.Steuercode, out onError))
                {
                    Logger.LogInformation("Fehler: " + onError, null);
                    return new ParseImportFileResult(-1, null, onError);

                }



                // Only properties with CsvColumn are bound, and columns of the export that
                // DataStripe lacks are ignored instead of failing the read.
                CsvFileDescription inputFileDescription = new CsvFileDescription
                {
                    EnforceCsvColumnAttribute = true,
                    SeparatorChar = ',',
                    FirstLineHasColumnNames = true,
                    IgnoreUnknownColumns = true,

                    TextEncoding = System.Text.Encoding.UTF8
                };

                CsvContext cc = new CsvContext();

                // ToList reads the whole file here, so a malformed file fails before
                // ClearingBuchungsautomat is initialised or any booking is saved.
                data_stripe = cc.Read<DataStripe>(Filename, inputFileDescription).ToList();


                // Runs before the first save and receives the header line read above and the
                // session name from the settings.
                ClearingBuchungsautomat.Init(Kopfzeile,
                                             Filename,
                                             Name,
                                             SitzungsName: settings.SitzungName);


                /// PRÜFEN
                List<string> data_Kontrolle = data_stripe.Select(c => c.created).
                                            Distinct().
                                            ToList();
                string errorMessage;
                // The period check sees the distinct raw created strings and runs before the loop,
                // so a failing file saves no bookings.
                if (!BasicTools.checkPerioden(data_Kontrolle, out errorMessage))
                {
                    return new ParseImportFileResult(-1, null, errorMessage);
                }

                foreach (DataStripe line in data_stripe)
                {
                    DateTime test = new DateTime();

                    // Rows whose created value does not parse with the current culture are skipped
                    // without a booking or an error.
                    if (!DateTime.TryParse(line.created, out test))
                        continue;

                    data = Data2String(line);

                    switch (line.reporting_category)
                    {
                        case "charge":
                        case "refund":
                            BuchungsTransferObject bto = new BuchungsTransferObject();
                            bucheCaptureRefund(Buchung: bto, line: line);
                            ClearingBuchungsautomat.save(bto, data);

                            break;

                        case "fee":

                            BuchungsTransferObject btoGebuehr = new BuchungsTransferObject();
                            bucheGebuehr(Buchung: btoGebuehr, line: line, gebuehrArt: GebuehrArt.Allgemein);
                            ClearingBuchungsautomat.save(btoGebuehr, data);

                            break;



                        // Payouts are left out of the booking.
                        case "payout":
                            break;

                        // Any other category, including a missing one, is saved as an error
                        // booking with its gross amount.
                        default:
                            {
                                BuchungsTransferObject Bto = new BuchungsTransferObject();
                                bucheError(Bto, line);
                                ClearingBuchungsautomat.save(Bto, data);
                            }
                            break;

                    }

                    // A charge therefore saves two bookings in order: the payment from gross, then
                    // the customer fee from fee, both with the same memo.
                    if (line.reporting_category == "charge")
                    {
                        BuchungsTransferObject Bto = new BuchungsTransferObject();

                        bucheGebuehr(Buchung: Bto, line: line, gebuehrArt: GebuehrArt.Kunde);
                        ClearingBuchungsautomat.save(Bto, data);

                    }
                }


                // Verschieben in den Archiv-Ordner
                string ImportDir = Path.Combine(Path.GetDirectoryName(Filename), "Archiv");
                // Archiving happens only after every row is saved. An exception anywhere leaves
                // the file in place, so it can be reimported. An archive file with the same name
                // is kept, and this one gets the time of the import in front.
                if (!Directory.Exists(ImportDir)) Directory.CreateDirectory(ImportDir);
                File.Move(Filename, BasicTools.ArchivDatei(ImportDir, Filename));

                return new ParseImportFileResult(stapelID: ClearingBuchungsautomat.Sitzung, exception: null, info: null);

            }
            catch (Exception e)
            {
                // Any exception, such as a bad amount, aborts the rest of the file. Bookings already
                // saved stay in the session.
                return new ParseImportFileResult(-1, e, null);
            }
        }



        /// <summary>
        /// Books a charge or refund against the invoice document found by order ID, or to the
        /// clearing account when none is found or checkWKZ fails.
        /// </summary>
        private void bucheCaptureRefund(BuchungsTransferObject Buchung, DataStripe line)
        //
        // Datum Aus CreatedDate 		
        //
        {

            int periode = 0;

            periode = BasicTools.Date2Periode(Convert.ToDateTime(line.created));

            // The last OrderIDLaenge characters of the description, or all of a shorter one.
            // Throws NullReferenceException when it is null.
            string orderID = line.description.Substring(Math.Max(line.description.Length - settings.OrderIDLaenge, 0));

            Buchung.Buchungsmemo = line.balance_transaction_id;
            Buchung.SitzungsName = settings.SitzungName;

            // For example, OrderIDLaenge 6 and the description "Order 123456" give orderID
            // "123456"; with OrderIDLaenge 0 orderID is empty and the "TransactionID2" lookup
            // below is skipped. A BelID of 0 means no document was found.
            ClearingBuchung.BelegInfo eBi = BasicTools.GetBelIDByOrderID(orderID, TransactionIDFieldName);
            if (eBi.BelID == 0 && !String.IsNullOrEmpty(orderID))
            {
                eBi = BasicTools.GetBelIDByOrderID(orderID, "TransactionID2");
            }

            // Last fallback: the shop transaction ID replaces orderID and is looked up with
            // TransactionIDFieldName again.
            if (eBi.BelID == 0 && !String.IsNullOrEmpty(line.shopware_order_transaction_id))
            {
                orderID = line.shopware_order_transaction_id;
                eBi = BasicTools.GetBelIDByOrderID(orderID, TransactionIDFieldName);

            }

            Buchung.Periode = periode;
            Buchung.Belegdatum = Convert.ToDateTime(line.created);
            Buchung.Buchungsdatum = _Buchungsdatum;
            Buchung.Buchungstext = "Zahlungseingang";

            // A failed checkWKZ is handled like a missing document: BelID is cleared, so the row
            // goes to clearing, and the text gets the "WKZ DIF " prefix with
            // eBi.Rechnungsempfaenger.
            if (!BuchungValidator.checkWKZ(eBi))
            {
                eBi.BelID = 0;
                Buchung.Buchungstext = "WKZ DIF " + eBi.Rechnungsempfaenger + " " + Buchung.Buchungstext;
            }

            // Unmatched rows are booked from Sachkonto to Klaerungskonto with the balance
            // transaction ID, cut to 20 characters, as Belegnummer.
            if (eBi.BelID == 0)
            {

                Buchung.Belegnummer = StringWithMaxLength(line.balance_transaction_id, 20);
                Buchung.KontoSoll = settings.Sachkonto;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = settings.Klaerungskonto;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Belegnummer = StringWithMaxLength(line.balance_transaction_id, 20);

                // settings.culture must match the file's decimal separator; with "en", "12.50"
                // gives 12.50.
                Buchung.Betrag = Convert.ToDecimal(line.gross, CultureInfo.GetCultureInfo(settings.culture));
                Buchung.BetragEW = Buchung.Betrag;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;

            }

            else
            {
                // Matched rows take the address from the document; charge and refund below
                // overwrite the text and post against the recipient as debitor.
                Buchung.Adresse = eBi.AdressHandle;
                Buchung.Buchungstext = eBi.A0Matchcode;

                if (line.reporting_category == "charge")
                {

                    Buchung.Belegnummer = eBi.BelegnummerFormatiert;
                    Buchung.Buchungstext = eBi.A0Matchcode;
                    Buchung.KontoSoll = settings.Sachkonto;
                    Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                    Buchung.KontoHaben = eBi.Rechnungsempfaenger;
                    Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Debitor;
                    Buchung.Betrag = Convert.ToDecimal(line.gross, CultureInfo.GetCultureInfo(settings.culture));
                    Buchung.BetragEW = Buchung.Betrag;
                    Buchung.Attribut = (int)BuchungTransferObjektAttribut.OP;

                    // By default the open item is the formatted document number with the gross
                    // amount of this row.
                    Buchung.OPNummer = eBi.BelegnummerFormatiert;
                    Buchung.OPBetrag = Buchung.Betrag;

                    // hier OP 
                    if (String.IsNullOrEmpty(BasicTools.GetOPNummer(eBi.FibuTan)))
                    {
                        Buchung.OPNummer = eBi.BelegnummerFormatiert;
                        // When GetOPNummer finds nothing for the document's FibuTan, the open item
                        // amount comes from GetOPBetrag instead of this row.
                        Buchung.OPBetrag = BasicTools.GetOPBetrag(eBi.FibuTan);

                    }

                }

                // Refunds use the same accounts as charges; only the text "Rückerstattung" and the
                // attribute differ, and the open item amount stays this row's gross.
                if (line.reporting_category == "refund")
                {
                    Buchung.Belegnummer = eBi.BelegnummerFormatiert;
                    Buchung.Buchungstext = eBi.A0Matchcode;
                    Buchung.KontoSoll = settings.Sachkonto;
                    Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                    Buchung.KontoHaben = eBi.Rechnungsempfaenger;
                    Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Debitor;
                    Buchung.Buchungstext = "Rückerstattung";
                    Buchung.Betrag = Convert.ToDecimal(line.gross, CultureInfo.GetCultureInfo(settings.culture));
                    Buchung.BetragEW = Buchung.Betrag;
                    Buchung.OPNummer = eBi.BelegnummerFormatiert;
                    Buchung.OPBetrag = Buchung.Betrag;
                    Buchung.Attribut = 105;
                }

            }

        }

        /// <summary>
        /// Books a fee from GebuehrenKonto to Sachkonto as a clearing booking; the amount comes
        /// from fee for customer fees and from gross for general fee rows.
        /// </summary>
        private void bucheGebuehr(BuchungsTransferObject Buchung, DataStripe line, GebuehrArt gebuehrArt)
        {
            int periode = 0;
            periode = BasicTools.Date2Periode(Convert.ToDateTime(line.created));

            string sBetreff = string.Empty;
            switch (gebuehrArt)
            {
                case GebuehrArt.Kunde:
                    sBetreff = "Kundengebühr";
                    Buchung.Betrag = Convert.ToDecimal(line.fee, CultureInfo.GetCultureInfo(settings.culture));
                    break;

                case GebuehrArt.Allgemein:
                    sBetreff = "Allgemeine Gebühr";
                    Buchung.Betrag = Convert.ToDecimal(line.gross, CultureInfo.GetCultureInfo(settings.culture));
                    break;

            }

            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = line.balance_transaction_id;

            Buchung.Buchungstext = sBetreff;
            Buchung.Belegnummer = StringWithMaxLength(line.balance_transaction_id, 20);

            // BetragEW copies Betrag after the switch, so both follow the chosen amount column.
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = periode;
            Buchung.Belegdatum = Convert.ToDateTime(line.created);
            Buchung.Buchungsdatum = _Buchungsdatum;


            Buchung.KontoSoll = settings.GebuehrenKonto;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = settings.Sachkonto;
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;


            // ToUpper makes the check case-insensitive: "ja", "Ja" and "JA" add the tax fields
            // with settings.Steuercode, any other value books without them.
            if (settings.GebuehrMitSteuerBuchen.ToUpper() == "JA")
            {
                Buchung.Steuerart = "VH";
                Buchung.Steuerberechnung = 0;

                Buchung.Steuercode = settings.Steuercode;
            }
        }


        /// <summary>
        /// Fills only memo, text, number, amount and the error fields; errorCode "101" and the
        /// error text mark the row as not interpretable.
        /// </summary>
        private void bucheError(BuchungsTransferObject Buchung, DataStripe line)
        {
            int periode = 0;
            periode = BasicTools.Date2Periode(Convert.ToDateTime(line.created));


            string sBetreff = "Nicht zugeordneter Umsatz";

            Buchung.Buchungsmemo = line.balance_transaction_id;
            Buchung.Buchungstext = sBetreff;
            // Takes the first 7 characters of description; a null description throws, which aborts
            // the import.
            Buchung.Belegnummer = StringWithMaxLength(line.description, 7);

            Buchung.errorCode = "101";
            Buchung.Betrag = Convert.ToDecimal(line.gross, CultureInfo.GetCultureInfo(settings.culture));
            Buchung.BetragEW = Buchung.Betrag;

            Buchung.error = "Zeile kann nicht interpretiert werden";
        }

        /// <summary>
        /// Always returns "", so every row is saved without its raw text.
        /// </summary>
        private string Data2String(DataStripe line)
        {
            return "";

        }
        /// <summary>
        /// Cuts value to its first maxLength characters, e.g. a 27-character ID with 20 keeps 20;
        /// shorter or equal values are returned as they are, and null throws
        /// NullReferenceException.
        /// </summary>
        public string StringWithMaxLength(string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);

        }


        /// <summary>
        /// Instance state set at the start of ParseImportFile, so two imports running at once on
        /// one instance would share it.
        /// </summary>
        private DateTime _Buchungsdatum = new DateTime();
    }
}
