// Stand-in for the Sage 100 host (Sagede.OfficeLine.Engine): not the real product. Only the types
// and members that the project calls, over the SQLite database of Data.cs. Sage's own tables are
// created here (see Schema) with the columns that the project's SQL uses.
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Shared;

namespace Sagede.OfficeLine.Engine
{
    /// <summary>A period number: year * 100 + month.</summary>
    public enum PeriodenWert { }

    public class AccountingYearInfo
    {
        public int Jahr;
    }

    public class Benutzer
    {
        public string Name { get; set; } = Environment.UserName;
    }

    public class Mandant
    {
        public const string Schema = @"
CREATE TABLE IF NOT EXISTS KHKTans (Mandant SMALLINT, Tabelle VARCHAR(64), Tan INTEGER, PRIMARY KEY (Mandant, Tabelle));
CREATE TABLE IF NOT EXISTS KHKPerioden (Mandant SMALLINT, Periode INTEGER, Gesperrt SMALLINT DEFAULT 0, PRIMARY KEY (Mandant, Periode));
CREATE TABLE IF NOT EXISTS KHKWaehrungen (Mandant SMALLINT, Wkz VARCHAR(3), Eigenwaehrung SMALLINT DEFAULT 0, PRIMARY KEY (Mandant, Wkz));
CREATE TABLE IF NOT EXISTS KHKWaehrungskurse (Mandant SMALLINT, Wkz VARCHAR(3), Periode INTEGER, Kurs DECIMAL(18,6));
CREATE TABLE IF NOT EXISTS KHKSachkonten (Mandant SMALLINT, SaKto VARCHAR(20), Bezeichnung VARCHAR(50), Kontenart VARCHAR(2), Kostenstelle VARCHAR(20));
CREATE TABLE IF NOT EXISTS KHKSteuertabelle (Steuercode SMALLINT, Steuersatz DECIMAL(18,2), Steuerberechnung SMALLINT DEFAULT 0);
CREATE TABLE IF NOT EXISTS KHKAdressen (Mandant SMALLINT, Adresse INTEGER, Name1 VARCHAR(50), EMail VARCHAR(100));
CREATE TABLE IF NOT EXISTS KHKKontokorrent (Mandant SMALLINT, Kto VARCHAR(20), KtoArt VARCHAR(1), Adresse INTEGER);
CREATE TABLE IF NOT EXISTS KHKVKBelegarten (Kennzeichen VARCHAR(3), Nummernkreis VARCHAR(3));
CREATE TABLE IF NOT EXISTS KHKVKVorgaenge (Mandant SMALLINT, VorID INTEGER, WSBestellNr VARCHAR(50), WSBestellNrProduktportal VARCHAR(50), WSWebZahlungTransID VARCHAR(50));
CREATE TABLE IF NOT EXISTS KHKVKBelege (Mandant SMALLINT, BelID INTEGER, VorID INTEGER, Belegkennzeichen VARCHAR(3), Belegnummer INTEGER, Belegjahr SMALLINT,
  Rechnungsempfaenger VARCHAR(20), A0AdressNr INTEGER, A0Matchcode VARCHAR(50), FibuTan INTEGER, WKz VARCHAR(3));
CREATE TABLE IF NOT EXISTS KHKBuchungserfassung (Mandant SMALLINT, Tan INTEGER, Buchungswaehrung VARCHAR(3));
CREATE TABLE IF NOT EXISTS KHKBuchungserfassungOP (Mandant SMALLINT, Tan INTEGER, OpNr VARCHAR(20));
CREATE TABLE IF NOT EXISTS KHKOPHauptsatz (Mandant SMALLINT, Tan INTEGER, OpNr VARCHAR(20), SRechnung DECIMAL(18,2), SZahlung DECIMAL(18,2));
CREATE TABLE IF NOT EXISTS KHKBuchungsjournal (Mandant SMALLINT, Tan INTEGER, Sitzung INTEGER, Periode INTEGER, BuchungsDatum DATETIME, BelegDatum DATETIME,
  Belegnummer VARCHAR(20), KtoSoll VARCHAR(20), KtoSollTyp SMALLINT, KtoHaben VARCHAR(20), KtoHabenTyp SMALLINT, Betrag DECIMAL(18,2), Wkz VARCHAR(3),
  BetragEW DECIMAL(18,2), Steuercode SMALLINT, Steuerbetrag DECIMAL(18,2), Buchungstext VARCHAR(60), Buchungsmemo VARCHAR(255), OpNr VARCHAR(20), Adresse INTEGER, Attribut INTEGER);
CREATE TABLE IF NOT EXISTS KHKSitzungen (Mandant SMALLINT, Sitzung INTEGER, Periode INTEGER, Bezeichnung VARCHAR(50), Datum DATETIME);";

        /// <summary>Opens (and creates when new) the database file and Sage's tables.</summary>
        public Mandant(string databaseFile, short id)
        {
            var connection = new SqliteConnection("Data Source=" + databaseFile);
            connection.Open();
            Id = id;
            MainDevice = new Device(connection);
            MainDevice.ConnectionAdoNet.ExecuteNonQuery(Schema);
            PeriodenManager = new PeriodenManager(this);
            KontenManager = new KontenManager(this);
            WaehrungsManager = new WaehrungsManager(this);
        }

        public short Id { get; }
        public Benutzer Benutzer { get; } = new Benutzer();
        public Device MainDevice { get; }
        public PeriodenManager PeriodenManager { get; }
        public KontenManager KontenManager { get; }
        public WaehrungsManager WaehrungsManager { get; }
        public ApplicationStateInfo ApplicationStateInfo { get; } = new ApplicationStateInfo();

        /// <summary>Draws the next number of a table's counter.</summary>
        public int GetTan(string table)
        {
            var db = MainDevice.ConnectionAdoNet;
            db.ExecuteNonQuery("INSERT OR IGNORE INTO KHKTans (Mandant, Tabelle, Tan) VALUES (@p0, @p1, 0)", Id, table);
            db.ExecuteNonQuery("UPDATE KHKTans SET Tan = Tan + 1 WHERE Mandant = @p0 AND Tabelle = @p1", Id, table);
            using (var reader = db.ExecuteReader("SELECT Tan FROM KHKTans WHERE Mandant = @p0 AND Tabelle = @p1", Id, table))
                return reader.Read() ? reader.GetInt32("Tan") : 0;
        }
    }

    public class Perioden
    {
        private readonly Mandant mandant;

        public Perioden(Mandant mandant)
        {
            this.mandant = mandant;
        }

        public PeriodenWert Date2Periode(DateTime datum) => (PeriodenWert)(datum.Year * 100 + datum.Month);
        public DateTime Periode2Date(int periode) => new DateTime(periode / 100, periode % 100, 1);
        public AccountingYearInfo GetAccountingYearInfo(DateTime datum) => new AccountingYearInfo { Jahr = datum.Year };

        public bool PeriodeExist(DateTime datum) =>
            mandant.MainDevice.Lookup.GetString("Periode", "KHKPerioden", "Mandant = @p0 AND Periode = @p1", mandant.Id, (int)Date2Periode(datum)) != null;

        public bool IsPeriodeLocked(int periode) =>
            mandant.MainDevice.Lookup.GetInt16("Gesperrt", "KHKPerioden", "Mandant = @p0 AND Periode = @p1", mandant.Id, periode) != 0;
    }

    public class PeriodenManager
    {
        public PeriodenManager(Mandant mandant)
        {
            Perioden = new Perioden(mandant);
        }

        public Perioden Perioden { get; }

        public PeriodenWert PeriodeCurrent(DateTime datum, int jahr) => Perioden.Date2Periode(datum);
    }

    public class Konto
    {
        public string Kontonummer { get; set; }
        public short Kontotyp { get; set; }
        public bool TeilnahmeKostenrechnung { get; set; }
    }

    public class KontenManager
    {
        private readonly Mandant mandant;

        public KontenManager(Mandant mandant)
        {
            this.mandant = mandant;
        }

        /// <summary>Type 3 is a ledger account, any other type a customer or supplier account.</summary>
        public Konto GetKonto(string kontonummer, short typ) => new Konto { Kontonummer = kontonummer, Kontotyp = typ };

        public bool Exists(Konto konto) => konto?.Kontonummer != null && (konto.Kontotyp == 3
            ? mandant.MainDevice.Lookup.GetString("SaKto", "KHKSachkonten", "Mandant = @p0 AND SaKto = @p1", mandant.Id, konto.Kontonummer)
            : mandant.MainDevice.Lookup.GetString("Kto", "KHKKontokorrent", "Mandant = @p0 AND Kto = @p1", mandant.Id, konto.Kontonummer)) != null;
    }

    public class Waehrung
    {
        private readonly Mandant mandant;

        public Waehrung(Mandant mandant, string wkz)
        {
            this.mandant = mandant;
            Wkz = wkz;
        }

        public string Wkz { get; }

        /// <summary>Units of this currency for one unit of the home currency; 0 when none is kept.</summary>
        public decimal GetRate(short mandantId, int periode) =>
            mandant.MainDevice.Lookup.GetDecimal("Kurs", "KHKWaehrungskurse", "Mandant = @p0 AND Wkz = @p1 AND Periode = @p2", mandantId, Wkz, periode);
    }

    public class Waehrungen
    {
        private readonly Mandant mandant;

        public Waehrungen(Mandant mandant)
        {
            this.mandant = mandant;
        }

        public bool Contains(string wkz) =>
            wkz != null && mandant.MainDevice.Lookup.GetString("Wkz", "KHKWaehrungen", "Mandant = @p0 AND Wkz = @p1", mandant.Id, wkz) != null;
    }

    public class WaehrungsManager
    {
        private readonly Mandant mandant;

        public WaehrungsManager(Mandant mandant)
        {
            this.mandant = mandant;
            Waehrungen = new Waehrungen(mandant);
        }

        public Waehrungen Waehrungen { get; }

        public bool IsFremdwaehrung(string wkz, int periode) =>
            mandant.MainDevice.Lookup.GetInt16("Eigenwaehrung", "KHKWaehrungen", "Mandant = @p0 AND Wkz = @p1", mandant.Id, wkz) == 0;

        public Waehrung GetWaehrung(string wkz) => new Waehrung(mandant, wkz);

        public decimal ConvertToEigenwaehrung(decimal betrag, Waehrung waehrung, double rate, int periode) =>
            decimal.Round(betrag / (decimal)rate, 2);
    }

    /// <summary>A posting session of the journal.</summary>
    public class Sitzung
    {
        private readonly Mandant mandant;

        public Sitzung(Mandant mandant)
        {
            this.mandant = mandant;
        }

        public int GetNewHandle(int periode, string bezeichnung, DateTime datum, short art, short herkunft)
        {
            int handle = mandant.GetTan("KHKSitzungen");
            mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery("INSERT INTO KHKSitzungen (Mandant, Sitzung, Periode, Bezeichnung, Datum) VALUES (@p0, @p1, @p2, @p3, @p4)",
                mandant.Id, handle, periode, bezeichnung, datum.ToString("yyyy-MM-dd HH:mm:ss"));
            return handle;
        }
    }
}
