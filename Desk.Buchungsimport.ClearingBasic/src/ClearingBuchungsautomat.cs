/*
 * Stores imported bookings in holding tables and later posts them through
 * ClearingBuchungsautomatRewe. Init(Mandant) must run before any other member, because every
 * query, counter and connection goes through the stored client. The session Init opens an import
 * session. Each save call then writes one holding row under the shared Sitzung, plus the raw input
 * line. The Buche methods load rows that have no Tan yet and post them. They write the resulting
 * Tan back, or the error text if posting fails. Most methods catch every exception and signal
 * failure only through 0, null or no effect.
 */
using Desk.Buchungsimport.ClearingBasic.Models;
using Sagede.Core.Tools;
using Sagede.OfficeLine.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Desk.Buchungsimport.ClearingBasic
{
    /// <summary>
    /// Static facade over the holding tables BRAVOVELClearingSitzungen, BRAVOVELClearing and
    /// BRAVOVELBuchungsautomat. All state is static, so one client and one import session are
    /// active per process at a time.
    /// </summary>
    public class ClearingBuchungsautomat
    {
        #region Fields

        /// <summary>
        /// Header text given to the session Init, which also writes it into the session row.
        /// </summary>
        private static string Header;
        /// <summary>
        /// Supplies the Mandant filter, the GetTan counters and the connections. It is null until
        /// Init(Mandant) runs; until then, calls on it throw, and most methods turn that into 0,
        /// null or nothing.
        /// </summary>
        private static Mandant mandant;

        #endregion Fields

        #region Constructors

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Session number shared by every holding row saved afterwards. It comes from the session
        /// Init, or lazily from saveBuchungsautomat when it is still 0.
        /// </summary>
        public static int Sitzung { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Must be called first; every other member reads the client stored here.
        /// </summary>
        public static void Init(Mandant Mandant)
        {
            try
            {
                mandant = Mandant;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws a new session number from the BRAVOVELClearingSitzungen counter and inserts the
        /// session row. Sitzung is assigned before the INSERT runs, so if the insert fails it keeps
        /// the new number while the failure is swallowed.
        /// </summary>
        public static void Init(string header, string Datei, string Dienstleister, string SitzungsName)
        {
            try
            {
                Header = header;
                Sitzung = mandant.GetTan("BRAVOVELClearingSitzungen");
                // CONVERT style 104 parses dd.mm.yyyy. DateTime.Now is formatted with the current
                // culture, so it only matches under a culture that writes dates that way. Text
                // values go through EscapeSql; the client id and session number are inserted as
                // plain numbers.
                string Sql = string.Format(@"INSERT INTO BRAVOVELClearingSitzungen (Mandant, Sitzung, Datei, Header, ImportDate, [User], Dienstleister, SitzungsName)
                        VALUES ({0}, {1}, '{2}', '{3}', CONVERT(DATETIME, '{4}', 104), '{5}', '{6}', '{7}')", mandant.Id, Sitzung, EscapeSql(Datei), EscapeSql(header), DateTime.Now, EscapeSql(mandant.Benutzer.Name), EscapeSql(Dienstleister), EscapeSql(SitzungsName));
                mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(Sql);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the holding row first, because the raw line must reference its ID. The line is
        /// skipped when the row could not be saved.
        /// </summary>
        public static void save(BuchungsTransferObject Buchung, string InLine)
        {
            int BuchungId = saveBuchungsautomat(Buchung);
            // Wenn die Buchung nicht gespeichert werden konnte wird ein Fehlercode und eine Kurzbeschreibung in die Transaktion gespeichert. 
            // Der Ablauf des Programms wird dadurch ansonsten nicht gestört.
            if (BuchungId == 0)
            {
                Buchung.error = "Fehler beim Speichern der Buchung";
                Buchung.errorCode = "400";
            }
            else
                savePosition(InLine, BuchungId);
        }

        /// <summary>
        /// Same as save, but writes no BRAVOVELClearing line, so no raw line references the new
        /// holding row.
        /// </summary>
        public static void save2(BuchungsTransferObject Buchung, ClearingBaseObject InLine)
        {
            int BuchungId = saveBuchungsautomat(Buchung);
            // Wenn die Buchung nicht gespeichert werden konnte wird ein Fehlercode und eine Kurzbeschreibung in die Transaktion gespeichert. 
            // Der Ablauf des Programms wird dadurch ansonsten nicht gestört.
            if (BuchungId == 0)
            {
                Buchung.error = "Fehler beim Speichern der Buchung";
                Buchung.errorCode = "400";
            }
        }

        /// <summary>
        /// Stores the raw input line under the current client and session, with ReferenzID pointing
        /// at the holding row. Failures are swallowed, so a missing line goes unreported.
        /// </summary>
        public static void savePosition(string Zeile, int BuchungsautomatID)
        {
            try
            {
                string Sql = string.Format(@"INSERT INTO BRAVOVELClearing (Mandant, Sitzung, ReferenzID, Zeile) 
        VALUES ({0}, {1}, {2}, '{3}')", mandant.Id, Sitzung, BuchungsautomatID, EscapeSql(Zeile));
                mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(Sql);
            }
            catch (Exception)
            {
            }
        }

        public static void savePosition2(string Zeile, int BuchungsautomatID)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Inserts one booking into BRAVOVELBuchungsautomat after filling in defaults, and returns
        /// the new row's ID, or 0 on any failure. The caller's object is changed in place by those
        /// defaults.
        /// </summary>
        public static int saveBuchungsautomat(BuchungsTransferObject Buchung)
        {
            try
            {
                // Rows saved without the session Init still share one lazily drawn session number,
                // but no session row is written for it here.
                if (Sitzung == 0)
                    Sitzung = mandant.GetTan("BRAVOVELClearingSitzungen");

                // An empty or null currency becomes EUR, so Save's currency check then looks up
                // EUR.
                if (string.IsNullOrEmpty(Buchung.WKZ))
                    Buchung.WKZ = "EUR";

                // Any date before 2000 is treated as unset and becomes today's date, for example
                // the default 0001-01-01.
                if (Buchung.Buchungsdatum.Year < 2000)
                    Buchung.Buchungsdatum = DateTime.Now.Date;

                // Amounts pass through ConversionHelper.ToString and then have commas turned into
                // dots, so "12,50" becomes 12.50 for SQL. Error and errorCode are stored too, so a
                // booking saved with an error is later refused by Save, which returns that stored
                // error.
                string Sql = string.Format(@"INSERT INTO BRAVOVELBuchungsautomat
                (Mandant, Sitzung, Periode, KtoSoll, KtoSollTyp, KtoHaben, KtoHabenTyp, Belegdatum, Belegnummer, Buchungstext, Buchungsmemo, Buchungsbetrag, Buchungswaehrung, Eigenwaehrungsbetrag,
                         Buchungsschluessel, Adresse, OPNr, OPZahlungskond, OPBetrag, ErrorCode, Error, Steuerart, Steuercode, Steuerberechnung, Buchungsdatum)
                VALUES({0}, {1}, {2},'{3}',{4},'{5}',{6}, CONVERT(DATETIME,'{7}',104),'{8}','{9}','{10}',
                {11},'{12}',{13},{14},{15},
                '{16}', '{17}', {18}, '{19}', '{20}', '{21}', '{22}', {23}, CONVERT(DATETIME,'{24}',104))",
                    mandant.Id, Sitzung, Buchung.Periode, EscapeSql(Buchung.KontoSoll), Buchung.KontoSollTyp, EscapeSql(Buchung.KontoHaben), Buchung.KontoHabenTyp
                    , Buchung.Belegdatum, EscapeSql(Buchung.Belegnummer), EscapeSql(Buchung.Buchungstext), EscapeSql(Buchung.Buchungsmemo), ConversionHelper.ToString(Buchung.Betrag).Replace(',','.'), EscapeSql(Buchung.WKZ), ConversionHelper.ToString(Buchung.BetragEW).Replace(',','.'), Buchung.Attribut, Buchung.Adresse, EscapeSql(Buchung.OPNummer), EscapeSql(Buchung.OPZahlungskonditionInkassoart)
                    , ConversionHelper.ToString(Buchung.OPBetrag).Replace(',', '.'), EscapeSql(Buchung.errorCode), EscapeSql(Buchung.error), EscapeSql(Buchung.Steuerart), EscapeSql(Buchung.Steuercode), Buchung.Steuerberechnung, Buchung.Buchungsdatum);

                mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(Sql);

                // The new row's ID is read back as the highest ID for this client. That matches
                // the row just inserted only while no other insert for the same client happens in
                // between.
                Sql = string.Format(@"SELECT MAX(ID) FROM BRAVOVELBuchungsautomat WHERE Mandant = {0}", mandant.Id);
                using (var Reader = mandant.MainDevice.ConnectionAdoNet.ExecuteReader(Sql))
                if (Reader.Read())
                {
                    return Reader.GetInt32(0);
                }
                return 0;
            }
            catch (Exception)
            {
                // Every failure ends here as 0; save turns that into error code 400.
                return 0;
            }
        }

        /// <summary>
        /// Loads one holding row by ID for this client, or returns null if it is missing or any
        /// read fails.
        /// </summary>
        public static BuchungsTransferObject LoadBuchungsautomat(int Id)
        {
            // The object is only returned when a row is found; otherwise the method returns null.
            BuchungsTransferObject Buchung = new BuchungsTransferObject();
            try
            {
                string Sql = string.Format(@"SELECT ID, Mandant, Sitzung, Periode, KtoSoll, KtoSollTyp, KtoHaben, KtoHabenTyp, Belegdatum, Belegnummer, Buchungstext, Buchungsmemo, Buchungsbetrag, 
                                  Buchungswaehrung, Eigenwaehrungsbetrag, Buchungsschluessel, Adresse, OPNr, OPBetrag, OPInkassoart, OPFaelligkeit, OPDatum, error, Steuerart, Steuercode, Steuerberechnung, Buchungsdatum 
                                  FROM BRAVOVELBuchungsautomat WHERE Id = {0} AND Mandant = {1}", Id,mandant.Id);

                using (var Reader = mandant.MainDevice.ConnectionAdoNet.ExecuteReader(Sql))
                if (Reader.Read())
                {
                    Buchung.ID = Reader.GetInt32("ID");
                    Buchung.Periode = Reader.GetInt32("Periode");
                    Buchung.Sitzung = Reader.GetInt32("Sitzung");
                    Buchung.KontoSoll = Reader.GetString("KtoSoll");
                    Buchung.KontoSollTyp = Reader.GetInt16("KtoSollTyp");
                    Buchung.KontoHaben = Reader.GetString("Ktohaben");
                    Buchung.KontoHabenTyp = Reader.GetInt16("KtohabenTyp");
                    Buchung.Belegdatum = Reader.GetDateTime("Belegdatum");
                    Buchung.Belegnummer = Reader.GetString("Belegnummer");
                    Buchung.Buchungstext = Reader.GetString("Buchungstext");
                    Buchung.Buchungsmemo = Reader.GetString("Buchungsmemo");
                    Buchung.Betrag = Reader.GetDecimal("Buchungsbetrag");
                    Buchung.WKZ = Reader.GetString("Buchungswaehrung");
                    Buchung.BetragEW = Reader.GetDecimal("Eigenwaehrungsbetrag");
                    Buchung.Attribut = Reader.GetInt32("Buchungsschluessel");
                    Buchung.Adresse = Reader.GetInt32("Adresse");
                    Buchung.Buchungsdatum = Reader.GetDateTime("Buchungsdatum");
                    Buchung.Steuerart = Reader.GetString("Steuerart");
                    // Steuercode is read as a smallint and turned into text; Save converts it back
                    // with ToInt16.
                    Buchung.Steuercode = ConversionHelper.ToString(Reader.GetInt16("Steuercode"));
                    Buchung.Steuerberechnung = Reader.GetInt16("Steuerberechnung");
                    Buchung.error = Reader.GetString("error");
                    // The session name is looked up separately for each row. BucheBuchungen passes
                    // it on to Save, which uses it to create the session.
                    Buchung.SitzungsName = mandant.MainDevice.GenericConnection.Lookup.GetString("SitzungsName", "BRAVOVELClearingSitzungen", "Sitzung = " + Buchung.Sitzung.ToString() + " AND Mandant = " + mandant.Id.ToString());
                    Buchung.OPNummer = Reader.GetString("OPNr");
                    // OP fields are read only when OPNr has text. Otherwise they keep their
                    // defaults, and Save adds no OP position.
                    if (!string.IsNullOrEmpty(Reader.GetString("OPNr")))
                    {
                        Buchung.OPNummer = Reader.GetString("OPNr");
                        Buchung.OPBetrag = Reader.GetDecimal("OPBetrag");
                        Buchung.OPInkassoart = Reader.GetString("OPInkassoart");
                        Buchung.OPFaelligkeit = Reader.GetDateTime("OPFaelligkeit");
                        Buchung.OPDatum = Reader.GetDateTime("OPDatum");
                    }
                    return Buchung;
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes only holding rows without a Tan, but deletes the session row and all raw lines
        /// of the session regardless. Posted rows therefore remain with a session number that no
        /// longer has a session row.
        /// </summary>
        public static void LoescheSitzungBySitzungsID(int sitzungsID)
        {
            try
            {
                string Sql = string.Format(@"DELETE FROM BRAVOVELBuchungsautomat WHERE Sitzung = {0} AND ISNULL(Tan, 0) = 0 AND Mandant = {1}", sitzungsID, mandant.Id);
                mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(Sql);
                Sql = string.Format(@"DELETE FROM BRAVOVELClearingSitzungen WHERE Sitzung = {0} AND Mandant = {1}", sitzungsID, mandant.Id);
                mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(Sql);
                Sql = string.Format(@"DELETE FROM BRAVOVELClearing WHERE Sitzung = {0} AND Mandant = {1}", sitzungsID, mandant.Id);
                mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(Sql);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns only unposted rows of the session, mapped the same way as LoadBuchungsautomat.
        /// The list is empty when there are none, and null when anything fails, so callers must
        /// handle both cases.
        /// </summary>
        public static List<BuchungsTransferObject> LoadeBuchungenBySitzungsID(int sitzungsID)
        {
            List<BuchungsTransferObject> Buchungen = new List<BuchungsTransferObject>();
            try
            {
                string Sql = string.Format(@"SELECT  ID, Mandant, Sitzung, Periode, KtoSoll, KtoSollTyp, KtoHaben, KtoHabenTyp, Belegdatum, Belegnummer, Buchungstext, Buchungsmemo, Buchungsbetrag, 
                                  Buchungswaehrung, Eigenwaehrungsbetrag, Buchungsschluessel, Adresse, OPNr, OPBetrag, OPInkassoart, OPFaelligkeit, OPDatum, error, Steuerart, Steuercode, Steuerberechnung, Buchungsdatum 
                                  FROM BRAVOVELBuchungsautomat WHERE Sitzung = {0} AND Mandant = {1} AND ISNULL([Tan], 0) = 0",sitzungsID, mandant.Id);

                using (var Reader = mandant.MainDevice.ConnectionAdoNet.ExecuteReader(Sql))
                while (Reader.Read())
                {
                    BuchungsTransferObject Buchung = new BuchungsTransferObject();
                    Buchung.ID = Reader.GetInt32("ID");
                    Buchung.Periode = Reader.GetInt32("Periode");
                    Buchung.Sitzung = Reader.GetInt32("Sitzung");
                    Buchung.KontoSoll = Reader.GetString("KtoSoll");
                    Buchung.KontoSollTyp = Reader.GetInt16("KtoSollTyp");
                    Buchung.KontoHaben = Reader.GetString("Ktohaben");
                    Buchung.KontoHabenTyp = Reader.GetInt16("KtohabenTyp");
                    Buchung.Belegdatum = Reader.GetDateTime("Belegdatum");
                    Buchung.Belegnummer = Reader.GetString("Belegnummer");
                    Buchung.Buchungstext = Reader.GetString("Buchungstext");
                    Buchung.Buchungsmemo = Reader.GetString("Buchungsmemo");
                    Buchung.Betrag = Reader.GetDecimal("Buchungsbetrag");
                    Buchung.WKZ = Reader.GetString("Buchungswaehrung");
                    Buchung.BetragEW = Reader.GetDecimal("Eigenwaehrungsbetrag");
                    Buchung.Attribut = Reader.GetInt32("Buchungsschluessel");
                    Buchung.Adresse = Reader.GetInt32("Adresse");
                    Buchung.Buchungsdatum = Reader.GetDateTime("Buchungsdatum");
                    Buchung.Steuerart = Reader.GetString("Steuerart");
                    Buchung.Steuercode = ConversionHelper.ToString(Reader.GetInt16("Steuercode"));
                    Buchung.Steuerberechnung = Reader.GetInt16("Steuerberechnung");
                    Buchung.error = Reader.GetString("error");
                    Buchung.SitzungsName = mandant.MainDevice.GenericConnection.Lookup.GetString("SitzungsName", "BRAVOVELClearingSitzungen", "Sitzung = " + Buchung.Sitzung.ToString() + " AND Mandant = " + mandant.Id.ToString());
                    Buchung.OPNummer = Reader.GetString("OPNr");
                    if (!string.IsNullOrEmpty(Reader.GetString("OPNr")))
                    {
                        Buchung.OPNummer = Reader.GetString("OPNr");
                        Buchung.OPBetrag = Reader.GetDecimal("OPBetrag");
                        Buchung.OPInkassoart = Reader.GetString("OPInkassoart");
                        Buchung.OPFaelligkeit = Reader.GetDateTime("OPFaelligkeit");
                        Buchung.OPDatum = Reader.GetDateTime("OPDatum");
                    }
                    Buchungen.Add(Buchung);
                }
                return Buchungen;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts a single holding row that has no Tan yet. On success Tan is written back, which
        /// excludes the row from later loads, posts and deletes. On failure the error text is
        /// stored. Returns the Tan, or 0.
        /// </summary>
        public static int BucheId(int Id)
        {
            int tan = 0;
            // The Tan filter makes already posted rows return 0 without any further action.
            string Sql = string.Format(@"SELECT * FROM BRAVOVELBuchungsautomat WHERE Id = {0} AND Mandant = {1} AND ISNULL(Tan, 0) = 0", Id, mandant.Id);
            using (var Reader = mandant.MainDevice.ConnectionAdoNet.ExecuteReader(Sql))
            if (Reader.Read())
            {
                // The row is reloaded through LoadBuchungsautomat, so this first read only checks
                // that the row exists and has no Tan. BucheId catches no exceptions, so any
                // failure here or in Save reaches the caller.
                BuchungsTransferObject buchung = LoadBuchungsautomat(Reader.GetInt32("Id"));
                ClearingBuchungsautomatRewe ClearingBuchungsautomatRewe = new ClearingBuchungsautomatRewe(mandant);
                string error;
                // An empty session name is passed here, whereas BucheBuchungen passes each row's
                // stored SitzungsName.
                tan = ClearingBuchungsautomatRewe.Save(buchung, false, "", out error);
                if (tan > 0)
                {
                    string SqlUpdate = string.Format(@"UPDATE BRAVOVELBuchungsautomat Set Tan = {0} WHERE Id = {1} AND Mandant = {2}", tan, Id, mandant.Id);
                    mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(SqlUpdate);
                }
                else
                {
                    // The error is written into the row. Later loads carry it, and Save then
                    // returns it without trying to post again, until the column is cleared.
                    Tools.Logger.LogInformation(string.Format("Fehler beim Speichern der sage Buchung ID: {0} Fehler: {1}", Id, error));
                    string SqlUpdate = string.Format(@"UPDATE BRAVOVELBuchungsautomat Set error = '{0}' WHERE Id = {1} AND Mandant = {2}", EscapeSql(error), Id, mandant.Id);
                    mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(SqlUpdate);
                }
            }
            return tan;
        }

        /// <summary>
        /// Posts the given bookings in list order and writes back either the Tan or the error text
        /// for each. It returns true whenever the loop finishes, even if single postings failed. It
        /// returns false only when an exception escapes; the bookings after that point are then not
        /// attempted.
        /// </summary>
        public static bool BucheBuchungen(List<BuchungsTransferObject> buchungen)
        {
            // Holds the ID of the booking being processed, so the catch block can attach the
            // exception message to it. It stays 0 if the failure happens before the first booking.
            int Id = 0;
            try
            {
                // Runs once before any booking is posted.
                BasicTools.ClearSitzungen();
                foreach (var buchung in buchungen)
                {
                    Id = buchung.ID;
                    ClearingBuchungsautomatRewe ClearingBuchungsautomatRewe = new ClearingBuchungsautomatRewe(mandant);
                    string error;
                    int tan = ClearingBuchungsautomatRewe.Save(buchung, false,buchung.SitzungsName,out error);
                    if (tan > 0)
                    {
                        string SqlUpdate = string.Format(@"UPDATE BRAVOVELBuchungsautomat Set Tan = {0} WHERE Id = {1} AND Mandant = {2}", tan, buchung.ID, mandant.Id);
                        mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(SqlUpdate);
                    }
                    else
                    {
                        Tools.Logger.LogInformation(string.Format("Fehler beim Speichern der sage Buchung ID: {0} Fehler: {1}", buchung.ID, error));
                        string SqlUpdate = string.Format(@"UPDATE BRAVOVELBuchungsautomat Set error = '{0}' WHERE Id = {1} AND Mandant = {2}", EscapeSql(error), buchung.ID, mandant.Id);
                        mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(SqlUpdate);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Only the booking that was current when the exception occurred gets the message.
                Tools.Logger.LogInformation(string.Format("Fehler beim Speichern der Buchungs ID: {0} Fehler: {1}", Id, ex.Message));
                var error = SqlStrings.ToSqlString(ex.Message);
                string SqlUpdate = string.Format(@"UPDATE BRAVOVELBuchungsautomat Set error = {0} WHERE Id = {1} AND Mandant = {2}", error, Id, mandant.Id);
                mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(SqlUpdate);
                return false;
            }
        }
        /// <summary>
        /// Posts every row of the session one at a time through BucheId, which skips rows that
        /// already have a Tan. It always returns 0.
        /// </summary>
        public static int BucheSitzung(int Sitzung)
        {
            // Selects every row of the session, including posted ones; BucheId filters those out.
            // An exception from BucheId stops the loop for the remaining rows.
            string Sql = string.Format(@"SELECT Id FROM BRAVOVELBuchungsautomat WHERE Sitzung = {0} AND Mandant = {1}", Sitzung, mandant.Id);
            using (var Reader = mandant.MainDevice.ConnectionAdoNet.ExecuteReader(Sql))
            while (Reader.Read())
            {
                BucheId(Reader.GetInt32("Id"));
            }
            return 0;
        }

        /// <summary>
        /// Returns an empty string for null and doubles each single quote, so O'Neil becomes
        /// O''Neil. It is meant for values placed inside quoted SQL literals.
        /// </summary>
        internal static string EscapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }
        #endregion Methods
    }
}
