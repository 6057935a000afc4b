// Stand-in for the Sage 100 posting API (Sagede.OfficeLine.Rewe.Buchungsautomat): not the real
// product. Transaktion.Update checks accounts and period, writes one journal row and returns its
// new Tan; what fails goes to Mandant.ApplicationStateInfo.Errors and Update returns 0.
using System;
using System.Collections.Generic;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Shared;

namespace Sagede.OfficeLine.Rewe.Buchungsautomat
{
    public class Zahlungskondition
    {
        public string Inkassoart { get; set; }
    }

    public class OPPosition
    {
        public decimal Betrag { get; set; }
        public string OPNummer { get; set; }
        public Zahlungskondition Zahlungskondition { get; } = new Zahlungskondition();
        public DateTime Faelligkeit { get; set; }
        public DateTime OPDatum { get; set; }
    }

    public class Kostenbuchung
    {
        public decimal Betrag { get; set; }
        public decimal BetragEW { get; set; }
        public string KostenstellenNummer { get; set; }
    }

    public class Positionen<T> : List<T> where T : new()
    {
        public new T Add()
        {
            var item = new T();
            base.Add(item);
            return item;
        }
    }

    public class Buchung
    {
        public int SitzungsHandle { get; set; }
        public short Status { get; set; }
        public short Journal { get; set; }
        public int Periode { get; set; }
        public DateTime BuchungsDatum { get; set; }
        public DateTime BelegDatum { get; set; }
        public string Wkz { get; set; }
        public decimal BuchungsBetrag { get; set; }
        public decimal BuchungsBetragEur { get; set; }
        public decimal BuchungsBetragEW { get; set; }
        public string SteuerArt { get; set; }
        public short SteuerCode { get; set; }
        public short SteuerBerechnung { get; set; }
        public decimal SteuerSatz { get; set; }
        public decimal SteuerBetrag { get; set; }
        public Konto KontoSoll { get; set; }
        public Konto KontoHaben { get; set; }
        public string BuchungsText { get; set; }
        public string BuchungsMemo { get; set; }
        public string BelegNummer { get; set; }
        public int AdressHandle { get; set; }
        public int Attribut { get; set; }
        public Positionen<Kostenbuchung> KostenBuchungenHaben { get; } = new Positionen<Kostenbuchung>();
        public Positionen<OPPosition> OPPositionen { get; } = new Positionen<OPPosition>();
    }

    public class Transaktion
    {
        private readonly Mandant mandant;

        public Transaktion(Mandant mandant)
        {
            this.mandant = mandant;
        }

        public Buchung Buchung { get; private set; }

        public void AddNew()
        {
            Buchung = new Buchung();
        }

        public int Update(bool commit)
        {
            var errors = mandant.ApplicationStateInfo.Errors;
            errors.Clear();
            var b = Buchung;
            foreach (var konto in new[] { b.KontoSoll, b.KontoHaben })
                if (!mandant.KontenManager.Exists(konto))
                    errors.Add(new ApplicationStateInfoItem("Konto " + konto?.Kontonummer + " existiert nicht"));
            var perioden = mandant.PeriodenManager.Perioden;
            if (!perioden.PeriodeExist(perioden.Periode2Date(b.Periode)))
                errors.Add(new ApplicationStateInfoItem("Periode " + b.Periode + " existiert nicht"));
            else if (perioden.IsPeriodeLocked(b.Periode))
                errors.Add(new ApplicationStateInfoItem("Periode " + b.Periode + " ist gesperrt"));
            if (errors.Count > 0 || !commit)
                return 0;

            int tan = mandant.GetTan("KHKBuchungsjournal");
            mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(@"INSERT INTO KHKBuchungsjournal (Mandant, Tan, Sitzung, Periode, BuchungsDatum, BelegDatum, Belegnummer,
                KtoSoll, KtoSollTyp, KtoHaben, KtoHabenTyp, Betrag, Wkz, BetragEW, Steuercode, Steuerbetrag, Buchungstext, Buchungsmemo, OpNr, Adresse, Attribut)
                VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19, @p20)",
                mandant.Id, tan, b.SitzungsHandle, b.Periode, b.BuchungsDatum.ToString("yyyy-MM-dd HH:mm:ss"), b.BelegDatum.ToString("yyyy-MM-dd HH:mm:ss"), b.BelegNummer,
                b.KontoSoll.Kontonummer, b.KontoSoll.Kontotyp, b.KontoHaben.Kontonummer, b.KontoHaben.Kontotyp, b.BuchungsBetrag, b.Wkz, b.BuchungsBetragEW,
                b.SteuerCode, b.SteuerBetrag, b.BuchungsText, b.BuchungsMemo, b.OPPositionen.Count > 0 ? b.OPPositionen[0].OPNummer : null, b.AdressHandle, b.Attribut);
            return tan;
        }
    }
}

namespace Sagede.OfficeLine.Shared
{
    public class ApplicationStateInfoItem
    {
        public ApplicationStateInfoItem(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public class ApplicationStateInfo
    {
        public List<ApplicationStateInfoItem> Errors { get; } = new List<ApplicationStateInfoItem>();
    }
}
