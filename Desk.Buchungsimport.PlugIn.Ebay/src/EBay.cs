/*
 * Imports an eBay transaction export (CSV) into a clearing booking session. Each row becomes a
 * booking for the order or refund, bookings for its fee parts, and, where a row cannot be matched,
 * a booking of its amount to the clearing account. The three-argument ParseImportFile reads the
 * file with CSVManager, turns each row into a ClearingBaseObject with TransformToBaseObject, and
 * books it with the helpers ending in "2". The two-argument overload cuts the first ten lines into
 * a temporary file, checks the heading line against _HEADER, reads DataEbay records with
 * LINQtoCSV, and books them with the helpers that parse strings. Both check the configured
 * accounts first, call ClearingBuchungsautomat.Init before any save, and move the source file into
 * an "Archiv" folder once all rows are done. The booking helpers share settings, exMessage and
 * _buchungsDatum, and each entry point sets _buchungsDatum before it calls them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Text;
using System.Linq;
using Desk.Buchungsimport.IPlugIn;
using Desk.Buchungsimport.PlugIn.EBay.Properties;
using Desk.CSVManager;
using LINQtoCSV;
using Desk.Buchungsimport.ClearingBasic;
using Newtonsoft.Json;
using Desk.Buchungsimport.Tools;
using Desk.Buchungsimport.ClearingBasic.Models;
using Desk.Buchungsimport.Core;
using Desk.Buchungsimport.ClearingBasic.Transformatoren;

namespace Desk.Buchungsimport.PlugIn.Ebay
{
    /// <summary>
    /// The host reads Name, Version, ValidFileExtension and Icon, supplies settings through
    /// IDeskPlugIn.Settings, and then calls one of the ParseImportFile overloads. Each overload
    /// returns the session number, or -1 together with a message or an exception.
    /// </summary>
    public class Ebay : IDeskPlugIn
    {
        const string plugInName = "Ebay";
        const string plugInVersion = "9.0.0.20";
        const string plugInValidFileExtension = ".CSV";
        /// <summary>
        /// Holds the exact heading line that the two-argument import expects, with columns
        /// separated by semicolons. The file's heading is compared after its quotes are removed, so
        /// any difference in the order, spelling or spacing of a column makes the file count as a
        /// wrong format.
        /// </summary>
        private const string _HEADER = "Datum der Transaktionserstellung;Typ;Bestellnummer;Alte Bestellnummer;Nutzername des Käufers;Name des Käufers;Versandziel - Ort;Versand nach Provinz/Region/Bundesland;Versandziel - PLZ;Versandziel - Land;Betrag abzügl. Kosten;Auszahlungswährung;Auszahlungsdatum;Auszahlung Nr.;Auszahlungsmethode;Auszahlungsstatus;Grund für Einbehalt;Artikelnr.;Transaktionsnr.;Angebotstitel;Bestandseinheit;Stückzahl;Zwischensumme Artikel;Verpackung und Versand;Vom Verkäufer eingezogene Steuer;Von eBay eingezogene Steuer;Vom Verkäufer angegebener MwSt.-Satz;Fixer Anteil der Verkaufsprovision;Variabler Anteil der Verkaufsprovision;Gebühr für sehr hohe Quote an „nicht wie beschriebenen Artikeln“;Gebühr für unterdurchschnittlichen Servicestatus;Internationale Gebühr;Transaktionsbetrag (inkl. Kosten);Transaktionswährung;Wechselkurs;Referenznummer;Beschreibung";
        /// <summary>
        /// Starts as a default instance and is replaced through IDeskPlugIn.Settings. Its account
        /// numbers, session name, culture and tax options drive every booking this class builds.
        /// </summary>
        PlugIn_SettingsEbay settings = new PlugIn_SettingsEbay();
        /// <summary>
        /// Collects warning texts from every row and every booking helper. Entries are only added
        /// here and are never read back in this class.
        /// </summary>
        ExceptionWarningMultipleMessage exMessage = new ExceptionWarningMultipleMessage();
        /// <summary>
        /// This date is written as Buchungsdatum on every booking. The two-argument overload takes
        /// it from its parameter; the config-driven overload sets it again for each row.
        /// </summary>
        DateTime _buchungsDatum;

        #region IPlugIn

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
            // A new 40×32 bitmap is built from the embedded resource on every read, so each caller
            // receives its own Image object.
            get { return new Bitmap(Resources.ebay, new Size(40, 32)); }
        }

        public Type SettingsType
        {
            get { return typeof(PlugIn_SettingsEbay); }
        }

        object IDeskPlugIn.Settings
        {
            get { return settings; }
            // The "as" cast turns a value of any other type into null instead of throwing.
            set { settings = value as PlugIn_SettingsEbay; }
        }

        /// <summary>
        /// The host sets this field name. GetBelIDByOrderID uses it to find the receipt that
        /// belongs to an eBay order number.
        /// </summary>
        public string TransactionIDFieldName { get; set; }

        /// <summary>
        /// This is the config-driven import. config is the JSON of an ImportFileConfig, which gives
        /// the delimiter, the first data line and the column positions. Rows are booked one at a
        /// time, with no period check over the whole file.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum, String config)
        {
            try
            {
                Logger.LogInformation($"Starte Import Ebay Version {plugInVersion}");
                string message = String.Empty;
                int anzahlZeilen = 0;
                bool bestellungGebucht = false;
                bool gebuehrGebucht = false;
                bool internationaleGebuehrGebucht = false;
                bool bestellNummerVorhanden = false;
                string bestellungstext = string.Empty;

                // validate ClearingSettings
                List<string> glsList = new List<string>();
                // All five accounts are checked in one call. A non-empty message means at least
                // one of them was rejected, and the import stops before the file is opened.
                glsList.Add(settings.SachkontoEbay);
                glsList.Add(settings.SachkontoGebuehr);
                glsList.Add(settings.SachkontoKlaerung);
                glsList.Add(settings.SachkontoAndereGebuehr);
                glsList.Add(settings.SachkontoInternationaleGebuehr);

                SachkontenValidator.exists(glsList, out message);
                if (!String.IsNullOrEmpty(message))
                {
                    Logger.LogInformation($"Fehler: {message}");
                    return new ParseImportFileResult(-1, null, message);
                }

                // The culture is required because TransformToBaseObject uses it to parse dates and
                // amounts.
                if (String.IsNullOrEmpty(settings.culture))
                    return new ParseImportFileResult(-1, null, "Bitte Ländereinstellung eingeben");

                // This checks the "book fee with tax" switch together with the tax code.
                // bucheGebuehr2 later applies both of them to every fee booking.
                if (!ClearingBasic.Validators.SteuerValidator.validate(settings.GebuehrMitSteuerBuchen, settings.Steuercode, out message))
                {
                    Logger.LogInformation($"Fehler: {message}");
                    return new ParseImportFileResult(-1, null, message);
                }


                // If the JSON is invalid, an exception is raised, and the catch at the end turns
                // it into the result -1.
                ImportFileConfig importConfig = JsonConvert.DeserializeObject<ImportFileConfig>(config);

                var csvHelper = new CSVManager.CSVManager(Filename, importConfig.Delimiter, importConfig.DataStartLine);
                var records = csvHelper.Parse();

                // Init opens the booking session, here with an empty heading, and must run before
                // the first save2. ClearingBuchungsautomat.Sitzung is read from it at the end.
                ClearingBuchungsautomat.Init("", Filename, Name, settings.SitzungName);

                // Lese und akkumuliere Datei in Liste
                foreach (List<string> gls in records)
                {
                    anzahlZeilen++;

                    var tbo = new TransformToBaseObject();
                    // Every 'ä' in the date column is replaced before the transform, so a date
                    // text such as "12. März 2023" reaches the parser as "12. Marz 2023". This
                    // changes the parsed record in place.
                    gls[importConfig.TransactionDate] = gls[importConfig.TransactionDate].Replace('ä', 'a');
                    ClearingBaseObject line = tbo.Transform(gls, importConfig, settings.culture);

                    // The four flags describe only the current row and are reset at the start of
                    // each one.
                    bestellungGebucht = false;
                    gebuehrGebucht = false;
                    internationaleGebuehrGebucht = false;
                    bestellNummerVorhanden = false;
                    // ToShortTimeString gives only the hour and minute, and Convert.ToDateTime
                    // fills in today's date. As a result, each booking from this overload carries
                    // the import day at the current clock time.
                    _buchungsDatum = Convert.ToDateTime(System.DateTime.Now.ToShortTimeString());

                    DateTime tryParseDateTime;
                    // The row's date goes through ToString and is parsed back. A row whose date
                    // fails this check is skipped completely, with no booking and no clearing
                    // entry.
                    if (!DateTime.TryParse(line.TransactionDate.ToString(), out tryParseDateTime))
                        continue;


                    // The row types are matched exactly and are case-sensitive. An order or refund
                    // row with an empty order number does not enter this branch, and it falls
                    // through to the "Unbekannter Typ" clearing booking below.
                    if (!String.IsNullOrEmpty(line.OrderNumber) && (line.TypeString1 == "Bestellung" || line.TypeString1 == "Rückerstattung"))
                    {
                        bestellNummerVorhanden = true;

                        // bucheBestellung
                        BuchungsTransferObject Buchung = new BuchungsTransferObject();
                        // bucheCaptureRefund2 only fills the object, and save2 stores it.
                        // errorCode "400" after the save is the only case treated as "not booked".
                        bucheCaptureRefund2(Buchung, line);
                        ClearingBuchungsautomat.save2(Buchung, line);

                        if (Buchung.errorCode == "400")
                        {
                        }
                        else
                            bestellungGebucht = true;

                        // The fee parts are saved in the order 1, 2, 5, 3, and each only when its
                        // amount is not zero. For example, Amount1 = -0.35, Amount2 = 0 and
                        // Amount5 = 0 produce exactly one fee booking of -0.35.
                        if (line.Amount1 != 0)
                        {
                            BuchungsTransferObject Buchunggebuehr = new BuchungsTransferObject();
                            bucheGebuehr2(Buchunggebuehr, line, 1);
                            ClearingBuchungsautomat.save2(Buchunggebuehr, line);

                            if (Buchunggebuehr.errorCode == "400")
                            {
                            }
                            else
                                gebuehrGebucht = true;
                        }

                        if (line.Amount2 != 0)
                        {
                            BuchungsTransferObject Buchunggebuehr = new BuchungsTransferObject();
                            bucheGebuehr2(Buchunggebuehr, line, 2);
                            ClearingBuchungsautomat.save2(Buchunggebuehr, line);
                            if (Buchunggebuehr.errorCode == "400")
                            {
                            }
                            else
                                gebuehrGebucht = true;
                        }

                        // Amount5 is booked under type 5, which credits the other-fee account and
                        // carries its own booking text.
                        if (line.Amount5 != 0)
                        {
                            BuchungsTransferObject Buchunggebuehr = new BuchungsTransferObject();
                            bucheGebuehr2(Buchunggebuehr, line, 5);
                            ClearingBuchungsautomat.save2(Buchunggebuehr, line);
                            if (Buchunggebuehr.errorCode == "400")
                            {
                            }
                            else
                                gebuehrGebucht = true;
                        }

                        // The international fee goes to its own account. Among the fee parts, only
                        // a failure here is added to exMessage and written to the log.
                        if (line.Amount3 != 0)
                        {
                            BuchungsTransferObject BuchunginternationaleGebuehr = new BuchungsTransferObject();
                            bucheGebuehr2(BuchunginternationaleGebuehr, line, 3);
                            ClearingBuchungsautomat.save2(BuchunginternationaleGebuehr, line);
                            if (BuchunginternationaleGebuehr.errorCode == "400")
                            {
                                internationaleGebuehrGebucht = false;
                                exMessage.Add("Fehler beim Buchen der internationalen Gebühr " + BuchunginternationaleGebuehr.error);
                                Logger.LogInformation($"Fehler beim Buchen der internationalen Gebühr { BuchunginternationaleGebuehr.error} in der Bestellung { line.OrderNumber} ");
                            }
                            else
                                internationaleGebuehrGebucht = true;
                        }

                        // The row's amount is sent to clearing whenever the order or refund itself
                        // was not booked, whatever became of its fees.
                        if (!bestellungGebucht)
                        {
                            if (!bestellungGebucht)
                                bestellungstext = $"Fehler bei Buchung der Bestellung bzw. Rückerstattung. Bestellnr.: { line.OrderNumber}";
                            else if (!gebuehrGebucht)
                                bestellungstext = $"Fehler bei Buchung der Gebühr. Bestellnr.: { line.OrderNumber}";
                            else if (!internationaleGebuehrGebucht)
                                bestellungstext = $"Fehler bei Buchung der internationalen Gebühr. Bestellnr.: { line.OrderNumber}";

                            // The whole row amount is booked to the clearing account. This comes
                            // in addition to any fee bookings already saved for the same row.
                            BuchungsTransferObject bto = new BuchungsTransferObject();
                            bucheNichtZugeordneterUmsatz2(bto, line, bestellungstext);
                            ClearingBuchungsautomat.save2(bto, line);
                        }
                    }

                    // "Andere Gebühr" rows need no order number. They are booked as fee type 4
                    // from Amount4, and setting the flag keeps them out of the unknown-type
                    // clearing booking below.
                    if (line.TypeString1 == "Andere Gebühr")
                    {
                        BuchungsTransferObject Buchung = new BuchungsTransferObject();
                        bucheGebuehr2(Buchung, line, 4);
                        ClearingBuchungsautomat.save2(Buchung, line);
                        bestellNummerVorhanden = true;
                    }

                    // Any row that neither branch above handled goes to clearing with this text.
                    // For example, a row of type "Auszahlung", or an order row with no order
                    // number.
                    if (!bestellNummerVorhanden)
                    {
                        BuchungsTransferObject bto = new BuchungsTransferObject();
                        bestellungstext = $"Fehler. Unbekannter Typ. Bestellnr.: { line.OrderNumber}";
                        bucheNichtZugeordneterUmsatz2(bto, line, bestellungstext);
                        ClearingBuchungsautomat.save2(bto, line);
                    }
                }

                //Datei in den Archiv-Ordner verschieben 
                string archiv = Path.Combine(Path.GetDirectoryName(Filename), "Archiv");
                // The archive folder sits next to the imported file and is created on first use.
                if (!Directory.Exists(archiv))
                    Directory.CreateDirectory(archiv);

                // A file of the same name archived before is kept, and this one gets the time of
                // the import in front.
                System.IO.File.Move(Filename, BasicTools.ArchivDatei(archiv, Filename));

                // A successful run returns the session number that Init opened and leaves no
                // message.
                return new ParseImportFileResult(ClearingBuchungsautomat.Sitzung, null, null);
            }
            catch (Exception ex)
            {
                // Any exception from validation, parsing, booking or moving ends up here. Because
                // the move is the last step, the source file stays where it was in that case.
                Logger.LogException(ex);
                return new ParseImportFileResult(-1, ex, null);
            }
        }

        /// <summary>
        /// This is the import for the fixed eBay export layout. Here the Buchungsdatum parameter
        /// becomes the booking date of every booking.
        /// </summary>
        public ParseImportFileResult ParseImportFile(string Filename, DateTime Buchungsdatum)
        {
            Logger.LogInformation($"Starte Import Ebay Version {plugInVersion}");
            List<DataEbay> AccumulatedData = new List<DataEbay>();
            string message = String.Empty;
            int zeile = 0;
            _buchungsDatum = Buchungsdatum;

            try
            {
                string headLine = "";
                Logger.LogInformation("Einlesen der Datei: " + Filename);

                // Reading the file here gives the first line to headLine. PrepareFile then
                // replaces it, and only that later value is compared. An empty file throws here
                // and reaches the catch.
                string[] alleZeilen = System.IO.File.ReadAllLines(Filename);

                headLine = alleZeilen[0];

                string location = string.Empty;
                List<string> glsList = new List<string>();
                glsList.Add(settings.SachkontoEbay);
                glsList.Add(settings.SachkontoGebuehr);
                glsList.Add(settings.SachkontoKlaerung);
                glsList.Add(settings.SachkontoAndereGebuehr);
                glsList.Add(settings.SachkontoInternationaleGebuehr);

                // This is the same account check as in the other overload; the message comes back
                // in location.
                SachkontenValidator.exists(glsList, out location);
                if (!String.IsNullOrEmpty(location))
                {
                    Logger.LogInformation($"Fehler: {location}");
                    return new ParseImportFileResult(-1, null, location);
                }

                // PrepareFile returns the name of a temporary file that starts at the eleventh
                // line of the source, and returns that line as the heading.
                string fileFiltered = PrepareFile(Filename, out headLine);
                // Quotes are stripped so that a heading written with quoted column names still
                // equals _HEADER.
                headLine = headLine.Replace("\"", "");
                if (headLine != _HEADER)
                {
                    exMessage.Add("Fehlerhaftes Dateiformat ! Spalten stimmen nicht überein. ");
                    Logger.LogInformation("Fehlerhaftes Dateiformat ! Spalten stimmen nicht überein");
                    Logger.LogInformation($"erwartete Überschriften: {_HEADER}");
                    Logger.LogInformation($"aus Datei              : {headLine}");
                    // The temporary file is removed on this error, and the source file stays in
                    // place.
                    File.Delete(fileFiltered);
                    return new ParseImportFileResult(-1, null, "Fehlerhaftes Dateiformat ! Spalten stimmen nicht überein. Bitte Log-File überprüfen.");
                }


                #region Import-Datei einlesen
                // EnforceCsvColumnAttribute maps only the DataEbay properties that carry column
                // attributes. IgnoreUnknownColumns lets other columns pass, and the semicolon and
                // UTF-8 settings match the temporary file that ExportToFile writes.
                CsvFileDescription inputFileDescription = new CsvFileDescription
                {
                    EnforceCsvColumnAttribute = true,
                    SeparatorChar = ';',
                    FirstLineHasColumnNames = true,
                    IgnoreUnknownColumns = true,
                    TextEncoding = System.Text.Encoding.UTF8

                };

                CsvContext cc = new CsvContext();

                // ToList forces the whole file to be read here, so a format error in any row
                // throws before the first booking is made.
                AccumulatedData = cc.Read<DataEbay>(fileFiltered, inputFileDescription).ToList();
                #endregion

                // Init receives the cleaned heading line and must run before the first save.
                ClearingBuchungsautomat.Init(headLine, Filename, Name, settings.SitzungName);

                //Zeiträume prüfen
                List<string> tempDateList = AccumulatedData.Select(c => c.Transaktionsdatum).Distinct().ToList();
                string errDates;
                if (!BasicTools.checkPerioden(tempDateList, out errDates))
                {
                    File.Delete(fileFiltered);
                    return new ParseImportFileResult(-1, null, errDates);
                }

                bool bestellungGebucht = false;
                bool gebuehrGebucht = false;
                bool internationaleGebuehrGebucht = false;
                bool bestellNummerVorhanden = false;
                foreach (DataEbay line in AccumulatedData)
                {
                    bestellungGebucht = false;
                    gebuehrGebucht = false;
                    internationaleGebuehrGebucht = false;
                    bestellNummerVorhanden = false;

                    zeile++;

                    DateTime tryParseDateTime;
                    // The date text is parsed with the current culture. Rows that fail are skipped
                    // and still count in zeile, which is logged if an exception occurs.
                    if (!DateTime.TryParse(line.Transaktionsdatum, out tryParseDateTime))
                        continue;

                    // Data2String returns an empty string, so every save in this loop receives ""
                    // as the row text.
                    string data = Data2String(line);


                    if (!String.IsNullOrEmpty(line.Bestellnummer) && (line.Typ == "Bestellung" || line.Typ == "Rückerstattung"))
                    {
                        bestellNummerVorhanden = true;

                        // bucheBestellung
                        BuchungsTransferObject Buchung = new BuchungsTransferObject();
                        bucheCaptureRefund(Buchung, line);
                        ClearingBuchungsautomat.save(Buchung, data);
                        if (Buchung.errorCode == "400")
                        {
                        }
                        else
                            bestellungGebucht = true;

                        decimal brutto;
                        // Here a fee is booked whenever its column parses as a number, including
                        // zero. A "0,00" column therefore gives a booking of 0, while an empty
                        // column gives none. In the config-driven overload, zero amounts are
                        // skipped instead.
                        if (decimal.TryParse(line.Fixer_Anteil_der_Verkaufsprovision, out brutto))
                        {
                            BuchungsTransferObject Buchunggebuehr = new BuchungsTransferObject();
                            bucheGebuehr(Buchunggebuehr, line, 1);
                            ClearingBuchungsautomat.save(Buchunggebuehr, data);
                            if (Buchunggebuehr.errorCode == "400")
                            {
                            }
                            else
                                gebuehrGebucht = true;
                        }

                        if (decimal.TryParse(line.Variabler_Anteil_der_Verkaufsprovision, out brutto))
                        {
                            BuchungsTransferObject Buchunggebuehr = new BuchungsTransferObject();
                            bucheGebuehr(Buchunggebuehr, line, 2);
                            ClearingBuchungsautomat.save(Buchunggebuehr, data);
                            if (Buchunggebuehr.errorCode == "400")
                            {
                            }
                            else
                                gebuehrGebucht = true;
                        }


                        decimal internationaleGebuehr = 0;
                        // The international fee follows the same rule: it is booked when the
                        // column parses, whatever its value.
                        if (decimal.TryParse(line.Internationale_Gebuehr, out internationaleGebuehr))
                        {
                            BuchungsTransferObject BuchunginternationaleGebuehr = new BuchungsTransferObject();
                            bucheGebuehr(BuchunginternationaleGebuehr, line, 3);
                            ClearingBuchungsautomat.save(BuchunginternationaleGebuehr, data);
                            if (BuchunginternationaleGebuehr.errorCode == "400")
                            {
                                internationaleGebuehrGebucht = false;
                                exMessage.Add("Fehler beim Buchen der internationalen Gebühr " + BuchunginternationaleGebuehr.error);
                                Logger.LogInformation($"Fehler beim Buchen der internationalen Gebühr {BuchunginternationaleGebuehr.error} in der Bestellung { line.Bestellnummer} ");
                            }
                            else
                                internationaleGebuehrGebucht = true;
                        }

                        if (!bestellungGebucht)
                        {
                            if (!bestellungGebucht)
                                message = $"Fehler bei Buchung der Bestellung bzw. Rückerstattung. Bestellnr.: { line.Bestellnummer}";
                            else if (!gebuehrGebucht)
                                message = $"Fehler bei Buchung der Gebühr. Bestellnr.: { line.Bestellnummer}";
                            else if (!internationaleGebuehrGebucht)
                                message = $"Fehler bei Buchung der internationalen Gebühr. Bestellnr.: { line.Bestellnummer}";

                            // The clearing booking carries the row's whole Transaktionsbetrag. Fee
                            // bookings already saved for the row stay in place.
                            BuchungsTransferObject bto = new BuchungsTransferObject();
                            bucheNichtZugeordneterUmsatz(bto, line, message);
                            ClearingBuchungsautomat.save(bto, data);
                        }
                    }

                    // bucheAndereGebuehr takes its amount from the Betrag column, not from the
                    // Transaktionsbetrag column.
                    if (line.Typ == "Andere Gebühr")
                    {
                        BuchungsTransferObject Buchung = new BuchungsTransferObject();
                        bucheAndereGebuehr(Buchung, line);
                        ClearingBuchungsautomat.save(Buchung, data);
                        bestellNummerVorhanden = true;
                    }

                    // A row counts as handled only if it was an order or refund with an order
                    // number, or an "Andere Gebühr". Every other row is sent to clearing with the
                    // "Unbekannter Typ" text.
                    if (!bestellNummerVorhanden)
                    {
                        BuchungsTransferObject bto = new BuchungsTransferObject();
                        message = $"Fehler. Unbekannter Typ. Bestellnr.: { line.Bestellnummer}";
                        bucheNichtZugeordneterUmsatz(bto, line, message);
                        ClearingBuchungsautomat.save(bto, data);
                    }

                }

                //Datei in den Archiv-Ordner verschieben 
                string archiv = Path.Combine(Path.GetDirectoryName(Filename), "Archiv");
                if (!Directory.Exists(archiv))
                    Directory.CreateDirectory(archiv);

                // The source file is archived first. The temporary copy, which was written to the
                // working directory, is deleted only after that.
                System.IO.File.Move(Filename, BasicTools.ArchivDatei(archiv, Filename));
                File.Delete(fileFiltered);

                return new ParseImportFileResult(ClearingBuchungsautomat.Sitzung, null, null);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                // zeile counts data rows from 1, including rows skipped for their date. It does
                // not count lines in the file.
                Logger.LogInformation($"In Zeile {zeile}");
                return new ParseImportFileResult(-1, ex, null);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Lines with index 10 and above are copied, so the eleventh line is both the returned
        /// heading and the first line of the copy. A 13-line file gives a three-line copy: the
        /// heading and two data rows. A file of ten lines or fewer gives an empty heading and an
        /// empty copy.
        /// </summary>
        private string PrepareFile(string filename, out string headLine)
        {
            int i = 0;
            string t;
            StringBuilder content = new StringBuilder();
            headLine = string.Empty;
            StreamReader sr = new StreamReader(filename);
            while ((t = sr.ReadLine()) != null)
            {
                // erste 10 Zeilen streichen
                if (i > 9)
                {
                    content.Append(t + Environment.NewLine);
                }
                if (i == 10)
                    headLine = t;
                i++;
            }
            // The reader is closed before the copy is written, because the copy's name is built
            // from the same file name.
            sr.Close();

            // schreibe nur den Teil ohne die HEAD-Zeilen ab Zeile 10
            return ExportToFile(content, filename);
        }

        /// <summary>
        /// The name is the input name plus "tmp" with a .csv extension, and it has no directory
        /// part, so the file goes to the current working directory. A write failure is passed on
        /// to the caller.
        /// </summary>
        private string ExportToFile(StringBuilder outfile, string filename)
        {
            try
            {
                String Dateiname = System.IO.Path.GetFileNameWithoutExtension(filename) + "tmp" + ".csv";
                // Encoding.UTF8 writes a byte order mark. This matches the UTF-8 setting that the
                // LINQtoCSV reader uses for this file.
                System.IO.File.WriteAllText(Dateiname, outfile.ToString(), System.Text.Encoding.UTF8);
                return Dateiname;
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged to PrepareFile, and from there it reaches
                // the caller's catch.
                throw;
            }
        }

        /// <summary>
        /// This builds the booking for an order or refund row from string columns. If a receipt is
        /// found for the order number and its currency matches, the amount is booked against the
        /// debtor as an open item; otherwise it goes to the clearing account.
        /// </summary>
        private void bucheCaptureRefund(BuchungsTransferObject Buchung, DataEbay line)
        {
            int Periode = 0;
            // Convert.ToDateTime uses the current culture, the same culture the caller used with
            // TryParse to accept this row's date.
            Periode = BasicTools.Date2Periode(Convert.ToDateTime(line.Transaktionsdatum));
            ClearingBuchung.BelegInfo BelID = BasicTools.GetBelIDByOrderID(line.Bestellnummer, TransactionIDFieldName);
            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = line.Bestellnummer + " " + line.name;
            Buchung.Buchungstext = line.Beschreibung;
            // The receipt number is cut to 20 characters. An order number of 25 characters keeps
            // only its first 20.
            Buchung.Belegnummer = StringWithMaxLength(line.Bestellnummer, 20);
            decimal d;
            d = 0;
            // If the amount does not parse, the booking is still returned for saving, with amount
            // 0 and errorCode "101".
            if (decimal.TryParse(line.Transaktionsbetrag, out d))
                Buchung.Betrag = d;
            else
            {
                exMessage.Add("Warnung: Funktion bucheCaptureRefund. Transaktionsbetrag ist kein Betrag (Zahl) bei " + line.Bestellnummer);
                Logger.LogInformation("Warnung Ebay Version " + plugInVersion + " bucheNichtZugeordneterUmsatz. Transaktionsbetrag ist kein Betrag (Zahl)");
                Buchung.errorCode = "101";
                Buchung.error = "Transaktionsbetrag ist kein Betrag (Zahl)";
                Buchung.Betrag = 0;
            }
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = Periode;
            Buchung.Belegdatum = Convert.ToDateTime(line.Transaktionsdatum);
            Buchung.Buchungsdatum = _buchungsDatum;

            // bei Valuta Abweichung ist BelID = 0
            if (!BuchungValidator.checkWKZ(BelID))
            {
                BelID.BelID = 0;
                Buchung.Buchungstext = "WKZ DIF " + BelID.Rechnungsempfaenger + " " + Buchung.Buchungstext;
            }

            // An id of 0 or a currency that differs from the row's currency gives a booking from
            // the eBay account to the clearing account, marked for clearing.
            if ((BelID.BelID == 0) || (BelID.WKZ != line.Transaktionswährung))
            {
                Buchung.KontoSoll = settings.SachkontoEbay;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = settings.SachkontoKlaerung;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
            }
            else
            {
                // For a matched receipt, the credit side is the receipt's debtor, the booking is
                // marked as an open item, and refund rows get the text "Rückerstattung".
                Buchung.Adresse = BelID.AdressHandle;
                if (line.Typ == "Rückerstattung")
                {
                    Buchung.Buchungstext = "Rückerstattung";
                }
                Buchung.KontoSoll = settings.SachkontoEbay;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = BelID.Rechnungsempfaenger;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Debitor;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.OP;

                // A receipt that has not reached the ledger is booked against the debtor anyway,
                // but it carries errorCode "100" and its message.
                if (BelID.FibuTan == 0)
                {
                    Buchung.errorCode = "100";
                    Buchung.error = "Beleg nicht in Fibu übergeben";
                }

                Buchung.OPNummer = BelID.BelegnummerFormatiert;

                // If no open item exists yet for the receipt's ledger number, the open item is set
                // up from this booking: the same amount, and the current time as both due date and
                // item date.
                if (string.IsNullOrEmpty(BasicTools.GetOPNummer(BelID.FibuTan)))
                {
                    Buchung.OPNummer = BelID.BelegnummerFormatiert;
                    Buchung.OPBetrag = Buchung.Betrag;
                    Buchung.OPNummer = BelID.BelegnummerFormatiert;
                    Buchung.OPFaelligkeit = DateTime.Now;
                    Buchung.OPDatum = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// This follows the same decisions as bucheCaptureRefund, but reads the typed
        /// ClearingBaseObject. The amount is taken as it is from Amount, so it has no "101" error
        /// path, and the currency is compared with CurrencyCode.
        /// </summary>
        private void bucheCaptureRefund2(BuchungsTransferObject Buchung, ClearingBaseObject line)
        {
            int Periode = 0;
            Periode = BasicTools.Date2Periode(line.TransactionDate);
            ClearingBuchung.BelegInfo BelID = BasicTools.GetBelIDByOrderID(line.OrderNumber, TransactionIDFieldName);
            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = line.OrderNumber + " " + line.User;
            Buchung.Buchungstext = line.Description;
            Buchung.Belegnummer = StringWithMaxLength(line.OrderNumber, 20);
            Buchung.Betrag = line.Amount;
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = Periode;
            Buchung.Belegdatum = line.TransactionDate;
            Buchung.Buchungsdatum = _buchungsDatum;

            // bei Valuta Abweichung ist BelID = 0
            if (!BuchungValidator.checkWKZ(BelID))
            {
                BelID.BelID = 0;
                Buchung.Buchungstext = "WKZ DIF " + BelID.Rechnungsempfaenger + " " + Buchung.Buchungstext;
            }

            if ((BelID.BelID == 0) || (BelID.WKZ != line.CurrencyCode))
            {
                Buchung.KontoSoll = settings.SachkontoEbay;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = settings.SachkontoKlaerung;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
            }
            else
            {
                Buchung.Adresse = BelID.AdressHandle;
                if (line.TypeString1 == "Rückerstattung")
                {
                    Buchung.Buchungstext = "Rückerstattung";
                }
                Buchung.KontoSoll = settings.SachkontoEbay;
                Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
                Buchung.KontoHaben = BelID.Rechnungsempfaenger;
                Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Debitor;
                Buchung.Attribut = (int)BuchungTransferObjektAttribut.OP;

                if (BelID.FibuTan == 0)
                {
                    Buchung.errorCode = "100";
                    Buchung.error = "Beleg nicht in Fibu übergeben";
                }

                Buchung.OPNummer = BelID.BelegnummerFormatiert;

                if (string.IsNullOrEmpty(BasicTools.GetOPNummer(BelID.FibuTan)))
                {
                    Buchung.OPNummer = BelID.BelegnummerFormatiert;
                    Buchung.OPBetrag = Buchung.Betrag;
                    Buchung.OPNummer = BelID.BelegnummerFormatiert;
                    Buchung.OPFaelligkeit = DateTime.Now;
                    Buchung.OPDatum = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Art selects the column: 1 is the fixed commission, 2 the variable commission, 3 the
        /// international fee. Every fee is debited to the eBay account and marked for clearing.
        /// Only Art 3 credits a different account, the international-fee account.
        /// </summary>
        private void bucheGebuehr(BuchungsTransferObject Buchung, DataEbay line, Int16 Art)
        {
            int Periode = 0;
            Periode = BasicTools.Date2Periode(Convert.ToDateTime(line.Transaktionsdatum));
            string Buchungstext = "Ebay Gebühr";
            Buchung.Buchungsmemo = line.Beschreibung + " " + line.Bestellnummer;
            Buchung.Buchungstext = Buchungstext;
            Buchung.Belegnummer = line.Bestellnummer;
            Buchung.Periode = Periode;
            Buchung.Belegdatum = Convert.ToDateTime(line.Transaktionsdatum);
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = settings.SachkontoEbay;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = settings.SachkontoGebuehr;

            // Each Art has its own TryParse. If the column does not parse, the amount is set to 0
            // and errorCode "101" is set, and the booking is still saved by the caller.
            decimal d = 0;
            if (Art == 1)
            {
                if (decimal.TryParse(line.Fixer_Anteil_der_Verkaufsprovision, out d))
                    Buchung.Betrag = d;
                else
                {
                    exMessage.Add("Warnung: Funktion bucheGebuehr. Fixer_Anteil_der_Verkaufsprovision ist kein Betrag (Zahl) bei " + line.Bestellnummer);
                    Logger.LogInformation("Warnung Ebay Version " + plugInVersion + " bucheNichtZugeordneterUmsatz. Fixer_Anteil_der_Verkaufsprovision ist kein Betrag (Zahl)");
                    Buchung.errorCode = "101";
                    Buchung.error = "Fixer_Anteil_der_Verkaufsprovision ist kein Betrag (Zahl)";
                    Buchung.Betrag = 0;
                }
            }

            if (Art == 2)
            {
                if (decimal.TryParse(line.Variabler_Anteil_der_Verkaufsprovision, out d))
                    Buchung.Betrag = d;
                else
                {
                    exMessage.Add("Warnung: Funktion bucheGebuehr. Variabler_Anteil_der_Verkaufsprovision ist kein Betrag (Zahl) bei " + line.Bestellnummer);
                    Logger.LogInformation("Warnung Ebay Version " + plugInVersion + " bucheNichtZugeordneterUmsatz. Variabler_Anteil_der_Verkaufsprovision ist kein Betrag (Zahl)");
                    Buchung.errorCode = "101";
                    Buchung.error = "Variabler_Anteil_der_Verkaufsprovision ist kein Betrag (Zahl)";
                    Buchung.Betrag = 0;
                }
            }

            if (Art == 3)
            {
                Buchung.KontoHaben = settings.SachkontoInternationaleGebuehr;
                if (decimal.TryParse(line.Internationale_Gebuehr, out d))
                    Buchung.Betrag = d;
                else
                {
                    exMessage.Add("Warnung: Funktion bucheGebuehr. Internationale_Gebuehr ist kein Betrag (Zahl) bei " + line.Bestellnummer);
                    Logger.LogInformation("Warnung Ebay Version " + plugInVersion + " bucheNichtZugeordneterUmsatz. Internationale_Gebuehr ist kein Betrag (Zahl)");
                    Buchung.errorCode = "101";
                    Buchung.error = "Internationale_Gebuehr ist kein Betrag (Zahl)";
                    Buchung.Betrag = 0;
                }
            }

            // The credit side is always a general ledger account, whichever Art chose it.
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
        }

        /// <summary>
        /// Art 1, 2 and 3 work as in bucheGebuehr. Art 4 ("Andere Gebühr" rows) and Art 5 both
        /// credit the other-fee account, each with its own text. Amounts come from Amount1 to
        /// Amount5 with no parsing.
        /// </summary>
        private void bucheGebuehr2(BuchungsTransferObject Buchung, ClearingBaseObject line, Int16 Art)
        {
            int Periode = 0;
            Periode = BasicTools.Date2Periode(line.TransactionDate);
            string Buchungstext = "Ebay Gebühr";
            Buchung.Buchungsmemo = line.Description + " " + line.OrderNumber;
            Buchung.Buchungstext = Buchungstext;
            Buchung.Belegnummer = line.OrderNumber;
            Buchung.Periode = Periode;
            Buchung.Belegdatum = line.TransactionDate;
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = settings.SachkontoEbay;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = settings.SachkontoGebuehr;

            if (Art == 1)
            {
                Buchung.Betrag = line.Amount1;

            }

            if (Art == 2)
            {
                Buchung.Betrag = line.Amount2;
            }

            if (Art == 3)
            {
                Buchung.KontoHaben = settings.SachkontoInternationaleGebuehr;
                Buchung.Betrag = line.Amount3;
            }

            if (Art == 4)
            {
                Buchung.KontoHaben = settings.SachkontoAndereGebuehr;
                // Transaktionsbetrag
                Buchung.Buchungstext = "Ebay Andere Gebühr";
                Buchung.Betrag = line.Amount4;
            }

            if (Art == 5)
            {
                Buchung.KontoHaben = settings.SachkontoAndereGebuehr;
                Buchung.Buchungstext = "EBay Gebühr für gesetzliche Betriebskosten";
                Buchung.Betrag = line.Amount5;
            }

            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;

            // "JA" is matched in any letter case. Only then do fee bookings get tax type "VH",
            // Steuerberechnung 0 and the configured tax code, a combination that SteuerValidator
            // checked at the start.
            if (settings.GebuehrMitSteuerBuchen.ToUpper() == "JA")
            {
                Buchung.Steuerart = "VH";
                Buchung.Steuerberechnung = 0;
                Buchung.Steuercode = settings.Steuercode;
            }
        }

        /// <summary>
        /// This books an "Andere Gebühr" row from the eBay account to the other-fee account.
        /// Convert.ToDecimal throws on text that is not a number, and that exception ends the whole
        /// import in the caller's catch.
        /// </summary>
        private void bucheAndereGebuehr(BuchungsTransferObject Buchung, DataEbay line)
        {
            int Periode = 0;
            Periode = BasicTools.Date2Periode(Convert.ToDateTime(line.Transaktionsdatum));
            string Buchungstext = "Ebay Andere Gebühr";
            Buchung.Buchungsmemo = line.Beschreibung + " " + line.Bestellnummer;
            Buchung.Buchungstext = Buchungstext;
            Buchung.Belegnummer = line.Bestellnummer;
            Buchung.Periode = Periode;
            Buchung.Belegdatum = Convert.ToDateTime(line.Transaktionsdatum);
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = settings.SachkontoEbay;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = settings.SachkontoAndereGebuehr;
            // Transaktionsbetrag
            Buchung.Betrag = Convert.ToDecimal(line.Betrag);
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
        }


        /// <summary>
        /// This sends a row's whole Transaktionsbetrag from the eBay account to the clearing
        /// account, with the caller's explanation as the booking text.
        /// </summary>
        private void bucheNichtZugeordneterUmsatz(BuchungsTransferObject Buchung, DataEbay line, string _Buchungstext)
        {
            int Periode = 0;
            Periode = BasicTools.Date2Periode(Convert.ToDateTime(line.Transaktionsdatum));
            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = line.Bestellnummer + " " + line.Beschreibung;
            Buchung.Buchungstext = _Buchungstext;
            Buchung.Belegnummer = StringWithMaxLength(line.Bestellnummer, 20);
            decimal d;
            d = 0;
            // If the amount does not parse, errorCode "101" is set, but Betrag is not assigned
            // here. It keeps whatever value the new BuchungsTransferObject started with.
            if (decimal.TryParse(line.Transaktionsbetrag, out d))
                Buchung.Betrag = d;
            else
            {
                exMessage.Add("Warnung: Funktion bucheNichtZugeordneterUmsatz. Transaktionsbetrag ist kein Betrag (Zahl) bei " + line.Bestellnummer);
                Logger.LogInformation("Warnung Ebay Version " + plugInVersion + " bucheNichtZugeordneterUmsatz. Transaktionsbetrag ist kein Betrag (Zahl)");
                Buchung.errorCode = "101";
                Buchung.error = "Transaktionsbetrag ist kein Betrag (Zahl)";
            }
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = Periode;
            Buchung.Belegdatum = Convert.ToDateTime(line.Transaktionsdatum);
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = settings.SachkontoEbay;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = settings.SachkontoKlaerung;
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
        }


        /// <summary>
        /// This is the typed version of the clearing booking. It uses line.Amount as it is and has
        /// no error path.
        /// </summary>
        private void bucheNichtZugeordneterUmsatz2(BuchungsTransferObject Buchung, ClearingBaseObject line, string _Buchungstext)
        {
            int Periode = 0;
            Periode = BasicTools.Date2Periode(line.TransactionDate);
            Buchung.SitzungsName = settings.SitzungName;
            Buchung.Buchungsmemo = line.OrderNumber + " " + line.Description;
            Buchung.Buchungstext = _Buchungstext;
            Buchung.Belegnummer = StringWithMaxLength(line.OrderNumber, 20);
            Buchung.Betrag = line.Amount;
            Buchung.BetragEW = Buchung.Betrag;
            Buchung.Periode = Periode;
            Buchung.Belegdatum = line.TransactionDate;
            Buchung.Buchungsdatum = _buchungsDatum;
            Buchung.KontoSoll = settings.SachkontoEbay;
            Buchung.KontoSollTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.KontoHaben = settings.SachkontoKlaerung;
            Buchung.KontoHabenTyp = (short)BuchungsKontotyp.Sachkonto;
            Buchung.Attribut = (int)BuchungTransferObjektAttribut.klaerung;
        }

        public string StringWithMaxLength(string value, int maxLength)
        {
            // A null value throws a NullReferenceException. Values of at most maxLength characters
            // are returned unchanged.
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// This gives every row the same empty text, and that text is what save stores as the raw
        /// row data.
        /// </summary>
        private string Data2String(DataEbay line)
        {
            return "";
        }

        #endregion
    }
}
