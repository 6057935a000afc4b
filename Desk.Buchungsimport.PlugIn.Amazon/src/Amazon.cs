/*
 * Imports a tab-separated settlement report into the clearing booking system as an IDeskPlugIn.
 * ParseImportFile first checks the account settings, asking the user for the main account through
 * a dialog when none is set, and then checks the culture and tax settings. It then reads the file
 * with LINQtoCSV into DataAmazon records, checks the posting periods, and routes each record by
 * transaction type, amount type and amount description to one of the buche* helpers. Each helper
 * fills a BuchungsTransferObject, which ClearingBuchungsautomat.save stores. The helpers share the
 * settings, the currency taken from the first record and the booking date set when the import
 * starts, so they only make sense after ParseImportFile has set these. On success the file is
 * moved into an Archiv folder beside it and the session number is returned; on an exception the
 * result carries -1 and the exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Desk.Buchungsimport.ClearingBasic;
using Desk.Buchungsimport.ClearingBasic.Validators;
using Desk.Buchungsimport.IPlugIn;
using Desk.Buchungsimport.Tools;
using Desk.Buchungsimport.Tools.csv;
using Desk.Buchungsimport.PlugIn.Amazon.Properties;
using LINQtoCSV;
using System.IO;
using System.Windows.Forms;

namespace Desk.Buchungsimport.PlugIn.Amazon
{
    /// <summary>
    /// The host reads Name, Version, ValidFileExtension and Icon to list the plugin, swaps settings
    /// through the explicit IDeskPlugIn.Settings property and calls ParseImportFile per file. The
    /// fields _Buchungsdatum and waehrung are overwritten by each call, so they hold only the state
    /// of the import in progress.
    /// </summary>
    public class Amazon : IDeskPlugIn
    {
        /// <summary>
        /// Nothing is set up here; settings come from the field initializer until the host assigns
        /// its own object.
        /// </summary>
        public Amazon()
        {

        }
        #region "Enumerationen"
        #endregion
        #region "privater Variablen"
		/// <summary>
		/// Default settings until the host sets IDeskPlugIn.Settings. ParseImportFile writes the
		/// account chosen in the dialog back into this object, so later imports on the same
		/// instance skip the dialog.
		/// </summary>
		private AmazonSettings settings = new AmazonSettings();
        private const string plugInName = "Amazon";
        /// <summary>
        /// Written to the log at the start of every import as well as returned by Version.
        /// </summary>
        private const string plugInVersion = "9.0.0.20";
        private const string plugInValidFileExtension = ".TXT";
        /// <summary>
        /// Booking date of the current import, set at the start of ParseImportFile and copied into
        /// every booking as Buchungsdatum, while Belegdatum comes from each line's posted date.
        /// </summary>
        private DateTime _Buchungsdatum = default(DateTime);
        /// <summary>
        /// Currency written into every booking as WKZ; the initial value is replaced by the first
        /// record's currency before any booking is built, so all lines of one file carry that
        /// currency.
        /// </summary>
        private string waehrung = "EUR";


        #endregion

		#region "Eigenschaften"
        /// <summary>
        /// Gibt den Namen des Plugins zurück.
        /// </summary>
        public string Name
        {
            get
            {
                return plugInName;
            }
        }
        /// <summary>
        /// Gibt einen eindeutigen Namen für das Plugin zurück.
        /// </summary>
        public string Version
        {
            get
            {
                return plugInVersion;
            }
        }
        /// <summary>
        /// Gibt die gültige Dateiendung zurück.
        /// </summary>
        public string ValidFileExtension
        {
            get
            {
                return plugInValidFileExtension;
            }
        }
        /// <summary>
        /// Gibt ein Icon zurück, welches in der Job-Verwaltung angezeigt werden kann.
        /// </summary>
        public Image Icon
        {
            get
            {
                // A new bitmap is scaled from the resource to 40 by 32 pixels on every get, so
                // each caller receives its own Image object.
                return new Bitmap(Resources.a_de_logo_RGB, new Size(40, 32));
            }
        }

        public System.Type SettingsType
        {
            // Tells the host which settings type belongs to the plugin, matching the object held
            // behind IDeskPlugIn.Settings.
            get { return typeof(AmazonSettings); }
        }

        /// <summary>
        /// Field name handed to BasicTools.GetBelIDByOrderID to find the document for an order id;
        /// set from outside, and ParseImportFile rewrites two older names to their newer form on
        /// each run.
        /// </summary>
        public string TransactionIDFieldName { get; set; }        
        #endregion

        #region "Properties"
        object IDeskPlugIn.Settings
        {
            get
            {
                return settings;
            }
            set
            {
                // The as cast yields null for any object that is not AmazonSettings; the next
                // import then fails on its first settings access, and the catch turns that into
                // result -1.
                settings = value as AmazonSettings;
            }
        }
        #endregion

		#region "Methoden"       
		/// <summary>
		/// Informiert den das Plugin, dass es eine zu verarbeitende Datei gibt.
		/// </summary>
		/// <param name="Filename">Name der Datei die verarbeitet werden soll.</param>
		public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum, string config)
        {
            // The config text is not used; this overload behaves exactly like the two-argument
            // one.
            return ParseImportFile(Filename, Buchungsdatum);
        }
        /// <summary>
        /// Returns -1 with an error text when settings or periods are rejected, -1 with the
        /// exception when anything throws, and otherwise the session number. Validation happens
        /// before any line is read, so a rejected setting never leaves partial bookings. In the
        /// loop, each line with a parsable date is routed by its transaction type; every type
        /// except Reserve leads to at least one booking.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum)
        {
            // Receives the message from the period check and is returned as the error text when
            // that check fails.
            string Meldung = null;
            try
            {
                string header = "";
                _Buchungsdatum = Buchungsdatum;
                Logger.LogInformation("Starte Import Amazon Version " + plugInVersion, null);
                // Datei wird in ein String-Array lesen
                string[] columns = System.IO.File.ReadAllLines(Filename);
				// The first raw line becomes the header given to ClearingBuchungsautomat.Init. An
				// empty file makes columns[0] throw IndexOutOfRangeException, which the catch
				// turns into -1. The file is read here in full and again below by LINQtoCSV.
				header = columns[0];
                string error = string.Empty;
                List<string> SKList = new List<string>();
                // Wenn kein Sachkonto hinterlegt ist, soll der Anwender ein Sachkonto auswählen.
                if( string.IsNullOrEmpty(settings.Sachkonto) ) 
                {
                    // Fenster zum Auswählen eines Sachkontos
                    var FormSachkonto = new frmSachkontenauswahl();
                    // Each entry pairs a country account with its country name after "; ".
                    // Whatever the form returns in Sachkonto is stored in settings and checked
                    // below together with the other accounts.
                    List<string> SachkontoListe = new List<string>();
                    SachkontoListe.Add(settings.SaKtoDeutschland + "; Deutschland");
                    SachkontoListe.Add(settings.SaKtoFrankreich + "; Frankreich");  
                    SachkontoListe.Add(settings.SaKtoItalien + "; Italien"); 
                    SachkontoListe.Add(settings.SaKtoSpanien + "; Spanien");  
                    SachkontoListe.Add(settings.SaKtoNiederlande + "; Niederlande");
                    SachkontoListe.Add(settings.SaKtoEngland + "; England");
                    SachkontoListe.Add(settings.SaKtoSchweden + "; Schweden");
                    SachkontoListe.Add(settings.SaKtoPolen + "; Polen");
                    FormSachkonto.Sachkontenliste = SachkontoListe;
                    FormSachkonto.LoadItems();
                    FormSachkonto.ShowDialog();
                    settings.Sachkonto = FormSachkonto.Sachkonto;                    
                }
                // All fifteen configured accounts go to SachkontenValidator.exists in one list.
                // Only the error text is looked at: when it is not empty the import stops before
                // the file is parsed, and nothing is saved.
                SKList.Add(settings.Sachkonto);
                SKList.Add(settings.GebuehrenAmazon);
                SKList.Add(settings.Klaerungskonto);
                SKList.Add(settings.Werbungskosten);
                SKList.Add(settings.Schadenerstattungen);
                SKList.Add(settings.FBAGebuehren);
                SKList.Add(settings.FBAInventory);
                SKList.Add(settings.Removal);
                SKList.Add(settings.Storage);
                SKList.Add(settings.ShippingChargeback);
                SKList.Add(settings.FBAInboundTransportationFee);
                SKList.Add(settings.FBAInboundTransportationProgramFee);
                SKList.Add(settings.REVERSAL_REIMBURSEMENT);
                SKList.Add(settings.COMPENSATED_CLAWBACK);
                SKList.Add(settings.CSBA);
                // Validieren der Sachkontoeinstellungen
                SachkontenValidator.exists( SKList, out error);
                if (!string.IsNullOrEmpty(error))
                {
                    Logger.LogInformation("Fehler in den Sachkonteneinstellungen: " + error, null);
                    return new ParseImportFileResult(-1, null, error);
                }
                {
                    Logger.LogInformation("Sachkonteneinstellungen ok", null);
                }
				// Every amount is parsed with CultureInfo.GetCultureInfo(settings.culture); with
				// "de-DE", for example, the text "12,50" becomes 12.50m. Without a culture the
				// import stops here with -1.
				if(string.IsNullOrEmpty(settings.culture))
                {
					Logger.LogInformation("Fehler: Bitte Ländereinstellung engeben", null);
					return new ParseImportFileResult(-1, null, "Bitte Ländereinstellung engeben");
                }
                //Validieren der Steuercodeeinstellungen
                if(!SteuerValidator.validate(settings.GebuehrMitSteuerBuchen, settings.Steuercode, out error))
                {
                    Logger.LogInformation("Fehler: "+ error, null);
                    return new ParseImportFileResult(-1, null, error);
                }
                // Beginne die Linqtocsv-Klasse zu nutzen.
                Logger.LogInformation("Starte einlesen der Datei", null);
                // Columns are split at tabs and matched by the header row; columns without a
                // DataAmazon property are skipped instead of raising an error, and the text is
                // decoded as UTF-8.
                CsvFileDescription csvFileDescription = new CsvFileDescription
                {
                    SeparatorChar = '\t', // tab delimited
                    FirstLineHasColumnNames = true, // column names in first record
                    IgnoreUnknownColumns = true,
                    TextEncoding = System.Text.Encoding.UTF8
                };
                // DataTabelle wird eingelesen. Die Klasse nimmt nur die Spalten als Einträge an aus denen die Klasse (kleingesch, kein Umlaut, eine Klasesse für jede Spalte der Tabelle) besteht 
                CsvContext cc = new CsvContext();
                // ToList reads the whole file now, so format errors in the data surface inside the
                // try and before any booking is saved.
                List<DataAmazon> records = cc.Read<DataAmazon>(Filename, csvFileDescription).ToList();
                Logger.LogInformation("Datei konnte eingelesen werden.", null);
                // Init gets the raw header, the file name, the plugin name and the session name,
                // and runs before the first save in the loop.
                ClearingBuchungsautomat.Init(header, Filename, Name, settings.SitzungName);
                // Every distinct posted date goes into the period check; an empty one, as on a
                // summary line, is left out. Lines whose date falls into a closed period are caught
                // here, before anything is saved.
                List<string> orderdates = (records.Select(c => c.posteddate).Distinct()).Where(d => !string.IsNullOrEmpty(d)).ToList();
                Logger.LogInformation("Prüfen der Perioden", null);
                // A closed period for any posted date rejects the whole file with the message from
                // checkPerioden.
                if (!BasicTools.checkPerioden(orderdates, out Meldung))
                {
                    Logger.LogInformation(Meldung, null);
                    return new ParseImportFileResult(-1, null, Meldung);
                }
                //Ab hier kommt eine Zeile aus dem Amazon Report in die foreach-Schleife
				bool ret = false;

                // A file with only a header row makes records[0] throw, and the catch returns -1.
                // The first record's currency is taken even when that record has no posted date
                // and is skipped in the loop.
                waehrung = records[0].currency;
                // Seit dem 09.07.2020 hat sich der Name im Amazon Report geändert. Es gibt zur Zeit keine Möglichkeit dies abzufragen. 
                // Ich weiß auch nicht ob das auch bei den deutschen Daten passiert ist. Somit ändere ich das überall von der alten auf die neue Version.
                if(TransactionIDFieldName == "VKWSBestellnummer") { Logger.LogInformation("VKWSBestellnummer => WSBestellNr", null); TransactionIDFieldName = "WSBestellNr"; }
                if(TransactionIDFieldName == "VKWSBestellnummerProduktportal") { Logger.LogInformation("VKWSBestellnummerProduktportal => WSBestellNrProduktportal", null); TransactionIDFieldName = "WSBestellNrProduktportal"; }
                // The descriptions tested within one case are all different, so each line leads to
                // at most one booking.
                foreach (DataAmazon line in records)
                {
                    Logger.LogInformation("Verarbeite OrderID: " + line.orderid, null);
                    BuchungsTransferObject Buchung = new BuchungsTransferObject();
					DateTime outParam = new DateTime();
                    // Lines whose posted date does not parse, empty dates included, are skipped
                    // without any booking. The date is parsed with the current culture, while
                    // amounts use settings.culture.
                    if (!DateTime.TryParse(line.posteddate, out outParam))
                        continue;
                    // The same log text goes with every save of this line.
                    string log = Data2String(line);
                    ret = false;
                    // Transaction types not listed go to the default branch as a clearing booking,
                    // while Reserve lines produce nothing.
                    switch (line.transactiontype)
                    {
                        case "Order":
                        case "Refund":
                        case "Chargeback Refund": // Order, Refund und Chargeback Refund gleich behandeln
                            // Principal, tax, gift wrap, goodwill, shipping and promotion amounts
                            // are payments against the order's document. A line with ItemPrice,
                            // Principal and amount "19,99" under de-DE becomes one booking of
                            // 19.99m, either to the invoice recipient or to clearing, as
                            // bucheCaptureRefund decides.
                            if(line.amounttype == "ItemPrice" && line.amountdescription == "Principal"
                            || line.amounttype == "ItemPrice" && line.amountdescription == "Tax"
                            || line.amounttype == "ItemPrice" && line.amountdescription == "GiftWrap"
                            || line.amounttype == "ItemPrice" && line.amountdescription == "GiftwrapChargeback"
                            || line.amounttype == "ItemPrice" && line.amountdescription == "Tax"
                            || line.amounttype == "ItemPrice" && line.amountdescription == "GiftWrapTax"
                            || line.amounttype == "ItemPrice" && line.amountdescription == "Goodwill"
                            || line.amounttype == "ItemPrice" && line.amountdescription == "Shipping"
                            || line.amounttype == "ItemPrice" && line.amountdescription == "ShippingTax"
                            || line.amounttype == "Promotion" && line.amountdescription == "Shipping"
                            || line.amounttype == "Promotion" && line.amountdescription == "TaxDiscount"
                            || line.amounttype == "Promotion" && line.amountdescription == "Principal")
                            {
                                Logger.LogInformation("Buche Order oder Refund", null);
                                bucheCaptureRefund(Buchung, line);
                                ret = true;
                                // The booking's error comes from the document lookup inside
                                // bucheCaptureRefund; it is only logged after saving and does not
                                // stop the import.
                                ClearingBuchungsautomat.save(Buchung, log);
                                if (!string.IsNullOrEmpty(Buchung.error))
                                {
                                    Logger.LogInformation("Fehler beim Speichern der Buchung: " + Buchung.error, null);
                                }
                            }
                            // Percentage-type item fees go to the GebuehrenAmazon account through
                            // GebuehrArt.prozent, CSBAFee to the CSBA account.
                            if(line.amounttype == "ItemFees" && line.amountdescription == "Commission" 
                            || line.amounttype == "ItemFees" && line.amountdescription == "ShippingHB"
                            || line.amounttype == "ItemFees" && line.amountdescription == "RefundCommission"
                            || line.amounttype == "ItemFees" && line.amountdescription == "GiftWrapTax"
                            || line.amounttype == "ItemFees" && line.amountdescription == "RefundCommission"
                            || line.amounttype == "ItemFees" && line.amountdescription == "GiftwrapChargeback"
                            || line.amounttype == "ItemFees" && line.amountdescription == "CSBAFee")
                            {
                                var sub = new BuchungsTransferObject();
                                bucheGebuehr(sub, line, line.amountdescription == "CSBAFee" ? GebuehrArt.CSBA : GebuehrArt.prozent);
                                ClearingBuchungsautomat.save(sub, log);
                                ret = true;
                            }
                            // Shipping chargeback fees go to their own account through
                            // GebuehrArt.ShippingChargeback.
                            if(line.amounttype == "ItemFees" && line.amountdescription == "ShippingChargeback")
                            {
                                var sub = new BuchungsTransferObject();
                                bucheGebuehr(sub, line, GebuehrArt.ShippingChargeback);
                                ClearingBuchungsautomat.save(sub, log);
                                ret = true;
                            }
                            // Per-unit fulfilment fees go to the FBAGebuehren account with the
                            // text "FBA Gebühr".
                            if(line.amounttype == "ItemFees" && line.amountdescription == "FBAPerUnitFulfillmentFee")
                            {
                                var sub = new BuchungsTransferObject();
                                bucheGebuehr(sub, line, GebuehrArt.FBAGebuehren);
                                ClearingBuchungsautomat.save(sub, log);
                                ret = true;
                            }
                            // Withheld VAT is not mapped to an account; it goes to clearing with
                            // the amount description as text.
                            if(line.amounttype == "ItemWithheldTax" && line.amountdescription == "MarketplaceFacilitatorVAT-Shipping" || line.amounttype == "ItemWithheldTax" && line.amountdescription == "MarketplaceFacilitatorVAT-Principal")
                            {
                                var sub = new BuchungsTransferObject();
                                bucheNichtZugeordneterUmsatz(sub, line, line.amountdescription);
                                ClearingBuchungsautomat.save(sub, log);
                                ret = true;
                            }
                            // When none of the branches above matched, the line still reaches the
                            // clearing account as "Nicht zugeordnet", so no line of these three
                            // types goes unbooked.
                            if (!ret)
                            {
                                var sub = new BuchungsTransferObject();
                                bucheNichtZugeordneterUmsatz(sub, line, "Nicht zugeordnet");
                                ClearingBuchungsautomat.save(sub, log);
                            }
                            break;
                        // Reserve lines produce no booking at all, not even on the clearing
                        // account.
                        case "Reserve":
                            break;
                        case "other-transaction":
                            // Service fees are booked like percentage fees to the GebuehrenAmazon
                            // account.
                            if(line.amounttype == "other-transaction" && line.amountdescription == "Paid Services Fee")
                            {
                                var sub = new BuchungsTransferObject();
                                bucheGebuehr(sub, line, GebuehrArt.prozent);
                                ClearingBuchungsautomat.save(sub, log);
                                ret = true;
                            }
                            // Reversed reimbursements are credited to the REVERSAL_REIMBURSEMENT
                            // account.
                            if(line.amounttype == "FBA Inventory Reimbursement" && line.amountdescription == "REVERSAL_REIMBURSEMENT")
                            {
                                BuchungsTransferObject subbucheGebuehr = new BuchungsTransferObject();
                                bucheGebuehr(subbucheGebuehr, line, GebuehrArt.REVERSAL_REIMBURSEMENT);
                                ClearingBuchungsautomat.save(subbucheGebuehr, log);
                                ret = true;
                            }
                            if(line.amountdescription == "BuyerRecharge")
                            {
                                // A positive recharge goes to the clearing account; zero or a
                                // negative amount is booked as a fee.
                                if(Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture)) > 0)
                                {
                                    BuchungsTransferObject subbucheNichtZugeordneterUmsatz = new BuchungsTransferObject();
                                    bucheNichtZugeordneterUmsatz(subbucheNichtZugeordneterUmsatz, line, "Buyer Recharge");
                                    ClearingBuchungsautomat.save(subbucheNichtZugeordneterUmsatz, log);
                                    if (!string.IsNullOrEmpty(subbucheNichtZugeordneterUmsatz.error))
                                    {
                                        Logger.LogInformation("Fehler beim Speichern der Buchung: " + subbucheNichtZugeordneterUmsatz.error, null);
                                    }
                                    ret = true;
                                }
                                else
                                {
                                    BuchungsTransferObject subbucheGebuehr = new BuchungsTransferObject();
                                    bucheGebuehr(subbucheGebuehr, line, GebuehrArt.prozent);
                                    ClearingBuchungsautomat.save(subbucheGebuehr, log);
                                    ret = true;
                                }
                            }
                            // These four descriptions are matched whatever the amount type is, and
                            // all of them are booked as percentage fees.
                            if(line.amountdescription == "Shipping label purchase" || line.amountdescription == "Shipping label purchase for return" || line.amountdescription == "Subscription Fee" || line.amountdescription == "WarehousePrep")
                            {
                                BuchungsTransferObject subbucheGebuehr = new BuchungsTransferObject();
                                bucheGebuehr(subbucheGebuehr, line, GebuehrArt.prozent);
                                ClearingBuchungsautomat.save(subbucheGebuehr, log);
                                ret = true;
                            }
                            // Inbound transport fees and the program fee below each credit their
                            // own configured account.
                            if(line.amountdescription == "FBAInboundTransportationFee")
                            {
                                BuchungsTransferObject subbucheGebuehr = new BuchungsTransferObject();
                                bucheGebuehr(subbucheGebuehr, line, GebuehrArt.FBAInboundTransportationFee);
                                ClearingBuchungsautomat.save(subbucheGebuehr, log);
                                ret = true;
                            }
                            if(line.amountdescription == "FBAInboundTransportationProgramFee")
                            {
                                BuchungsTransferObject subbucheGebuehr = new BuchungsTransferObject();
                                bucheGebuehr(subbucheGebuehr, line, GebuehrArt.FBAInboundTransportationProgramFee);
                                ClearingBuchungsautomat.save(subbucheGebuehr, log);
                                ret = true;
                            }
                            // Prep fee refunds and reserve balances are not mapped to an account;
                            // they go to clearing with the description as text.
                            if(line.amountdescription == "PREPFEE_REFUND" || line.amountdescription == "Current Reserve Amount" 
                                || line.amountdescription == "Previous Reserve Amount Balance")
                            {
                                BuchungsTransferObject subbucheNichtZugeordneterUmsatz = new BuchungsTransferObject();
                                bucheNichtZugeordneterUmsatz(subbucheNichtZugeordneterUmsatz, line, line.amountdescription);
                                ClearingBuchungsautomat.save(subbucheNichtZugeordneterUmsatz, log);
                                ret = true;
                            }
                            // Damage reimbursements are credited to Schadenerstattungen, with the
                            // SKU as document number.
                            if(line.amountdescription == "WAREHOUSE_DAMAGE" && line.amounttype == "FBA Inventory Reimbursement")
                            {
                                BuchungsTransferObject subSchadenerstattung = new BuchungsTransferObject();
                                bucheSchadenerstattung(subSchadenerstattung, line, line.amountdescription);
                                ClearingBuchungsautomat.save(subSchadenerstattung, log);
                                ret = true;
                            }
                            // Both storage descriptions credit the Storage account with the fixed
                            // text "Storage".
                            if(line.amounttype == "other-transaction" && line.amountdescription == "StorageRenewalBilling" 
                               || line.amounttype == "other-transaction" && line.amountdescription == "Storage Fee")
                            {
                                BuchungsTransferObject subbucheGebuehr = new BuchungsTransferObject();
                                bucheGebuehr(subbucheGebuehr, line, GebuehrArt.Storage);
                                ClearingBuchungsautomat.save(subbucheGebuehr, log);
                                ret = true;
                            }
                            // Removal and disposal both credit the Removal account with the fixed
                            // text "Removal".
                            if(line.amounttype == "other-transaction" && line.amountdescription == "RemovalComplete"
                               || line.amounttype == "other-transaction" && line.amountdescription == "DisposalComplete")
                            {
                                BuchungsTransferObject subbucheGebuehr = new BuchungsTransferObject();
                                bucheGebuehr(subbucheGebuehr, line, GebuehrArt.Removal);
                                ClearingBuchungsautomat.save(subbucheGebuehr, log);
                                ret = true;
                            }
                            if(line.amounttype == "FBA Inventory Reimbursement" && line.amountdescription == "COMPENSATED_CLAWBACK")
                            {
                                BuchungsTransferObject subbucheGebuehr = new BuchungsTransferObject();
                                bucheGebuehr(subbucheGebuehr, line, GebuehrArt.COMPENSATED_CLAWBACK);
                                ClearingBuchungsautomat.save(subbucheGebuehr, log);
                                ret = true;
                            }
                            // Fallback clearing booking for other-transaction lines that no rule
                            // above matched.
                            if (!ret)
                            {
                                var sub = new BuchungsTransferObject();
                                bucheNichtZugeordneterUmsatz(sub, line, "Nicht zugerodnet");
                                ClearingBuchungsautomat.save(sub, log);
                            }
                            break;
                        case "ServiceFee":
                            // Advertising costs credit the Werbungskosten account with the text
                            // "Amazon Werbungskosten".
                            if(line.amounttype == "Cost of Advertising" && line.amountdescription == "TransactionTotalAmount")
                            {
                                var sub = new BuchungsTransferObject();
                                bucheGebuehr(sub, line, GebuehrArt.werbungskosten);
                                ClearingBuchungsautomat.save(sub, log);
                                ret = true;
                            }
                            // Other service fee lines reach clearing with a text naming the type.
                            if (!ret)
                            {
                                BuchungsTransferObject subbucheNichtZugeordneterUmsatz = new BuchungsTransferObject();
                                bucheNichtZugeordneterUmsatz(subbucheNichtZugeordneterUmsatz, line, "ServiceFee nicht zugeordnet");
                                ClearingBuchungsautomat.save(subbucheNichtZugeordneterUmsatz, log);
                            }
                            break;
                        case "Lightning Deal Fee":
                            // Lightning deal fees are booked as percentage fees; lines with other
                            // amount types fall to clearing.
                            if(line.amounttype == "LightningDealFee" && line.amountdescription == "LightningDealFee")
                            {
                                var sub = new BuchungsTransferObject();
                                bucheGebuehr(sub, line, GebuehrArt.prozent);
                                ClearingBuchungsautomat.save(sub, log);
                                ret = true;
                            }
                            if (!ret)
                            {
                                var sub = new BuchungsTransferObject();
                                bucheNichtZugeordneterUmsatz(sub, line, "Lightning Deal Fee nicht zugeordnet");
                                ClearingBuchungsautomat.save(sub, log);
                            }
                            break;
                        case "CouponRedemptionFee":
                            // Only the amount type is checked here, so any description of this
                            // type is booked as a percentage fee, with the text set to
                            // "CouponRedemptionFee" in bucheGebuehr.
                            if(line.amounttype == "CouponRedemptionFee")
                            {
                                BuchungsTransferObject subbucheGebuehr = new BuchungsTransferObject();
                                bucheGebuehr(subbucheGebuehr, line, GebuehrArt.prozent);
                                ClearingBuchungsautomat.save(subbucheGebuehr, log);
                                ret = true;
                            }
                            if (!ret)
                            {
                                BuchungsTransferObject sub = new BuchungsTransferObject();
                                bucheNichtZugeordneterUmsatz(sub, line, "CouponRedemptionFee nicht zugeordnet");
                                ClearingBuchungsautomat.save(sub, log);
                            }
                            break;
                        case "Commingling VAT":
                            // Commingling VAT always ends on the clearing account; matched and
                            // unmatched lines differ only in their text.
                            if( line.amounttype == "other-transaction" && line.amountdescription == "Commingling VAT")
                            {
                                BuchungsTransferObject sub = new BuchungsTransferObject();
                                bucheNichtZugeordneterUmsatz(sub, line, "Commingling VAT");
                                ClearingBuchungsautomat.save(sub, log);
                                ret = true;
                            }
                            if (!ret)
                            {
                                BuchungsTransferObject sub = new BuchungsTransferObject();
                                bucheNichtZugeordneterUmsatz(sub, line, "Commingling VAT nicht zugeordnet");
                                ClearingBuchungsautomat.save(sub, log);
                            }
                            break;
                        case "Vine Enrollment Fee":
                            // bucheGebuehr replaces the order id with the fixed text "Vine
                            // Enrollment Fee" for this amount type, so memo and document number
                            // carry that text.
                            if (line.amounttype == "Vine Enrollment Fee" && line.amountdescription == "Vine Enrollment Fee")
                            {
                                BuchungsTransferObject subbucheGebuehr = new BuchungsTransferObject();
                                bucheGebuehr(subbucheGebuehr, line, GebuehrArt.prozent);
                                ClearingBuchungsautomat.save(subbucheGebuehr, log);
                                ret = true;
                            }
                            if (!ret)
                            {
                                BuchungsTransferObject sub = new BuchungsTransferObject();
                                bucheNichtZugeordneterUmsatz(sub, line, "Vine Enrollment Fee nicht zugeordnet");
                                ClearingBuchungsautomat.save(sub, log);
                            }
                            break;
                        default:
                            // A line of an unknown transaction type still appears as a clearing
                            // booking with the text "Unbekannte Satzart".
                            BuchungsTransferObject sub1 = new BuchungsTransferObject();
                            bucheNichtZugeordneterUmsatz(sub1, line, "Unbekannte Satzart");
                            ClearingBuchungsautomat.save(sub1, log);
                            break;
                    }
                }
                // The archive folder sits beside the import file and is created when missing.
                String Archiv = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Filename), "Archiv");
                if (!Directory.Exists(Archiv)) Directory.CreateDirectory(Archiv);
                // The file is moved only after every line has been saved. A file of the same name
                // archived before is kept, and this one gets the time of the import in front.
                File.Move(Filename, BasicTools.ArchivDatei(Archiv, Filename));
                // Ende der Verarbeitung
                return new ParseImportFileResult(ClearingBuchungsautomat.Sitzung, null, null);
            }
            catch (Exception ex)
            {
                // Any exception is logged and returned as -1 with the exception: an unreadable
                // file, a bad date or amount, or a failed move.
                Logger.LogException(ex, null);
                return new  ParseImportFileResult(-1, ex, null);
            }
        }
        
        /// <summary>
        /// Books a payment or refund line against the document found for its order id. When a
        /// document is found and the currency check passes, Sachkonto is debited and the invoice
        /// recipient is credited as debtor with attribute OP. Otherwise Klaerungskonto is credited
        /// with attribute klaerung. For example, a lookup result with BelID 42 leads to the debtor
        /// booking, while BelID 0 leads to clearing.
        /// </summary>
        private void bucheCaptureRefund( BuchungsTransferObject Buchung, DataAmazon line)
        {
            // Die Buchung wird eingestellt auf den Beleg mit der entsprechenden AmazonID
            int Periode = 0;
            // Convert.ToDateTime parses with the current culture; a posted date that passed
            // TryParse in the loop parses the same way here.
            Periode   = BasicTools.Date2Periode( Convert.ToDateTime(line.posteddate));
            // The lookup uses the order id and the field name in TransactionIDFieldName; the
            // result's BelID, error, recipient and FibuTan drive everything below.
            var binfo = BasicTools.GetBelIDByOrderID(line.orderid, TransactionIDFieldName);
            Buchung.SitzungsName     = settings.SitzungName;
            Buchung.Buchungsmemo     = line.orderid;
            Buchung.Buchungstext     = "Zahlungseingang";
            Buchung.Belegnummer      = line.orderid;
            Buchung.WKZ              = waehrung;
            Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
            // BetragEW gets the same amount; no conversion to another currency takes place here.
            Buchung.BetragEW         = Buchung.Betrag;
            Buchung.Periode          = Periode;
            Buchung.Belegdatum       = Convert.ToDateTime(line.posteddate);
            Buchung.Buchungsdatum    = _Buchungsdatum;
			// A failed currency check forces BelID to 0, so the branch below books to clearing.
			// The text gets "WKZ DIF" and the recipient in front, as in "WKZ DIF 10001
			// Zahlungseingang".
			if(!BuchungValidator.checkWKZ(binfo)){ binfo.BelID = 0; Buchung.Buchungstext = "WKZ DIF " + binfo.Rechnungsempfaenger + " " + Buchung.Buchungstext; }
			// Lookup errors are also booked to clearing; their code and text are copied onto the
			// booking so that the caller logs them after the save.
			if (binfo.BelID == 0 || !string.IsNullOrEmpty(binfo.error))
            {
                Buchung.KontoSoll        = settings.Sachkonto;
                Buchung.KontoSollTyp     = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben       = settings.Klaerungskonto;
                Buchung.KontoHabenTyp    = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Attribut         = (int)BuchungTransferObjektAttribut.klaerung;
				if(!string.IsNullOrEmpty(binfo.error))
                {
                    Buchung.errorCode       = binfo.errorCode;
                    Buchung.error           = binfo.error;
                }
            }
            else
            {
                Buchung.Adresse          = binfo.AdressHandle;
                // Order, Refund and Chargeback Refund credit the invoice recipient, as account
                // type 1. The refunds only change the text to "Rückerstattung".
                if (line.transactiontype == "Order")
                {
                    Buchung.KontoSoll    = settings.Sachkonto;
                    Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                    Buchung.KontoHaben       = binfo.Rechnungsempfaenger;
                    Buchung.KontoHabenTyp    = (short)BuchungsKontotyp.Debitor;
                    Buchung.Attribut         = (int)BuchungTransferObjektAttribut.OP;
                }
                if (line.transactiontype == "Refund" || line.transactiontype == "Chargeback Refund")
                {
                    Buchung.KontoSoll    = settings.Sachkonto;
                    Buchung.KontoSollTyp     = (short)BuchungsKontotyp.Sachkonto;
                    Buchung.KontoHaben       = binfo.Rechnungsempfaenger;
                    Buchung.KontoHabenTyp    = (short)BuchungsKontotyp.Debitor;
                    Buchung.Buchungstext     = "Rückerstattung";
                    Buchung.Attribut         = (int)BuchungTransferObjektAttribut.OP;
                }
				// The open-item number is always the formatted document number. Amount, collection
				// type and dates are set only when GetOPNummer returns nothing for the document's
				// FibuTan.
				Buchung.OPNummer         = binfo.BelegnummerFormatiert; 
				if (string.IsNullOrEmpty( BasicTools.GetOPNummer( binfo.FibuTan ) )) 
				{
					Buchung.OPNummer         = binfo.BelegnummerFormatiert;
					Buchung.OPBetrag         = Buchung.Betrag;
					Buchung.OPNummer         = binfo.BelegnummerFormatiert;
					Buchung.OPInkassoart     = settings.OPInkassoart;
					// Due date and item date are the time of the import, not the posted date of
					// the line.
					Buchung.OPFaelligkeit    = DateTime.Now;
					Buchung.OPDatum          = DateTime.Now;
				}
            }
        }
        /// <summary>
        /// Books a line that has no account of its own from Sachkonto to Klaerungskonto with
        /// attribute klaerung. The memo is "orderid;amounttype;amountdescription", or just the text
        /// when there is no order id.
        /// </summary>
        private void bucheNichtZugeordneterUmsatz( BuchungsTransferObject Buchung, DataAmazon line, string Buchungstext)
        {
            int Periode = 0;
            Periode = BasicTools.Date2Periode(Convert.ToDateTime(line.posteddate));
            Buchung.WKZ = waehrung;
            Buchung.SitzungsName = settings.SitzungName;
            if(string.IsNullOrEmpty(line.orderid)) Buchung.Buchungsmemo = Buchungstext; else Buchung.Buchungsmemo = line.orderid + ";" + line.amounttype + ";" + line.amountdescription;
            Buchung.Buchungstext    = Buchungstext;
            // The document number keeps at most 20 characters: a 25-character order id keeps its
            // first 20. Only a null id becomes "1"; an empty id stays empty.
            if (line.orderid != null) Buchung.Belegnummer = (line.orderid.Length <= 20 ? line.orderid : line.orderid.Substring(0, 20)); else Buchung.Belegnummer = "1";
            Buchung.Betrag          = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
            Buchung.BetragEW        = Buchung.Betrag;
            Buchung.Periode         = Periode;
            Buchung.Belegdatum      = Convert.ToDateTime(line.posteddate);
            Buchung.Buchungsdatum   = _Buchungsdatum;
            Buchung.KontoSoll       = settings.Sachkonto;
            Buchung.KontoSollTyp    = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben      = settings.Klaerungskonto;
            Buchung.KontoHabenTyp   = (short)BuchungsKontotyp.Sachkonto; 
            Buchung.Attribut        = (int)BuchungTransferObjektAttribut.klaerung;
        }
        /// <summary>
        /// Credits a damage reimbursement to Schadenerstattungen. The check looks at the order id,
        /// but the memo is built from the SKU, amount type and description, and the SKU is also the
        /// document number.
        /// </summary>
        private void bucheSchadenerstattung( BuchungsTransferObject Buchung, DataAmazon line, string Buchungstext)
        {
			int Periode = 0;
			Periode = BasicTools.Date2Periode(Convert.ToDateTime(line.posteddate));
			Buchung.WKZ = waehrung;
			Buchung.SitzungsName = settings.SitzungName;
            if(string.IsNullOrEmpty(line.orderid)) Buchung.Buchungsmemo = Buchungstext; else Buchung.Buchungsmemo = line.sku + ";" + line.amounttype + ";" + line.amountdescription;
			Buchung.Buchungstext    = Buchungstext;
			Buchung.Belegnummer     = line.sku; // SKU
			Buchung.Betrag          = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
			Buchung.BetragEW        = Buchung.Betrag;
			Buchung.Periode         = Periode;
			Buchung.Belegdatum      = Convert.ToDateTime(line.posteddate);
            Buchung.Buchungsdatum   = _Buchungsdatum;
			Buchung.KontoSoll       = settings.Sachkonto;
			Buchung.KontoSollTyp    = (short)BuchungsKontotyp.Sachkonto;
			Buchung.KontoHaben      = settings.Schadenerstattungen;
			Buchung.KontoHabenTyp   = (short)BuchungsKontotyp.Sachkonto; 
			Buchung.Attribut        = (int)BuchungTransferObjektAttribut.klaerung; // nicht zugeordnete Zahlung
        }
        /// <summary>
        /// Books a fee from Sachkonto to the account chosen by gebuehrArt, using the line's amount
        /// with its sign unchanged. The method writes back into line.orderid, so the DataAmazon
        /// record itself carries the replacement text afterwards.
        /// </summary>
        private void bucheGebuehr( BuchungsTransferObject Buchung, DataAmazon line, GebuehrArt gebuehrArt)
        {// Die Buchung wird eingestellt auf den Beleg mit der entsprechenden AmazonID
			int Periode = 0;
			Periode = BasicTools.Date2Periode(Convert.ToDateTime(line.posteddate));
            // An empty order id becomes "Keine OrderID" (13 characters), so the memo and the
            // document number get a text.
            if (line.orderid.IsNullOrEmpty())
            {
                line.orderid = "Keine OrderID";
            }
            if (line.amounttype == "Vine Enrollment Fee")
            {
                line.orderid = "Vine Enrollment Fee";
            }
			Buchung.WKZ = waehrung;
			Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = line.orderid;
			// The text defaults to the amount description; some fee kinds replace it with a fixed
			// text in the switch below.
			Buchung.Buchungstext = line.amountdescription; 
            if(line.amounttype == "CouponRedemptionFee") Buchung.Buchungstext = "CouponRedemptionFee";
			// The document number is the memo cut to 20 characters: "Vine Enrollment Fee" with 19
			// characters stays whole.
			Buchung.Belegnummer = (Buchung.Buchungsmemo.Length <= 20 ? Buchung.Buchungsmemo : Buchung.Buchungsmemo.Substring(0, 20));
			if (string.IsNullOrEmpty(Buchung.Belegnummer)) { Buchung.Belegnummer = "1"; }
			Buchung.Periode = Periode;
			Buchung.Belegdatum = Convert.ToDateTime(line.posteddate);
			Buchung.Buchungsdatum = _Buchungsdatum;
			Buchung.KontoSoll = settings.Sachkonto;
			Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            // Each case sets the credit account and parses the amount the same way; the cases
            // differ only in the account and sometimes the text.
            switch (gebuehrArt)
            {
                case GebuehrArt.prozent:
                    Buchung.KontoHaben       = settings.GebuehrenAmazon;
                    Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
                    break;
                case GebuehrArt.klaerung:
					Buchung.KontoHaben       = settings.Klaerungskonto;
			        Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
                    break;
                case GebuehrArt.werbungskosten:
					Buchung.KontoHaben       = settings.Werbungskosten;
			        Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
			        Buchung.Buchungstext     = "Amazon Werbungskosten";
                    break;
                case GebuehrArt.FBAGebuehren:
					Buchung.KontoHaben       = settings.FBAGebuehren;
			        Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
                    Buchung.Buchungstext     = "FBA Gebühr";
                    break;
                case GebuehrArt.Storage:
					Buchung.KontoHaben       = settings.Storage;
			        Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
                    Buchung.Buchungstext     = "Storage";
                    break;
                case GebuehrArt.Removal:
					Buchung.KontoHaben       = settings.Removal;
			        Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
			        Buchung.Buchungstext     = "Removal";
                    break;
                case GebuehrArt.FBAInventory:
					Buchung.KontoHaben       = settings.FBAInventory;
			        Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
			        Buchung.Buchungstext     = "FBA Inventory";
                    break;
                case GebuehrArt.ShippingChargeback:
					Buchung.KontoHaben       = settings.ShippingChargeback;
			        Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
                    break;
                case GebuehrArt.FBAInboundTransportationFee:
					Buchung.KontoHaben       = settings.FBAInboundTransportationFee;
			        Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
                    break;
                case GebuehrArt.FBAInboundTransportationProgramFee:
					Buchung.KontoHaben       = settings.FBAInboundTransportationProgramFee;
			        Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
                    break;
                case GebuehrArt.REVERSAL_REIMBURSEMENT:
					Buchung.KontoHaben       = settings.REVERSAL_REIMBURSEMENT;
			        Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
                    break;
                case GebuehrArt.COMPENSATED_CLAWBACK:
					Buchung.KontoHaben       = settings.COMPENSATED_CLAWBACK;
			        Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
                    break;
                case GebuehrArt.CSBA:
					Buchung.KontoHaben       = settings.CSBA;
			        Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
                    break;
            }
            // The setting is compared with "JA" in upper case, so "ja" also counts. When it
            // matches, tax kind "VH", the calculation from GetSteuerberechnung and the tax code
            // are added. Attribut is assigned twice, and the later fixed value is the one that
            // remains.
            if(settings.GebuehrMitSteuerBuchen.ToUpper() == "JA")
            {
                Buchung.KontoHabenTyp   = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Attribut        = (int)BuchungTransferObjektAttribut.klaerung;		
                Buchung.Steuerart       = "VH";
                Buchung.Steuerberechnung= BasicTools.GetSteuerberechnung(settings.Steuercode);
                Buchung.Steuercode      = settings.Steuercode;
                Buchung.Attribut        = 295433;
            }
            else
            {
                // Without tax the credit stays a plain ledger account with attribute klaerung.
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;                
            }
        }
        /// <summary>
        /// Fills an error booking with code "201". The document number is the last seven characters
        /// of the order id, so an order id shorter than seven characters makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void bucheError( BuchungsTransferObject Buchung, DataAmazon line)
        {
            int Periode = 0;
            
            Periode   = BasicTools.Date2Periode( Convert.ToDateTime(line.posteddate)) ;
            string Buchungstext = "Nicht zugeordneter Umsatz";
            Buchung.WKZ              = waehrung;
            Buchung.SitzungsName     = settings.SitzungName ;
            Buchung.Buchungsmemo     = line.amountdescription;
            Buchung.Buchungstext     = Buchungstext;
            Buchung.Belegnummer      = line.orderid.Substring( line.orderid.Length - 7); // Bestellnummer
            Buchung.Betrag           = Convert.ToDecimal(line.amount, CultureInfo.GetCultureInfo(settings.culture));
            Buchung.errorCode        = "201"; 
            Buchung.error            = "Zeile kann nicht interpretiert werden";
        }
        private string Data2String(DataAmazon line)
        {
            return "";
        }
		#endregion
    }
}
