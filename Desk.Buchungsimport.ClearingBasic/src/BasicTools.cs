/*
 * Helpers for a booking import against one Office Line client: period and account checks, lookups
 * of open items, journal entries and sales receipts, creation of booking sessions, archive file
 * names and storage of the import configuration. Every static member works through the client held
 * in a static field that only the constructor sets, so an instance must be created before any
 * static method is called, and the client of the most recently constructed instance applies to all
 * calls. checkPerioden runs the period checks in a fixed order and turns the first failure or any
 * exception into a message. CreateSitzung keeps a static per-period cache of session numbers,
 * which ClearSitzungen empties.
 */
using Sagede.Core.Tools;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Rewe.Buchungsautomat;
using Sagede.OfficeLine.Shared;
using System;
using System.Collections.Generic;
using System.IO;

namespace Desk.Buchungsimport.ClearingBasic
{
    public class BasicTools
    {
        /// <summary>
        /// Shared by every instance and by all static methods; it stays null until the first
        /// constructor call, so a static method called before that throws a NullReferenceException.
        /// </summary>
        static Mandant _mandant;
        /// <summary>
        /// Overwrites the shared client for all callers, so two instances for different clients
        /// cannot be used side by side.
        /// </summary>
        public BasicTools(Mandant mandant)
        {
            _mandant = mandant;
        }

        /// <summary>
        /// Cache of the sessions opened since the last ClearSitzungen, one entry per period number;
        /// it lives as long as the type is loaded.
        /// </summary>
        static List<SitzungsItem> Sitzungen = new List<SitzungsItem>();

        private struct SitzungsItem
        {
            public int PeriodeX;
            public int SitzungsNrX;
        }
        /// <summary>
        /// Call this between import runs so that the next run opens new sessions instead of reusing
        /// the numbers cached for its periods; it always returns true.
        /// </summary>
        public static bool ClearSitzungen()
        {
            Sitzungen.Clear();
            return true;
        }

        /// <summary>
        /// The checks run in this order and the first failure decides the message: an empty list, a
        /// date without a period, a date in a locked period, then dates spread over more than one
        /// fiscal year. Any exception from the lookups or the date conversion is caught, and its
        /// message is returned as the error together with false.
        /// </summary>
        public static bool checkPerioden(List<string> DatumListe, out string error)
        {
            try
            {
                if (DatumListe.Count == 0)
                {
                    error = "Keine Perioden gefunden!";
                    return false;
                }

                if (!PeriodenExists(DatumListe))
                {
                    error = "Periode existiert nicht";
                    return false;
                }


                if (PeriodenLocked(DatumListe))
                {
                    error = "Periode gesperrt";
                    return false;
                }

                if (!PeriodenInEinemGJ(DatumListe))
                {
                    error = "Periode Geschäftsjahresübergreifend";
                    return false;
                }

                error = string.Empty;
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }

        //--------------------
        //  Einzelne Tools 
        //--------------------

        public static bool PeriodeExist(int Periode)
        {
            // Gibt es eine entsprechende Periode in OfficeLine?
            return _mandant.PeriodenManager.Perioden.PeriodeExist(_mandant.PeriodenManager.Perioden.Periode2Date(Periode));
        }

        /// <summary>
        /// Returns false at the first date that has no period; null entries are skipped, and an
        /// empty list yields true.
        /// </summary>
        public static bool PeriodenExists(List<string> DatumListe)
        {
            // auslesen, ob alle Perioden existieren
            foreach (var datum in DatumListe)
            {
                if (datum != null)
                {
                    if (!(_mandant.PeriodenManager.Perioden.PeriodeExist(ConvertDatum(datum).ToDateTime())))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Turns the slash form into the dotted form by swapping the first two parts, so
        /// "AA/BB/CCCC" becomes "BB.AA.CCCC". A string without a slash is returned unchanged, and a
        /// slash string with fewer than three parts throws IndexOutOfRangeException.
        /// </summary>
        public static string ConvertDatum(string datum)
        {
            var erg = datum;
            if (datum.Contains("/"))
            {
                var tmp = datum.Split('/');
                erg = tmp[1] + "." + tmp[0] + "." + tmp[2];
            }
            return erg;
        }

        /// <summary>
        /// The first date fixes the reference fiscal year and each later date is compared with it
        /// on Jahr; an empty list returns true, and a date without a period returns false.
        /// </summary>
        public static bool PeriodenInEinemGJ(List<string> DatumListe)
        {
            AccountingYearInfo erstesGJ = null;
            foreach (var datum in DatumListe)
            {
                // Every date must lie in an existing period of the same fiscal year as the first.
                AccountingYearInfo gjinfo = _mandant.PeriodenManager.Perioden.GetAccountingYearInfo(ConvertDatum(datum).ToDateTime());
                if (!(_mandant.PeriodenManager.Perioden.PeriodeExist(ConvertDatum(datum).ToDateTime())))
                {
                    return false;
                }
                erstesGJ = erstesGJ ?? gjinfo;
                if (gjinfo.Jahr != erstesGJ.Jahr)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Maps each date to its period number and returns true at the first locked period; an
        /// empty list yields false.
        /// </summary>
        public static bool PeriodenLocked(List<string> DatumListe)
        {
            // prueft, ob eine der Perioden gesperrt ist
            foreach (var datum in DatumListe)
            {
                int periode = (int)_mandant.PeriodenManager.Perioden.Date2Periode(ConvertDatum(datum).ToDateTime());

                if (_mandant.PeriodenManager.Perioden.IsPeriodeLocked(periode))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool PeriodeExist(DateTime Datum)
        {
            return _mandant.PeriodenManager.Perioden.PeriodeExist(Datum);
        }
        public static bool PeriodeExist(PeriodenWert periode)
        {
            return _mandant.PeriodenManager.Perioden.PeriodeExist(_mandant.PeriodenManager.Perioden.Periode2Date((int)periode));
        }
        public static bool PeriodeLocked(int periode)
        {
            return _mandant.PeriodenManager.Perioden.IsPeriodeLocked(periode);
        }

        /// <summary>
        /// A null account is looked up as an empty string, and single quotes are doubled for the
        /// SQL literal; the account exists when the lookup returns a non-empty SaKto for the
        /// current client.
        /// </summary>
        public static bool SachkontoExist(string Sachkonto)
        {
            string sql = _mandant.MainDevice.ConnectionAdoNet.Lookup.GetString("SaKto", "KHKSachkonten", string.Format("SaKto = '{0}' AND Mandant = {1}", (Sachkonto ?? string.Empty).Replace("'", "''"), _mandant.Id));
            return !string.IsNullOrEmpty(sql);
        }

        /// <summary>
        /// Steuercode is converted to a 16-bit number before it goes into the filter, so only its
        /// numeric value reaches the SQL text.
        /// </summary>
        public static short GetSteuerberechnung(string Steuercode)
        {
            return _mandant.MainDevice.ConnectionAdoNet.Lookup.GetInt16("Steuerberechnung", "KHKSteuertabelle", "Steuercode = " + Steuercode.ToInt16());
        }

        public static int Date2Periode(DateTime datum)
        {
            return (int)_mandant.PeriodenManager.Perioden.Date2Periode(datum);
        }

        /// <summary>
        /// Returns the session number for the period of Datum and creates a session only the first
        /// time that period is seen since the last ClearSitzungen. Sessions are keyed by the period
        /// that PeriodeCurrent gives for the date and its calendar year; the value passed in as
        /// Periode is not read.
        /// </summary>
        public static int CreateSitzung(string Datum, string Sitzungsname, int Periode)
        {
#pragma warning disable CS0618 // Typ oder Element ist veraltet
            // The inner call turns a slash date into the dotted form; the outer call then finds no
            // slash and returns the string unchanged.
            DateTime dat = ConvertDatum(ConvertDatum(Datum)).ToDateTime();
#pragma warning restore CS0618 // Typ oder Element ist veraltet
            PeriodenWert per = _mandant.PeriodenManager.PeriodeCurrent(dat, dat.Year);
            int SitzungsNr = 0;
            bool objekt = false;
            // Entries are added only for periods not yet cached, so at most one entry matches
            // here.
            foreach (var Eintrag in Sitzungen)
            {
                if ((PeriodenWert)Eintrag.PeriodeX == per)
                {
                    objekt = true;
                    SitzungsNr = Eintrag.SitzungsNrX;
                    Periode = Eintrag.PeriodeX;
                }
            }
            if (!objekt)
            {
                Sitzung Sitzung = new Sitzung(_mandant);
                // Opens a new session named Sitzungsname for the period, stamped with the current
                // time; the returned number is what gets cached below.
                SitzungsNr = Sitzung.GetNewHandle((int)per, Sitzungsname, DateTime.Now, (short)1, (short)61);
                Periode = (int)per;
                SitzungsItem Aktual;
                Aktual.PeriodeX = (int)per;
                Aktual.SitzungsNrX = SitzungsNr;
                Sitzungen.Add(Aktual);
            }
            return SitzungsNr;
        }

        /// <summary>
        ///  ermittelt den OP-Betrag am OP-Hauptsatz anhand der Fibutan.
        /// </summary>
        /// <param name="FibuTan"></param>
        /// <returns></returns>
        public static decimal GetOPBetrag(int FibuTan)
        {
            try
            {
                decimal OPBetrag = 0;

                // The open amount is the invoiced sum minus the paid sum on the open-item header
                // of the journal entry, e.g. 100 invoiced and 30 paid gives 70. Zero is returned
                // both when no row exists and when any exception occurs, so a zero cannot tell a
                // settled item from a missing one.
                string sql = "SELECT SRechnung - SZahlung AS OPBetrag FROM KHKOPHauptsatz ";
                sql = sql + string.Format("WHERE Mandant = {0} AND Tan = {1}", _mandant.Id, FibuTan);
                using (var reader = _mandant.MainDevice.ConnectionAdoNet.ExecuteReader(sql))
                if (reader.Read())
                {
                    OPBetrag = reader.GetDecimal("OPBetrag");
                }
                return OPBetrag;
            }
            catch (Exception)
            {
                return 0;
            }

        }

        /// <summary>
        ///  ermittelt die OP-Nummer aus der Buchungserfassung anhand der Fibutan.
        /// </summary>
        /// <param name="FibuTan"></param>
        /// <returns></returns>
        public static string GetOPNummer(int FibuTan)
        {
            try
            {
                // An empty string means either no row for this journal number or a failed query;
                // only the first row is read.
                string OPNummer = string.Empty;

                string sql = "SELECT OpNr FROM KHKBuchungserfassungOP";
                sql = sql + string.Format(" WHERE Mandant = {0} AND Tan = {1}", _mandant.Id, FibuTan);
                using (var reader = _mandant.MainDevice.ConnectionAdoNet.ExecuteReader(sql))
                if (reader.Read())
                {
                    OPNummer = reader.GetString("OpNr");
                }
                return OPNummer;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// liest die Buchungswährung aus der zugehörigen Buchungserfassung aus
        /// </summary>
        /// <param name="FibuTan"></param>
        /// <returns></returns>
        public static string GetWKZBuchungserfassung(int FibuTan)
        {
            try
            {
                // Empty when no row exists or the query fails; BuchungValidator.checkWKZ compares
                // this value with a receipt's currency.
                string wkz = string.Empty;
                string sql = "SELECT Buchungswaehrung FROM KHKBuchungserfassung";
                sql = sql + string.Format(" WHERE Mandant = {0} AND Tan = {1}", _mandant.Id, FibuTan);
                using (var reader = _mandant.MainDevice.ConnectionAdoNet.ExecuteReader(sql))
                if (reader.Read())
                {
                    wkz = reader.GetString("Buchungswaehrung");
                }
                return wkz;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// ermittelt die BelegID anhand der OrderID, liefert außerdem den Nebenakten-Handle und Typ
        /// </summary>
        /// <param name="sellerOrderID"></param>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        public static ClearingBuchung.BelegInfo GetBelIDByOrderID(string sellerOrderID, string FieldName)
        {
            try
            {
                // Doubling single quotes lets the value sit inside the quoted SQL literals below;
                // a null value is matched as an empty string.
                sellerOrderID = (sellerOrderID ?? string.Empty).Replace("'", "''");
                // VKWSWebZahlungTransID is mapped to the column WSWebZahlungTransID; any other
                // FieldName goes into the WHERE clause as a column name.
                if (FieldName == "VKWSWebZahlungTransID")
                    FieldName = "WSWebZahlungTransID";
                string sql;
                // Email-Adresse searches by the e-mail of the invoice recipient's address through
                // the account and address tables, instead of by a receipt column.
                if (FieldName == "Email-Adresse")
                {

                    sql = "SELECT BelID, Belegnummer, Belegjahr, KHKVKBelege.Rechnungsempfaenger, A0AdressNr, A0Matchcode, FibuTan, KHKVKBelege.WKz ";
                    sql = sql + "FROM KHKVKBelege INNER JOIN KHKVKBelegarten ON KHKVKBelege.Belegkennzeichen = KHKVKBelegarten.Kennzeichen ";
                    sql = sql + "INNER JOIN KHKVKVorgaenge ON KHKVKBelege.VorID = KHKVKVorgaenge.VorID AND KHKVKBelege.Mandant = KHKVKVorgaenge.Mandant ";
                    sql = sql + "INNER JOIN KHKKontokorrent ON KHKVKBelege.Rechnungsempfaenger = KHKKontokorrent.Kto AND KHKVKBelege.Mandant = KHKKontokorrent.Mandant ";
                    sql = sql + "INNER JOIN KHKAdressen ON KHKKontokorrent.Adresse = KHKAdressen.Adresse AND KHKKontokorrent.Mandant = KHKAdressen.Mandant ";
                    // Both branches search only receipt types in number range VFR of the current
                    // client.
                    sql = sql + string.Format("WHERE KHKVKBelegarten.Nummernkreis = 'VFR' AND KHKVKBelege.Mandant = {0} ", _mandant.Id);
                    sql = sql + "AND KHKAdressen.EMail = '" + sellerOrderID +"'";

                }
                else
                {
                    sql = "SELECT BelID, Belegnummer, Belegjahr, Rechnungsempfaenger, A0AdressNr, A0Matchcode, FibuTan, KHKVKBelege.WKz FROM KHKVKBelege INNER JOIN KHKVKBelegarten ON KHKVKBelege.Belegkennzeichen = KHKVKBelegarten.Kennzeichen ";
                    sql = sql + "INNER JOIN KHKVKVorgaenge ON KHKVKBelege.VorID = KHKVKVorgaenge.VorID AND KHKVKBelege.Mandant = KHKVKVorgaenge.Mandant ";
                    sql = sql + string.Format("WHERE KHKVKBelegarten.Nummernkreis = 'VFR' AND KHKVKBelege.Mandant = {0} AND {1} = '", _mandant.Id, FieldName) + sellerOrderID + "'";

                }

                // Returned with default values when nothing matches or an exception occurs, so
                // callers can detect a miss by BelID 0.
                var belegInfo = new ClearingBuchung.BelegInfo();

                using (var reader1 = _mandant.MainDevice.ConnectionAdoNet.ExecuteReader(sql))
                if (reader1.Read())
                {
                    belegInfo.BelID = reader1.GetInt32("BelID");
                    belegInfo.Belegnummer = reader1.GetInt32("Belegnummer");
                    belegInfo.Belegjahr = reader1.GetInt16("Belegjahr");
                    belegInfo.Rechnungsempfaenger = reader1.GetString("Rechnungsempfaenger");
                    belegInfo.AdressHandle = reader1.GetInt32("A0AdressNr");
                    // The formatted number is the open-item number of the journal entry, looked up
                    // by the receipt's FibuTan.
                    belegInfo.BelegnummerFormatiert = ConversionHelper.ToString(_mandant.MainDevice.ConnectionAdoNet.Lookup.GetString("OpNr", "KHKBuchungserfassungOp", string.Format("Mandant = {0} AND Tan = {1}", _mandant.Id, reader1.GetInt32("FibuTan"))));
                    belegInfo.FibuTan = reader1.GetInt32("FibuTan");
                    // A receipt that was found but not transferred to the journal keeps its other
                    // fields and gets error code 102 with a message; it is not treated as a miss.
                    if (belegInfo.FibuTan == 0)
                    {
                        belegInfo.errorCode = "102"; 
                        belegInfo.error = string.Format("Beleg {0} wurde nicht in die Fibu übergeben", belegInfo.Belegnummer);
                    }
                    belegInfo.WKZ = reader1.GetString("WKZ");
                    belegInfo.A0Matchcode = reader1.GetString("A0Matchcode");
                    reader1.Close();
                }

                return belegInfo;
            }
            catch (Exception)
            {
                return new ClearingBuchung.BelegInfo();
            }
        }

        /// <summary>
        /// Where an imported report is moved in the archive folder: under its own name, or, when a
        /// file of that name is archived there already, which is kept, with the time of the import
        /// in front.
        /// </summary>
        public static string ArchivDatei(string Archiv, string Filename)
        {
            // The parts are joined with a backslash, so Archiv is expected without a trailing
            // separator; only the file-name part of Filename is kept.
            string ziel = Archiv + @"\" + Path.GetFileName(Filename);
            return File.Exists(ziel) ? Archiv + @"\" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + Path.GetFileName(Filename) : ziel;
        }

        /// <summary>
        /// lädt die XML-Definition für die Beleimport-Konfiguration
        /// </summary> 
        /// <param name="PlugIn"></param>
        /// <returns></returns>
        public string GetImportFileDefinition(string PlugIn)
        {
            // Returns the stored configuration, or nothing when none is stored for the plug-in.
            var config = _mandant.MainDevice.ConnectionAdoNet.Lookup.GetString("Config","DDGBuchungsautomatConfig","PlugIn = '" + (PlugIn ?? string.Empty).Replace("'", "''") + "'");

            return config;

        }

        public string SetImportFileDefinition(string PlugIn, string config)
        {
            _mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery("DELETE FROM DDGBuchungsautomatConfig WHERE PlugIn = @p0", PlugIn);
            _mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery("INSERT INTO DDGBuchungsautomatConfig (PlugIn, Config) VALUES (@p0, @p1)", PlugIn, config);
            return string.Empty;

        }


    }
}
