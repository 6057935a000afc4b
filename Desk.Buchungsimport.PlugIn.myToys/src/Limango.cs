/*
 * Imports one CSV file of transactions as bookings. It first checks the three general ledger
 * accounts and the culture from the settings, then reads the delimiter and data start line from
 * the JSON config. Each parsed row becomes a ClearingBaseObject. Rows with a parseable date and a
 * non-empty TransactionID are turned into a BuchungsTransferObject by bucheCaptureRefund and saved
 * through ClearingBuchungsautomat. Init runs once before the row loop, and the posting date passes
 * to bucheCaptureRefund through the _buchungsDatum field. The file is then archived, and the
 * session is returned.
 */
using Desk.Buchungsimport.PlugIn.myToys.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Desk.Buchungsimport.IPlugIn;
using Desk.Buchungsimport.Tools;
using Desk.CSVManager;
using Desk.Buchungsimport.ClearingBasic;
using Desk.Buchungsimport.ClearingBasic.Models.Converter;
using Newtonsoft.Json;
using Desk.Buchungsimport.ClearingBasic.Models;
using Desk.Buchungsimport.ClearingBasic.Transformatoren;


namespace Desk.Buchungsimport.PlugIn.myToys
{
    /// <summary>
    /// Settings are assigned through the explicit interface property, and TransactionIDFieldName is
    /// set from outside and only passed on to the order lookup.
    /// </summary>
    public class Limango : Desk.Buchungsimport.IPlugIn.IDeskPlugIn
    {
        #region Public Properties

        private const string  plugInName             = "myToys";
        private const string  plugInVersion          = "9.0.0.4";
        private const string  plugInValidFileExtension = ".CSV";

        public string Name { get { return plugInName; } }
        public string Version { get { return plugInVersion; } }
        public string ValidFileExtension { get { return plugInValidFileExtension; } }
        /// <summary>
        /// Each read builds a new Bitmap from the resource image, so every caller gets its own
        /// instance.
        /// </summary>
        public Image  Icon { get { return new Bitmap(PlugIn.myToys.Properties.Resources.myToys); } }
        public Type   SettingsType { get { return typeof(Desk.Buchungsimport.PlugIn.myToys.MySettings); } }
        public string TransactionIDFieldName { get; set; }

            #endregion

        #region IExportPlugIn Method

        /// <summary>
        /// The setter uses as, so assigning an object that is not a MySettings stores null.
        /// </summary>
        object Desk.Buchungsimport.IPlugIn.IDeskPlugIn.Settings { get { return settings; } set { settings = value as Desk.Buchungsimport.PlugIn.myToys.MySettings; } }
        #endregion

        #region Constructor / Destructors


        private MySettings settings = new MySettings();
        /// <summary>
        /// Posting date of the running import, set by ParseImportFile before the row loop and
        /// copied into every booking by bucheCaptureRefund.
        /// </summary>
        private DateTime _buchungsDatum;


        #endregion


        #region IDeskPlugIn Methode

        #region ParseImportFile
        /// <summary>
        /// Only the overload with a JSON config is supported; this one always throws.
        /// </summary>
        public Desk.Buchungsimport.IPlugIn.ParseImportFileResult ParseImportFile(String Filename, DateTime Buchungsdatum)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns -1 with a message when the accounts or the culture fail validation; otherwise it
        /// returns the session number of ClearingBuchungsautomat.
        /// </summary>
        public Desk.Buchungsimport.IPlugIn.ParseImportFileResult ParseImportFile(String Filename, DateTime Buchungsdatum , string config)
      {
            // Meldung - Start
            Logger.LogInformation(String.Format("Starte Import myToys Version {0}", plugInVersion));

            string        _Antwort             = string.Empty;
            string        _Error               = string.Empty;
            int           _Counter             = 0;
            bool          BelegSplitting       = false;
            bool          wurdeVerarbeitet     = false;
            bool          wkzDifferenzFlag     = false;
            List<string>  sachkonten           = new List<string>();

            sachkonten.Add(settings.SachkontomyToys);
            sachkonten.Add(settings.SachkontoGebuehr);
            sachkonten.Add(settings.SachkontoKlaerung);

        // A non-empty _Antwort aborts the import before the file is opened.
        SachkontenValidator.exists(sachkonten, out _Antwort);
        if (!string.IsNullOrEmpty(_Antwort))
                return new Desk.Buchungsimport.IPlugIn.ParseImportFileResult(-1, null, _Antwort);

            // pflichtfelder prüfen
        if (string.IsNullOrEmpty(settings.culture))
              return new Desk.Buchungsimport.IPlugIn.ParseImportFileResult(-1, null, "Bitte Ländereinstellung engeben");

            // json config laden
            ImportFileConfig importConfig = JsonConvert.DeserializeObject<ImportFileConfig>(config);

            // csv parsen
            CSVManager.CSVManager cReader = new CSVManager.CSVManager(Filename, importConfig.Delimiter, importConfig.DataStartLine);
            // Each inner list is one CSV row, read from DataStartLine on and split by the
            // configured delimiter.
            List<List<string>> importdata = cReader.Parse();

            // Init is called once before any save2 call, with an empty document number, the file
            // name, the plug-in name and the session name.
            ClearingBuchungsautomat.Init("", Filename, Name, settings.SitzungName); // Parameter :  DocNr--> [BelID# )FreeStringEntry1, Filename, Name der Einlesedatei für Protokollierung, Sitzungsname Pflicht
            _buchungsDatum = Buchungsdatum;

        foreach (var item in importdata)
        {
                _Counter++;

                //aus dem importierten Datensatz ein ClearingBaseObject erzeugen
                var to = new TransformToBaseObject();
                // Amounts and dates are read with the configured culture, so for example "de" and
                // "en" files differ in decimal separators.
                var basecontainer = to.Transform(item, importConfig, settings.culture);

                BelegSplitting = false;
                wurdeVerarbeitet = false;
                wkzDifferenzFlag = false;

                DateTime datum;
            // A row whose TransactionDate does not parse again after ToString is skipped without
            // any booking or message.
            if (!DateTime.TryParse(basecontainer.TransactionDate.ToString(),out datum))
            {
            }
            else if (!string.IsNullOrEmpty(basecontainer.TransactionID))  // Sicherheitsregel
                {
                    wurdeVerarbeitet = true;
                    // A new booking per row is filled by bucheCaptureRefund and saved together
                    // with the base object it came from.
                    BuchungsTransferObject buchung = new BuchungsTransferObject();
                    bucheCaptureRefund(buchung, basecontainer);
                    ClearingBuchungsautomat.save2(buchung, basecontainer);

                    if (buchung.errorCode == "400")
                    {
                        _Error = "Falscher Fehler Zahlung";
                    }
                    else BelegSplitting = true;
                }
            }

            // The file is moved into an "Archiv" folder next to it after all rows are processed;
            // a file of the same name archived before is kept, and this one gets the time of the
            // import in front.
            String Archivordner = Path.Combine(Path.GetDirectoryName(Filename), "Archiv");
            // The Archiv folder is created on first use next to the imported file.
            if (!Directory.Exists(Archivordner)) Directory.CreateDirectory(Archivordner);
            File.Move (Filename, BasicTools.ArchivDatei(Archivordner, Filename));

            return new Buchungsimport.IPlugIn.ParseImportFileResult(ClearingBuchungsautomat.Sitzung, null, null);
        }
        #endregion
        #endregion


        #region Tools



        /// <summary>
        /// Derives the period from the transaction date, looks up the document by order number,
        /// scales the amount, and then routes the booking either to the clearing account or to the
        /// debtor of the found document.
        /// </summary>
        private void bucheCaptureRefund(BuchungsTransferObject Buchung, ClearingBaseObject line)
        {
            Int32 BuchungsperiodeItem = 0;
            string orderNr = line.TransactionID;
            BuchungsperiodeItem = BasicTools.Date2Periode(line.TransactionDate);

            // The lookup uses the TransactionID as order number, searched in the field named by
            // TransactionIDFieldName.
            ClearingBuchung.BelegInfo belegInfo = BasicTools.GetBelIDByOrderID(orderNr, TransactionIDFieldName);

            // Changes line.Amount in place, so the base object saved afterwards carries the new
            // amount as well; for example 10.00 becomes 11.90, and 12.345 gives 14.69055, rounded
            // to 14.69.
            line.Amount =  Math.Round(line.Amount * 1.19m,2);
            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = orderNr;
            Buchung.Buchungstext = line.Description;
            // Belegnummer is cut to 20 characters, while Buchungsmemo keeps the full order number.
            Buchung.Belegnummer = StringWithMaxLength(orderNr, 20);
            Buchung.Betrag = line.Amount;
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = BuchungsperiodeItem;
            Buchung.Belegdatum = line.TransactionDate;
            Buchung.Buchungsdatum = _buchungsDatum;

            // When the WKZ check fails, BelID is set to 0 so the booking falls into the clearing
            // branch below, with "WKZ DIF" and the recipient put in front of the text.
            if (!BuchungValidator.checkWKZ(belegInfo))
            {
                belegInfo.BelID = 0;
                Buchung.Buchungstext = "WKZ DIF " + belegInfo.Rechnungsempfaenger + " " + Buchung.Buchungstext;
            }

            // BelID 0 covers both no matching document and a failed WKZ check: the myToys account
            // is debited and the clearing account credited.
            if (belegInfo.BelID == 0)
            {
                // fehler behandlung
                Buchung.KontoSoll     = settings.SachkontomyToys;
                Buchung.KontoSollTyp  = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben    = settings.SachkontoKlaerung;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Attribut      = (int)BuchungTransferObjektAttribut.klaerung;
            }
            else
            {
                // With a matching document, the invoice recipient is credited as debtor and the
                // booking is marked as an open item.
                Buchung.Adresse       = belegInfo.AdressHandle;
                Buchung.KontoSoll     = settings.SachkontomyToys;
                Buchung.KontoSollTyp  = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben    = belegInfo.Rechnungsempfaenger;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Debitor;
                Buchung.Attribut      = (int)BuchungTransferObjektAttribut.OP;


                // A document not yet passed to accounting still gets booked, but carries error
                // code 100.
                if (belegInfo.FibuTan == 0)
                {
                    Buchung.errorCode = "100";
                    Buchung.error = "Beleg nicht in Fibu übergeben";
                }

                Buchung.OPNummer = belegInfo.BelegnummerFormatiert;
                // When no open item number exists for the FibuTan, the open item takes the full
                // amount and the current time as due date and date.
                if (string.IsNullOrEmpty(BasicTools.GetOPNummer(belegInfo.FibuTan)))
                {
                    Buchung.OPNummer = belegInfo.BelegnummerFormatiert;
                    Buchung.OPBetrag = Buchung.Betrag;
                    Buchung.OPNummer = belegInfo.BelegnummerFormatiert;
                    Buchung.OPFaelligkeit = System.DateTime.Now;
                    Buchung.OPDatum = System.DateTime.Now;
                }
            }


        }



        /// <summary>
        /// Returns at most maxLength characters from the start, for example a 25-character value
        /// with 20 gives its first 20; a null value throws.
        /// </summary>
        public string StringWithMaxLength(string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }
        #endregion
    }
}
