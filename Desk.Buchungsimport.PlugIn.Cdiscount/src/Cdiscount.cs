/*
 * Reads a Cdiscount Excel settlement file and turns each dated row into bookings for the clearing
 * import. ParseImportFile checks the settings, initialises ClearingBuchungsautomat and walks the
 * first worksheet row by row. For every non-zero amount on a row, bucheCaptureRetour or
 * bucheGebuehr fills a fresh BuchungsTransferObject, which is then saved. The booking date passed
 * to ParseImportFile is kept in a field that both booking helpers read, so it must be set before
 * they run. After the workbook is read, the source file is moved into an Archiv folder beside it
 * and the session number is returned, or -1 with an exception or message.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using Desk.Buchungsimport.IPlugIn;
using Desk.Buchungsimport.Tools;
using Desk.Buchungsimport.ClearingBasic;
using Desk.Buchungsimport.ClearingBasic.Validators;
using System.Drawing;
using ClosedXML.Excel;

namespace Desk.Buchungsimport.PlugIn.Cdiscount
{
    public class Cdiscount : IDeskPlugIn
    {
        /// <summary>
        /// Replaced through IDeskPlugIn.Settings; the setter's "as" cast leaves it null when an
        /// object of another type is assigned.
        /// </summary>
        private PlugIn_SettingsCdiscount settings = new PlugIn_SettingsCdiscount();
        private const string plugInName = "Cdiscount";
        private const string plugInVersion = "9.0.0.3";
        private const string plugInValidFileExtension = ".xlsx";
        /// <summary>
        /// Set at the start of each ParseImportFile call and copied into every booking as its
        /// Buchungsdatum.
        /// </summary>
        private DateTime _Buchungsdatum = new DateTime();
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
            // A new bitmap, scaled to 40 by 32 pixels, is built on every read.
            get { return new Bitmap(Properties.Resources.cdiscount_logo, new Size(40, 32)); }
            
        }
        public Type SettingsType
        {
            get { return typeof(PlugIn_SettingsCdiscount); }
        }
        object IDeskPlugIn.Settings
        {
            get { return settings; }
            set { settings = value as PlugIn_SettingsCdiscount; }
        }
        /// <summary>
        /// Passed to BasicTools.GetBelIDByOrderID together with the row's transaction ID to find
        /// the matching document.
        /// </summary>
        public string TransactionIDFieldName
        {
            get;
            set;
        }



        /// <summary>
        /// The config argument is not used; the call goes straight to the two-argument overload.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum, string config)
        {
            return ParseImportFile(Filename, Buchungsdatum);
        }
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum)
        {
            _Buchungsdatum = Buchungsdatum;
            // d0.2.0.8 - TRY / CATCH - make error visible to RPA
            try
            {
                string data;
                string type = "Excel File";

                // Definition der Parameter
                string errorMessage = string.Empty;

                // All four configured accounts are checked together; any error text from the
                // validator stops the import before anything is initialised or read.
                List<string> accounts = new List<string>();
                accounts.Add(settings.SachkontoCdiscount);
                accounts.Add(settings.SachkontoGebuehr);
                accounts.Add(settings.SachkontoKlaerung);
                accounts.Add(settings.SachkontoAndereGebuehr);
                SachkontenValidator.exists(accounts, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage)) return new ParseImportFileResult(-1, null, errorMessage);

                if (string.IsNullOrEmpty(settings.culture)) return new ParseImportFileResult(-1, null, "Bitte Ländereinstellung engeben");

                // A failed tax-setting check is logged and ends the import with -1.
                if (!SteuerValidator.validate(settings.GebuehrMitSteuerBuchen,settings.Steuercode, out errorMessage))
                {
                    Logger.LogInformation("Fehler: " + errorMessage);
                    return new ParseImportFileResult(-1, null, errorMessage);
                }

                // Init ClearingBasic
                ClearingBuchungsautomat.Init(type, Filename, Name, settings.SitzungName);
                
                XLWorkbook wbook = new XLWorkbook(Filename);

                // Select the 1st worksheet within the workbook
                IXLWorksheet wsheet = wbook.Worksheet(1);
   
                Line nextLine = new Line();

                // Column A of row q is tested before q is incremented, so with q at 4 the first
                // test reads A4 and the first row parsed is 5; the loop ends when column A of the
                // row just parsed is empty.
                int q = 4;
                //Jeden Eintrag in der File durchgehen, bis file ende erreicht.

                while (!string.IsNullOrEmpty(wsheet.Cell("A" + q.ToString()).Value.ToString()))
                {
                    q++;

                    nextLine = new Line();

                    // Rows with an empty column F produce no bookings.
                    if (string.IsNullOrEmpty(wsheet.Cell("F" + q.ToString()).Value.ToString())) { }
                    else
                    {
                        nextLine.TransaktionID = wsheet.Cell("D" + q.ToString()).Value.ToString();
                        // Column map: D transaction ID, G date, H payment amount, J, K and L fees
                        // 1 to 3, M return amount, N fee 5; empty or non-numeric cells become
                        // zero.
                        nextLine.Betrag = ConvertToDecimal(wsheet.Cell("H" + q.ToString()).Value);
                        nextLine.Gebuehr1 = ConvertToDecimal(wsheet.Cell("J" + q.ToString()).Value);
                        nextLine.Gebuehr2 = ConvertToDecimal(wsheet.Cell("K" + q.ToString()).Value);
                        nextLine.Gebuehr3 = ConvertToDecimal(wsheet.Cell("L" + q.ToString()).Value);
                        nextLine.Retour = ConvertToDecimal(wsheet.Cell("M" + q.ToString()).Value);
                        nextLine.Gebuehr5 = ConvertToDecimal(wsheet.Cell("N" + q.ToString()).Value);
                        nextLine.TransaktionsDatum = wsheet.Cell("G" + q.ToString()).Value.ToString();

                        DateTime DummyDate = new DateTime();
                        // A row whose date text does not parse is skipped; the check uses the
                        // current culture, as Convert.ToDateTime does in the booking helpers, so
                        // those calls get only text that parsed here.
                        if (!DateTime.TryParse(nextLine.TransaktionsDatum, out DummyDate))
                        {
                            continue;
                        }

                        data = "";

                            //hier werden die einzelnen zeilen geparst-> betraege auslesen und buchungen vorbereiten
                            if (nextLine.Betrag != 0)
                            {
                                // Each non-zero amount becomes its own booking, in the order
                                // payment, fees 1 to 3, return, fee 5; a row whose amounts are all
                                // zero saves nothing.
                                Desk.Buchungsimport.ClearingBasic.BuchungsTransferObject BuchungCR_DebitRetour = new BuchungsTransferObject();
                                bucheCaptureRetour(BuchungCR_DebitRetour, nextLine, false);
                               ClearingBuchungsautomat.save(BuchungCR_DebitRetour, data);
                            }

                            if (nextLine.Gebuehr1 != 0)
                            {
                        Desk.Buchungsimport.ClearingBasic.BuchungsTransferObject buchungGebuehr = new BuchungsTransferObject();
                        bucheGebuehr(buchungGebuehr, nextLine, 1);
                        ClearingBuchungsautomat.save(buchungGebuehr, data);
                    }

                    if (nextLine.Gebuehr2 != 0)
                            {
                        Desk.Buchungsimport.ClearingBasic.BuchungsTransferObject buchungGebuehr = new BuchungsTransferObject();
                        bucheGebuehr(buchungGebuehr, nextLine, 2);
                        ClearingBuchungsautomat.save(buchungGebuehr, data);
                    }

                    if (nextLine.Gebuehr3 != 0)
                            {
                        Desk.Buchungsimport.ClearingBasic.BuchungsTransferObject buchungGebuehr = new BuchungsTransferObject();
                        bucheGebuehr(buchungGebuehr, nextLine, 3);
                        ClearingBuchungsautomat.save(buchungGebuehr, data);
                    }

                    if (nextLine.Retour != 0)
                    {
                        Desk.Buchungsimport.ClearingBasic.BuchungsTransferObject BuchungC_DebitRetour = new BuchungsTransferObject();
                        // The return goes through the same helper as the payment, with IstRetour
                        // set so that line.Retour is used as the amount.
                        bucheCaptureRetour(BuchungC_DebitRetour, nextLine, true);
                        ClearingBuchungsautomat.save(BuchungC_DebitRetour, data);
                    }

                   if (nextLine.Gebuehr5 != 0)
                            {
                        Desk.Buchungsimport.ClearingBasic.BuchungsTransferObject buchungGebuehr = new BuchungsTransferObject();
                        bucheGebuehr(buchungGebuehr, nextLine, 5);
                        ClearingBuchungsautomat.save(buchungGebuehr, data);
                    }
                }
                }

                wbook.Dispose();

            //Ordner erstellen falls nich vorhanden, wohin originaldatei verschoben werden soll
            string directory = Path.Combine(Path.GetDirectoryName(Filename), "Archiv");
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                //Originaldatei verschieben
                // A file of the same name archived before is kept, and this one gets the time of
                // the import in front.
                File.Move(Filename, BasicTools.ArchivDatei(directory, Filename));

                // On success the session value from ClearingBuchungsautomat is returned; every
                // failure path returns -1.
                return new ParseImportFileResult(ClearingBuchungsautomat.Sitzung, null, null);
            }
            catch (Exception Ex)
            {
                // Any exception, such as an unreadable workbook or an unknown culture name, ends
                // the import with -1 and the exception itself instead of a message.
                return new ParseImportFileResult(-1, Ex, null);
            }
        }
        /// <summary>
        /// Fills a payment or return booking: the debit is SachkontoCdiscount, and the credit is
        /// the debtor of the document found for the transaction ID or, when none is found or the
        /// currency check fails, the clearing account.
        /// </summary>
        void bucheCaptureRetour(BuchungsTransferObject Buchung, Line line, bool IstRetour)
        {
            int monat = 0;

            // The accounting period comes from the row's transaction date, not from the booking
            // date.
            monat = BasicTools.Date2Periode(Convert.ToDateTime(line.TransaktionsDatum));

            ClearingBuchung.BelegInfo belegID = BasicTools.GetBelIDByOrderID(line.TransaktionID, TransactionIDFieldName);


            Buchung.SitzungsName     = settings.SitzungName;
            Buchung.Buchungsmemo     = line.TransaktionID;
            Buchung.Buchungstext     = "Zahlungseingang";
            Buchung.Belegnummer      = line.TransaktionID;
            // The amount is the return amount when IstRetour is set, otherwise the payment amount;
            // BetragEW takes the same value.
            if (IstRetour) Buchung.Betrag       = line.Retour; else Buchung.Betrag = line.Betrag;
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode          = monat;
            Buchung.Belegdatum       = Convert.ToDateTime(line.TransaktionsDatum);
            Buchung.Buchungsdatum    = _Buchungsdatum;

            // A failed currency check drops the found document by zeroing BelID, which sends the
            // booking down the clearing branch, and puts "WKZ DIF" and the recipient in front of
            // the text, e.g. "WKZ DIF 10001 Zahlungseingang".
            if (!BuchungValidator.checkWKZ(belegID))
            {
                belegID.BelID =0;
                Buchung.Buchungstext = "WKZ DIF " + belegID.Rechnungsempfaenger + " " + Buchung.Buchungstext;
            }


            // BelID 0 means no usable document, so the amount is parked on SachkontoKlaerung with
            // the klaerung attribute.
            if (belegID.BelID == 0)
            {
                Buchung.KontoSoll        = settings.SachkontoCdiscount;
                Buchung.KontoSollTyp     = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben       = settings.SachkontoKlaerung;
                Buchung.KontoHabenTyp    = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Attribut         = (int)BuchungTransferObjektAttribut.klaerung;
            }
            else
            {
                // With a document, the credit goes to the invoice recipient as debtor, and the
                // booking is marked as an open-item payment against the formatted document number.
                Buchung.Adresse          = belegID.AdressHandle;
                Buchung.KontoSoll        = settings.SachkontoCdiscount;
                Buchung.KontoSollTyp     = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben       = belegID.Rechnungsempfaenger;
                Buchung.KontoHabenTyp    = (short)BuchungsKontotyp.Debitor;
                Buchung.Attribut         = (int)BuchungTransferObjektAttribut.OP;

                    Buchung.OPNummer         = belegID.BelegnummerFormatiert;
                    // When no open-item number is found for the document's FibuTan, the open-item
                    // amount is set to the booking amount, and both its due date and its date are
                    // set to the current time.
                    if (string.IsNullOrEmpty(BasicTools.GetOPNummer(belegID.FibuTan)))
                    {
                        Buchung.OPNummer = belegID.BelegnummerFormatiert;
                        Buchung.OPBetrag = Buchung.Betrag;
                        Buchung.OPNummer = belegID.BelegnummerFormatiert;
                        Buchung.OPFaelligkeit = DateTime.Now;
                        Buchung.OPDatum = DateTime.Now;
                    }

            }
        }


        /// <summary>
        /// Fills a fee booking from SachkontoCdiscount to SachkontoGebuehr, always with the
        /// klaerung attribute.
        /// </summary>
        void bucheGebuehr(BuchungsTransferObject Buchung, Line line, short Art)
        {
            int monat = 0;

            monat = BasicTools.Date2Periode(Convert.ToDateTime(line.TransaktionsDatum));

            Buchung.SitzungsName     = settings.SitzungName;
            Buchung.Buchungsmemo     = line.TransaktionID;
            Buchung.Belegnummer      = line.TransaktionID;
            Buchung.Buchungstext     = "Gebühr";
            Buchung.Periode          = monat;
            Buchung.Belegdatum       = Convert.ToDateTime(line.TransaktionsDatum);
            Buchung.Buchungsdatum    = _Buchungsdatum;
            Buchung.KontoSoll        = settings.SachkontoCdiscount;
            Buchung.KontoSollTyp     = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben       = settings.SachkontoGebuehr;
            Buchung.KontoHabenTyp    = (short)BuchungsKontotyp.Sachkonto;

            // Art picks the fee: 1, 2, 3 and 5 take that fee, and 0 takes the sum of fees 1 to 3;
            // any other value leaves Betrag as the new object holds it.
            if (Art == 1) Buchung.Betrag = line.Gebuehr1;
            if (Art == 2) Buchung.Betrag = line.Gebuehr2;
            if (Art == 3) Buchung.Betrag = line.Gebuehr3;
            if (Art == 5) Buchung.Betrag = line.Gebuehr5;
            if (Art == 0) Buchung.Betrag = line.Gebuehr1 + line.Gebuehr2 + line.Gebuehr3;
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Attribut         = (int)BuchungTransferObjektAttribut.klaerung;
            // Because of ToUpper, "ja" in any letter case books the fee with Steuercode and tax
            // type "VH"; any other value leaves the tax fields unset.
            if (settings.GebuehrMitSteuerBuchen.ToUpper() == "JA")
            {
                Buchung.Steuerart = "VH";
                Buchung.Steuerberechnung = 0;
                Buchung.Steuercode = settings.Steuercode;
            }
        }

        /// <summary>
        /// This function parses the specified value and creates a valid decimal number.
        /// </summary>
        /// <param name="zelle">cell value, a number or a text</param>
        /// <returns>decimal</returns>
        private decimal ConvertToDecimal(object zelle)
        {
            // A number cell is written and a text cell read with settings.culture; only the euro
            // sign is removed before parsing.
            string wert = Convert.ToString(zelle, CultureInfo.GetCultureInfo(settings.culture));
            // With culture "de-DE", the text "1.234,50 €" becomes "1.234,50" and parses to
            // 1234.50, since NumberStyles.Number allows group separators and a sign.
            wert = wert.Replace("€", "");
            wert = wert.Trim();
            decimal d;
            // Text that still does not parse, e.g. "n/a", gives zero, which the caller treats as
            // no amount.
            if (decimal.TryParse(wert, NumberStyles.Number, CultureInfo.GetCultureInfo(settings.culture), out d))
            {
                return d;
            }
            return decimal.Zero;
        }


        /// <summary>
        /// Holds one worksheet row; the date stays text so that it can be checked with TryParse
        /// before the booking helpers convert it.
        /// </summary>
        private class Line
        {
            public string TransaktionID;
            public decimal Betrag;
            public decimal Gebuehr1;
            public decimal Gebuehr2;
            public decimal Gebuehr3;
            public decimal Retour;
            public decimal Gebuehr5;
            public string TransaktionsDatum;

        }
    }
}
