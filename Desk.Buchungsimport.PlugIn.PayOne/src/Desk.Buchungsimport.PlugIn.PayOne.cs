/*
 * Imports Payone CSV exports into clearing bookings, handling two file kinds: payout files,
 * recognised by "PAYOUT" in the file name, and product (fee) files, recognised by an exact header
 * match. ParseImportFile first validates the configured ledger accounts, culture and tax settings.
 * It then reads the rows with LINQtoCSV into the private row classes, initialises
 * ClearingBuchungsautomat with the header line and session name, and hands each row to one of the
 * booking builders. Each builder fills a BuchungsTransferObject from the row and the settings, and
 * the caller saves it; a booking that ends with an error, or a row that fits no rule, is booked
 * again to the clearing account. The booking date passed in is kept in a field that every builder
 * reads, so it is set before any row is processed, and after all rows are handled the file is
 * moved into an Archiv subfolder.
 */
using Desk.Buchungsimport.ClearingBasic;
using static Desk.Buchungsimport.ClearingBasic.ClearingBuchung;
using Desk.Buchungsimport.ClearingBasic.Validators;
using Desk.Buchungsimport.IPlugIn;
using Desk.Buchungsimport.Tools;
using LINQtoCSV;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Desk.Buchungsimport.PlugIn.PayOne
{
    /// <summary>
    /// Plug-in entry point: the host-facing properties report name, version, accepted extension,
    /// icon and settings type, and ParseImportFile does the work. State kept between calls is the
    /// settings object, TransactionIDFieldName and the booking date of the last import.
    /// </summary>
    public class PayOne : IDeskPlugIn
    {
        private const string plugInName = "Payone";
        private const string plugInVersion = "9.0.0.3";
        private const string plugInValidFileExtension = ".CSV";
        /// <summary>
        /// Exact expected first line of a product file after double quotes are removed; column
        /// order and case must match, because the comparison is plain string equality.
        /// </summary>
        private const string _HEADERPRODUCTS = "date;aid;product_name;event;single_price;external_ref;description";
        private const string _HEADERPAYOUT = "aid;txid;reference;userid;customerid;date;event;clearingtype;clearingsubtype;amount;currency;firstname;lastname;company;addressaddition;street;city;zip;country;state;shipping_firstname;shipping_lastname;shipping_company;shipping_addressaddition;shipping_street;shipping_streetnumber;shipping_city;shipping_zip;shipping_country;shipping_state;email;vatid;cardpan;cardtype;failedtext;failedcause";
        /// <summary>
        /// Set at the start of each ParseImportFile call and copied into every booking as
        /// Buchungsdatum.
        /// </summary>
        private DateTime _buchungsDatum;

        /// <summary>
        /// Starts with every property null; the culture check in ParseImportFile already rejects
        /// such settings until the host supplies filled-in ones.
        /// </summary>
        private PlugIn_SettingsPayOne settings = new PlugIn_SettingsPayOne();

        public PayOne() { }

        /// <summary>
        /// All values are kept as text. culture must be a .NET culture name, since it goes to
        /// CultureInfo.GetCultureInfo when amounts are parsed; an unknown name throws at the first
        /// amount, and ParseImportFile turns that into an exception result. With "de-DE",
        /// "1.234,56" reads as 1234.56.
        /// </summary>
        public class PlugIn_SettingsPayOne
        {
            [Category("Dateiformat de/en")]
            [DisplayName(@"Ländereinstellung")]
            public string culture { get; set; }

            [DisplayName(@"Sachkonto PayOne")]
            public string SachkontoPayOne { get; set; }
            
            [DisplayName(@"Sachkonto Klärung")]
            public string SachkontoKlaerung { get; set; }

            [DisplayName(@"Sachkonto Gebühr")]
            public string SachkontoGebuehr { get; set; }
            
            [Category("Buchungserfassung")]
            [DisplayName(@"Name der Sitzung")]
            public string SitzungName { get; set; }

            [DisplayName(@"Steuercode")]
            public string Steuercode { get; set; }

            /// <summary>
            /// Compared with "JA" after ToUpper in bucheGebuehr, so "ja" and "Ja" also match; any
            /// other text books the fee without tax fields.
            /// </summary>
            [DisplayName(@"Gebühr mit Steuer buchen (ja/nein)")]
            public string GebuehrMitSteuerBuchen { get; set; }

        }


        /// <summary>
        /// Row of a payout file. Every column is read as text; dates are converted with the current
        /// culture and amounts with the configured culture, only when a booking is built.
        /// </summary>
        private class DataPayOnePayout
        {

            [CsvColumn(Name = "aid")]
            public string _aid { get; set; }

            [CsvColumn(Name = "txid")]
            public string _txid { get; set; }

            [CsvColumn(Name = "reference")]
            public string _reference { get; set; }

            [CsvColumn(Name = "userid")]
            public string _userid { get; set; }

            [CsvColumn(Name = "customerid")]
            public string _customerid { get; set; }

            [CsvColumn(Name = "date")]
            public string _date { get; set; }

            [CsvColumn(Name = "event")]
            public string _event { get; set; }

            [CsvColumn(Name = "clearingtype")]
            public string _clearingtype { get; set; }

            [CsvColumn(Name = "clearingsubtype")]
            public string _clearingsubtype { get; set; }

            /// <summary>
            /// Converted unchanged; no booking method alters the sign, so refunds carry whatever
            /// sign the export gives them.
            /// </summary>
            [CsvColumn(Name = "amount")]
            public string _amount { get; set; }

            [CsvColumn(Name = "currency")]
            public string _currency { get; set; }

            [CsvColumn(Name = "firstname")]
            public string _firstname { get; set; }

            [CsvColumn(Name = "lastname")]
            public string _lastname { get; set; }

            [CsvColumn(Name = "company")]
            public string _company { get; set; }

            [CsvColumn(Name = "addressaddition")]
            public string _addressaddition { get; set; }

            [CsvColumn(Name = "street")]
            public string _street { get; set; }

            [CsvColumn(Name = "city")]
            public string _city { get; set; }

            [CsvColumn(Name = "zip")]
            public string _zip { get; set; }

            [CsvColumn(Name = "country")]
            public string _country { get; set; }

            [CsvColumn(Name = "state")]
            public string _state { get; set; }

            [CsvColumn(Name = "shipping_firstname")]
            public string _shipping_firstname { get; set; }

            [CsvColumn(Name = "shipping_lastname")]
            public string _shipping_lastname { get; set; }

            [CsvColumn(Name = "shipping_company")]
            public string _shipping_company { get; set; }

            [CsvColumn(Name = "shipping_addressaddition")]
            public string _shipping_addressaddition { get; set; }

            [CsvColumn(Name = "shipping_street")]
            public string _shipping_street { get; set; }

            [CsvColumn(Name = "shipping_streetnumber")]
            public string _shipping_streetnumber { get; set; }

            [CsvColumn(Name = "shipping_city")]
            public string _shipping_city { get; set; }

            [CsvColumn(Name = "shipping_zip")]
            public string _shipping_zip { get; set; }

            [CsvColumn(Name = "shipping_country")]
            public string _shipping_country { get; set; }

            [CsvColumn(Name = "shipping_state")]
            public string _shipping_state { get; set; }

            [CsvColumn(Name = "email")]
            public string _email { get; set; }
            [CsvColumn(Name = "vatid")]
            public string _vatid { get; set; }

            [CsvColumn(Name = "cardpan")]
            public string _cardpan { get; set; }

            [CsvColumn(Name = "cardtype")]
            public string _cardtype { get; set; }

            [CsvColumn(Name = "failedtext")]
            public string _failedtext { get; set; }

            [CsvColumn(Name = "failedcause")]
            public string _failedcause { get; set; }

        }

        /// <summary>
        /// Row of a product (fee) file; external_ref decides whether a fee booking is attempted,
        /// and single_price supplies its amount.
        /// </summary>
        private class DataPayOneProducts
        {
            [CsvColumn(Name = "date")]
            public string _date { get; set; }

            [CsvColumn(Name = "aid")]
            public string _aid { get; set; }

            [CsvColumn(Name = "product_name")]
            public string _product_name { get; set; }

            [CsvColumn(Name = "event")]
            public string _event { get; set; }

            [CsvColumn(Name = "single_price")]
            public string single_price { get; set; }

            [CsvColumn(Name = "external_ref")]
            public string _external_ref { get; set; }

            [CsvColumn(Name = "description")]
            public string _description { get; set; }

        }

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
            // Builds a new 90 x 32 bitmap from the embedded resource on each read, so every read
            // returns a separate Bitmap instance.
            get { return new Bitmap(Properties.Resources.payone, new Size(90, 32)); }
        }
        public Type SettingsType
        {
            get { return typeof(PlugIn_SettingsPayOne); }
        }
        /// <summary>
        /// Passed to BasicTools.GetBelIDByOrderID together with each payout txid; nothing in this
        /// class assigns it.
        /// </summary>
        public string TransactionIDFieldName { get; set; }
        public object Settings
        {
            get { return settings; }
            // An object of another type becomes null through the as cast; the next import then
            // throws on its first settings access and returns the exception result.
            set { settings = value as PlugIn_SettingsPayOne; }
        }

        /// <summary>
        /// config is not used; both overloads behave the same.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum, string config)
        {
            return ParseImportFile(Filename, Buchungsdatum);
        }
        /// <summary>
        /// Returns -1 with a message for validation failures, 0 with the exception for anything
        /// thrown, and ClearingBuchungsautomat.Sitzung on success.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum)
        {
            String sourceLine;
            try
            {
                Logger.LogInformation("Starte Import Payone Version " + plugInVersion);
                sourceLine = "";
                List<DataPayOnePayout> _Daten = new List<DataPayOnePayout>();
                List<DataPayOneProducts> _Products = new List<DataPayOneProducts>();
                string sourceLineError = string.Empty;
                // The whole file is read here only to get the header line; LINQtoCSV reads it
                // again below. An empty file makes sourceLines[0] throw, which the catch turns
                // into a result with code 0.
                string[] sourceLines = File.ReadAllLines(Filename);
                sourceLine = sourceLines[0];
                _buchungsDatum = Buchungsdatum;
                string message = string.Empty;

                //Sachkonten prüfen
                List<string> sachkonten = new List<string>();
                // The return value of exists is not used; the import stops only when the validator
                // leaves a non-empty message.
                sachkonten.Add(settings.SachkontoPayOne);
                sachkonten.Add(settings.SachkontoGebuehr);
                sachkonten.Add(settings.SachkontoKlaerung);

                SachkontenValidator.exists(sachkonten, out message);
                if (!string.IsNullOrEmpty(message))
                    return new ParseImportFileResult(-1,null, message);

                // Only emptiness is tested here, not whether the name is a known culture.
                if (string.IsNullOrEmpty(settings.culture))
                {
                    return new ParseImportFileResult(-1, null, "Bitte Ländereinstellung engeben");
                }

                if (!SteuerValidator.validate(settings.GebuehrMitSteuerBuchen, settings.Steuercode, out message))
                {
                    Logger.LogInformation("Fehler: " + message);
                    return new ParseImportFileResult(-1, null, message); 
                }

                // Quotes are stripped so a header written as "date";"aid";... still matches. The
                // stripped line is also what Init receives.
                sourceLine = sourceLine.Replace("\"", "");              
                bool isPayout = false;
                // Case-sensitive test on the full path, so a directory named with PAYOUT also
                // selects payout mode. Payout files skip the header comparison; their columns are
                // matched by name when read.
                if (Filename.Contains("PAYOUT"))
                {
                    isPayout = true;
                }
                else
                {
                    if (sourceLine != _HEADERPRODUCTS)
                    {
                        return new ParseImportFileResult(-1, null, "Fehlerhaftes Dateiformat ! Spalten stimmen nicht überein. Bitte Log-File überprüfen.");
                    }
                }  
                                
               // EnforceCsvColumnAttribute limits mapping to the CsvColumn properties,
               // FirstLineHasColumnNames maps them by header name so column order does not matter,
               // and IgnoreUnknownColumns lets extra columns pass. The file is read as UTF-8.
               CsvFileDescription CSVfileDescription = new CsvFileDescription
                {
                    EnforceCsvColumnAttribute = true,
                    SeparatorChar = ';',
                    FirstLineHasColumnNames = true,
                    IgnoreUnknownColumns = true,
                    TextEncoding = System.Text.Encoding.UTF8
                };

                CsvContext cc = new CsvContext();
                // ToList forces the whole file to be read here, so CSV reading errors surface
                // before anything is saved.
                if (isPayout)
                    _Daten = cc.Read<DataPayOnePayout>(Filename, CSVfileDescription).ToList();
                else
                    _Products = cc.Read<DataPayOneProducts>(Filename, CSVfileDescription).ToList();
                // Called once per import, after reading and before the first save; the Sitzung
                // returned at the end comes from this automat.
                ClearingBuchungsautomat.Init(sourceLine, Filename, Name, settings.SitzungName);
                if (!isPayout)
                {
                    if (!BucheProductFile(_Products, out message))
                        return new ParseImportFileResult(-1, null, message);
                }
                else
                {
                    // Periods are checked on the distinct raw date strings before any row is
                    // booked, so a file touching a rejected period books nothing.
                    List<string> Perioden = _Daten.Select(c => c._date).Distinct().ToList();
                    string message2;
                    if (!BasicTools.checkPerioden(Perioden, out message2))
                    {
                        return new ParseImportFileResult(-1, null, message2);
                    }
                    bool bRet = false;
                    bool isValid = false;

                    foreach (DataPayOnePayout line in _Daten)
                    {
                        BuchungsTransferObject Buchung = new BuchungsTransferObject();
                        bRet = false;
                        isValid = false;
                        DateTime Datum;
                        // Rows whose date does not parse with the current culture are skipped
                        // without a booking or a message; the later Convert.ToDateTime calls use
                        // the same culture, so they only see parsable dates.
                        if (!DateTime.TryParse(line._date, out  Datum))
                        {
                            continue;
                        }
                        sourceLine = Data2String(line);                        
                        // zuordenbare Umsätze 
                        if (!string.IsNullOrEmpty((line._txid)) && (line._event == "paid" || line._event == "refund"))
                        {
                            isValid = true;
                            bucheCaptureRefund(Buchung, line);
                            // Saved even when bucheCaptureRefund set an error; success is judged
                            // afterwards from Buchung.error, and on error a second booking of the
                            // same amount goes to the clearing account with the order number in
                            // its text.
                            ClearingBuchungsautomat.save(Buchung, sourceLine);
                            if (string.IsNullOrEmpty(Buchung.error))
                                bRet = true;
                            if (!bRet)
                            {
                                if (!bRet)
                                    sourceLineError = "Fehler bei Buchung der Bestellung bzw. Rückerstattung. Bestellnr.: " + line._txid;
                                BuchungsTransferObject Buchung_p = new BuchungsTransferObject();
                                bucheNichtZugeordneterUmsatz(Buchung_p, line, sourceLineError);
                                ClearingBuchungsautomat.save(Buchung_p, sourceLine);
                            }
                        }

                        // transfer and canceled rows are never matched to a document; they go
                        // straight to the clearing account with an empty booking text.
                        if (!string.IsNullOrEmpty((line._txid))
                            && (line._event == "transfer" || line._event == "canceled"))
                        {
                            isValid = true;
                            BuchungsTransferObject Buchung_p = new BuchungsTransferObject();
                            sourceLineError = "";
                            bucheNichtZugeordneterUmsatz(Buchung_p, line, sourceLineError);
                            ClearingBuchungsautomat.save(Buchung_p, sourceLine);
                            if (string.IsNullOrEmpty(Buchung_p.error))
                                bRet = true;
                            if (!bRet)
                            {
                                if (!bRet)
                                    sourceLineError = "Fehler bei Buchung transfer bzw. canceled Bestellnr.: " + line._txid;
                                BuchungsTransferObject Buchung2 = new BuchungsTransferObject();
                                bucheNichtZugeordneterUmsatz(Buchung2, line, sourceLineError);
                                ClearingBuchungsautomat.save(Buchung2, sourceLine);
                            }
                        }

                        // Reached by rows without a txid and rows with any other event, since only
                        // the two branches above set isValid.
                        if (!isValid)
                        {
                            BuchungsTransferObject Buchung2 = new BuchungsTransferObject();
                            sourceLineError = "Fehler. Unbekannter Typ. TxID.: " + line._txid;
                            bucheNichtZugeordneterUmsatz(Buchung2, line, sourceLineError);
                            ClearingBuchungsautomat.save(Buchung2, sourceLine);
                        }


                    }
                }
                // The move runs only when every earlier step succeeded, so a file rejected by
                // validation stays in place. A file of the same name archived before in "Archiv"
                // is kept, and this one gets the time of the import in front.
                string PathArchive = Path.Combine(Path.GetDirectoryName(Filename), "Archiv");
                if (!Directory.Exists(PathArchive))
                    Directory.CreateDirectory(PathArchive);
                File.Move(Filename, BasicTools.ArchivDatei(PathArchive, Filename));
                return new ParseImportFileResult(ClearingBuchungsautomat.Sitzung, null, null);
            }
            catch (Exception ex)
            {
                // Every exception of the import ends here with code 0, including those from the
                // validators, the CSV reader, the culture lookup and amount conversion; bookings
                // saved before the exception are not touched here.
                return new ParseImportFileResult(0, ex, null);
            }
        }

        /// <summary>
        /// Returns false only when the period check fails; row-level problems become clearing
        /// bookings and the method still returns true.
        /// </summary>
        private bool BucheProductFile(List<DataPayOneProducts> Products, out string message)
        {
            List<string> Perioden = Products.Select(c => c._date).Distinct().ToList();
            if (!BasicTools.checkPerioden(Perioden, out message))
            {
                return false;
            }
            bool bRet = false;
            bool isValid = false;
            string sourceLineError = string.Empty;

            foreach (DataPayOneProducts line in Products)
            {
                bRet = false;
                isValid = false;
                sourceLineError = string.Empty;
                DateTime Datum;
                // Same silent skip as in payout files for dates that do not parse.
                if (!DateTime.TryParse(line._date, out  Datum))
                {
                    continue;
                }
                // Stays empty, so every booking of a product file is saved with an empty source
                // line.
                string sourceLine_p = string.Empty;
                // zuordenbare Umsätze 
                if (!string.IsNullOrEmpty((line._external_ref)))
                {
                    isValid = true;
                    decimal dec;
                    // The fee is attempted only when the price parses with the configured culture.
                    // Otherwise, or when the fee booking sets an error, the row is booked to the
                    // clearing account.
                    if (decimal.TryParse(line.single_price, NumberStyles.Number, CultureInfo.GetCultureInfo(settings.culture), out dec))
                    {

                        BuchungsTransferObject Buchung1 = new BuchungsTransferObject();
                        bucheGebuehr(Buchung1, line, 1);
                        ClearingBuchungsautomat.save(Buchung1, sourceLine_p);
                        if (string.IsNullOrEmpty(Buchung1.error))
                            bRet = true;
                    }
                    if (!bRet)
                    {
                        sourceLineError = "Fehler bei Buchung der Gebühr. Bestellnr.: " + line._external_ref;
                        BuchungsTransferObject Buchung_p = new BuchungsTransferObject();
                        bucheNichtZugeordneterUmsatzProduct(Buchung_p, line, sourceLineError);
                        ClearingBuchungsautomat.save(Buchung_p, sourceLine_p);
                    }
                }

                // Rows without external_ref go to the clearing account with the event and the
                // empty reference in the text.
                if (!isValid)
                {
                    BuchungsTransferObject Buchung_p = new BuchungsTransferObject();
                    sourceLineError = "Fehler. ohne event/Referenz: " + line._event + " " + line._external_ref;
                    bucheNichtZugeordneterUmsatzProduct(Buchung_p, line, sourceLineError);
                    ClearingBuchungsautomat.save(Buchung_p, sourceLine_p);
                }
            }
            return true;
        }
        /// <summary>
        /// Builds the booking for a paid or refund row. It looks up the document by txid; if the
        /// currency check fails, no document is found, or the document currency differs from the
        /// row currency, the amount goes from the Payone account to the clearing account. Otherwise
        /// it is booked against the invoice recipient as a debtor open item.
        /// </summary>
        private void bucheCaptureRefund(
            BuchungsTransferObject Buchung,
            DataPayOnePayout line)
        {
            int nPeriode = 0;
            nPeriode = BasicTools.Date2Periode(Convert.ToDateTime(line._date));
            ClearingBuchung.BelegInfo BelInfo = BasicTools.GetBelIDByOrderID(line._txid, TransactionIDFieldName);

            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = line._txid;
            Buchung.Buchungstext = line._txid;
            // A txid longer than 20 characters is cut to its first 20.
            Buchung.Belegnummer = StringWithMaxLength(line._txid, 20);
            // Parsed with the configured culture: with de-DE, "1.234,50" gives 1234.50, while
            // en-US would not read the same text as 1234.50.
            Buchung.Betrag = Convert.ToDecimal(line._amount, CultureInfo.GetCultureInfo(settings.culture));
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = nPeriode;
            Buchung.Belegdatum = Convert.ToDateTime(line._date);
            Buchung.Buchungsdatum = _buchungsDatum;
            // A failed currency check clears BelID, which forces the clearing branch below and
            // puts the invoice recipient into the text.
            if (!BuchungValidator.checkWKZ(BelInfo))
            {
                BelInfo.BelID = 0;
                Buchung.Buchungstext = "WKZ DIF " + BelInfo.Rechnungsempfaenger + " " + Buchung.Buchungstext;
            }
            // Either condition routes to clearing; a row in USD against a document in EUR is not
            // booked to the debtor even though the document exists.
            if (BelInfo.BelID == 0 || BelInfo.WKZ != line._currency)
            {
                Buchung.KontoSoll = settings.SachkontoPayOne;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = settings.SachkontoKlaerung;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;

            }
            else
            {
                Buchung.Adresse = BelInfo.AdressHandle;
                Buchung.KontoSoll = settings.SachkontoPayOne;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = BelInfo.Rechnungsempfaenger;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Debitor;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.OP;
                // A document without a FibuTan is still booked to the debtor, but with error code
                // 100; the caller then also books the amount to the clearing account.
                if (BelInfo.FibuTan == 0)
                {
                    Buchung.errorCode = "100";
                    Buchung.error = "Beleg nicht in Fibu übergeben";
                }
                Buchung.OPNummer = BelInfo.BelegnummerFormatiert;

                // When GetOPNummer finds nothing for the FibuTan, the booking also carries the
                // open-item amount and the current date and time as due date and item date.
                if (string.IsNullOrEmpty(BasicTools.GetOPNummer(BelInfo.FibuTan)))
                {
                    Buchung.OPNummer = BelInfo.BelegnummerFormatiert;
                    Buchung.OPBetrag = Buchung.Betrag;
                    Buchung.OPNummer = BelInfo.BelegnummerFormatiert;
                    Buchung.OPFaelligkeit = DateTime.Now;
                    Buchung.OPDatum = DateTime.Now;
                }
            }

        }
        /// <summary>
        /// Builds the fee booking for a product row: the price, rounded to two places, goes from
        /// the Payone account to the fee account. Math.Round uses banker's rounding here, so 2.345
        /// becomes 2.34 and 2.355 becomes 2.36.
        /// </summary>
        private void bucheGebuehr(
        BuchungsTransferObject Buchung,
        DataPayOneProducts line,
        short Art)
        {
            int nPeriode = 0;
            nPeriode = BasicTools.Date2Periode(Convert.ToDateTime(line._date));
            string Buchungstext = "Payone Gebühr";

            Buchung.Buchungsmemo = line._product_name + " " +  line._external_ref;
            Buchung.Buchungstext = Buchungstext;
            Buchung.Belegnummer = line._external_ref;
            Buchung.Periode = nPeriode;
            Buchung.Belegdatum = Convert.ToDateTime(line._date);
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = settings.SachkontoPayOne;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = settings.SachkontoGebuehr;
            Buchung.Betrag = Math.Round(Convert.ToDecimal(line.single_price, CultureInfo.GetCultureInfo(settings.culture)), 2);
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
            // Steuerschlüssel    
            // wenn mit Steuercode eingestellt ist VH nehmen
            if (settings.GebuehrMitSteuerBuchen.ToUpper() == "JA")
            {
                Buchung.Steuerart = "VH";
                Buchung.Steuerberechnung = 0;
                Buchung.Steuercode = settings.Steuercode;
            }


        }

        /// <summary>
        /// Fallback for payout rows: the full amount goes from the Payone account to the clearing
        /// account, with the caller's text as booking text.
        /// </summary>
        private void bucheNichtZugeordneterUmsatz(
            BuchungsTransferObject Buchung,
            DataPayOnePayout line, string _Buchungstext)
        {
            int nPeriode = 0;
            nPeriode = BasicTools.Date2Periode(Convert.ToDateTime(line._date));
            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = line._txid;
            Buchung.Buchungstext = _Buchungstext;
            Buchung.Belegnummer = StringWithMaxLength(line._txid, 20);
            Buchung.Betrag = Convert.ToDecimal(line._amount, CultureInfo.GetCultureInfo(settings.culture));
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = nPeriode;
            Buchung.Belegdatum = Convert.ToDateTime(line._date);
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = settings.SachkontoPayOne;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = settings.SachkontoKlaerung;
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
        }
        /// <summary>
        /// Product-file counterpart of the fallback above; the amount is single_price as parsed,
        /// without the rounding the fee booking applies.
        /// </summary>
        private void bucheNichtZugeordneterUmsatzProduct(
           BuchungsTransferObject Buchung,
           DataPayOneProducts line, string _Buchungstext)
        {
            int nPeriode = 0;
            nPeriode = BasicTools.Date2Periode(Convert.ToDateTime(line._date));
            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = line._external_ref;
            Buchung.Buchungstext = _Buchungstext;
            Buchung.Belegnummer = StringWithMaxLength(line._external_ref, 20);
            Buchung.Betrag = Convert.ToDecimal(line.single_price, CultureInfo.GetCultureInfo(settings.culture));
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = nPeriode;
            Buchung.Belegdatum = Convert.ToDateTime(line._date);
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = settings.SachkontoPayOne;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = settings.SachkontoKlaerung;
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
        }

        /// <summary>
        /// A 26-character reference keeps its first 20 characters; null or empty input returns
        /// "Keine Referenz!", so the document number is never empty.
        /// </summary>
        public string StringWithMaxLength(string value, int maxLength)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return value.Length <= maxLength ? value : value.Substring(0, maxLength);
            }
            else
            {
                return "Keine Referenz!";
            }
        }
        private string Data2String(DataPayOnePayout line)
        {
            return "";
        }
    }
}
