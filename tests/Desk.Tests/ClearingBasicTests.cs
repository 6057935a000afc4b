using System;
using System.Collections.Generic;
using System.Linq;
using Desk.Buchungsimport;
using Desk.Buchungsimport.ClearingBasic;
using Desk.Buchungsimport.ClearingBasic.Models;
using Desk.Buchungsimport.ClearingBasic.Transformatoren;
using Desk.Buchungsimport.ClearingBasic.Validators;
using Sagede.OfficeLine.Engine;
using Xunit;

namespace Desk.Tests
{
    public class ClearingBasicTests
    {
        private readonly Mandant mandant = SageDb.Open();

        private static BuchungsTransferObject Buchung(string soll, string haben, decimal betrag, string wkz = "EUR", short habenTyp = 3) =>
            new BuchungsTransferObject
            {
                KontoSoll = soll, KontoSollTyp = 3, KontoHaben = haben, KontoHabenTyp = habenTyp, Betrag = betrag, BetragEW = betrag, WKZ = wkz,
                Periode = 202603, Belegdatum = new DateTime(2026, 3, 15), Buchungsdatum = new DateTime(2026, 3, 31),
                Belegnummer = "B1", Buchungstext = "Zahlungseingang", Buchungsmemo = "memo", Attribut = 41, SitzungsName = "Test"
            };

        [Fact]
        public void SaveAndLoadBookingsOfASession()
        {
            ClearingBuchungsautomat.Init("Kopf", "report.txt", "Amazon", "Test");
            int sitzung = ClearingBuchungsautomat.Sitzung;
            var first = Buchung("1360", "D10000", 12.5m, habenTyp: 1);
            ClearingBuchungsautomat.save(first, "roh;zeile");
            ClearingBuchungsautomat.save2(Buchung("1360", "1590", -3m), new ClearingBaseObject());

            var loaded = ClearingBuchungsautomat.LoadeBuchungenBySitzungsID(sitzung);
            Assert.Equal(2, loaded.Count);
            Assert.Equal(new[] { 12.5m, -3m }, loaded.Select(b => b.Betrag));
            Assert.Equal("D10000", loaded[0].KontoHaben);
            Assert.Equal(1, loaded[0].KontoHabenTyp);
            Assert.Equal(new DateTime(2026, 3, 15), loaded[0].Belegdatum);
            Assert.Equal("Test", loaded[0].SitzungsName);
            var one = ClearingBuchungsautomat.LoadBuchungsautomat(loaded[1].ID);
            Assert.Equal("1590", one.KontoHaben);
            Assert.Equal("roh;zeile", mandant.MainDevice.ConnectionAdoNet.Lookup.GetString("Zeile", "BRAVOVELClearing", "ReferenzID = @p0", loaded[0].ID));
            Assert.Null(ClearingBuchungsautomat.LoadBuchungsautomat(9999));
        }

        [Fact]
        public void PostSessionWritesTanAndKeepsErrors()
        {
            ClearingBuchungsautomat.Init("", "f", "Test", "Test");
            int sitzung = ClearingBuchungsautomat.Sitzung;
            ClearingBuchungsautomat.save(Buchung("1360", "D10000", 119m, habenTyp: 1), "");
            ClearingBuchungsautomat.save(Buchung("1360", "1590", 10m, "CHF"), "");
            ClearingBuchungsautomat.save(Buchung("1360", "9999", 5m), "");
            var flagged = Buchung("1360", "1590", 7m);
            flagged.errorCode = "100";
            flagged.error = "Beleg nicht in Fibu übergeben";
            ClearingBuchungsautomat.save(flagged, "");

            Assert.True(ClearingBuchungsautomat.BucheBuchungen(ClearingBuchungsautomat.LoadeBuchungenBySitzungsID(sitzung)));

            var left = ClearingBuchungsautomat.LoadeBuchungenBySitzungsID(sitzung);
            Assert.Equal(new[] { 10m, 5m, 7m }, left.Select(b => b.Betrag));
            Assert.Equal("Währung CHF ist nicht angelegt", left[0].error);
            Assert.Contains("9999", left[1].error);
            Assert.Equal("Beleg nicht in Fibu übergeben", left[2].error);
            Assert.Equal(1, SageDb.Stored(mandant, "Tan > 0"));
            Assert.Equal("119", mandant.MainDevice.Lookup.GetString("Betrag", "KHKBuchungsjournal", "KtoHaben = 'D10000'"));
        }

        [Fact]
        public void PostByIdAndBySession()
        {
            ClearingBuchungsautomat.Init("", "f", "Test", "Test");
            int sitzung = ClearingBuchungsautomat.Sitzung;
            var taxed = Buchung("1360", "1590", 119m);
            taxed.Steuerart = "VH";
            taxed.Steuercode = "9";
            ClearingBuchungsautomat.save(taxed, "");
            ClearingBuchungsautomat.save(Buchung("1360", "4970", 2m), "");
            var ids = ClearingBuchungsautomat.LoadeBuchungenBySitzungsID(sitzung).Select(b => b.ID).ToList();

            Assert.True(ClearingBuchungsautomat.BucheId(ids[0]) > 0);
            Assert.Equal("19", mandant.MainDevice.Lookup.GetString("Steuerbetrag", "KHKBuchungsjournal", "Steuercode = 9"));
            Assert.Equal(0, ClearingBuchungsautomat.BucheId(ids[0]));
            Assert.Equal(0, ClearingBuchungsautomat.BucheSitzung(sitzung));
            Assert.Empty(ClearingBuchungsautomat.LoadeBuchungenBySitzungsID(sitzung));
            Assert.Equal(2, mandant.MainDevice.Lookup.GetInt16("COUNT(*)", "KHKBuchungsjournal", "1 = 1"));
        }

        [Fact]
        public void DeleteSessionKeepsPostedRows()
        {
            ClearingBuchungsautomat.Init("", "f", "Test", "Test");
            int sitzung = ClearingBuchungsautomat.Sitzung;
            ClearingBuchungsautomat.save(Buchung("1360", "1590", 1m), "zeile");
            ClearingBuchungsautomat.save(Buchung("1360", "4970", 2m), "zeile");
            ClearingBuchungsautomat.BucheId(ClearingBuchungsautomat.LoadeBuchungenBySitzungsID(sitzung)[0].ID);

            ClearingBuchungsautomat.LoescheSitzungBySitzungsID(sitzung);

            Assert.Equal(1, SageDb.Stored(mandant, "Sitzung = @p0", sitzung));
            Assert.Equal(1, SageDb.Stored(mandant, "Sitzung = @p0 AND Tan > 0", sitzung));
            Assert.Null(mandant.MainDevice.Lookup.GetString("Sitzung", "BRAVOVELClearingSitzungen", "Sitzung = @p0", sitzung));
            Assert.Null(mandant.MainDevice.Lookup.GetString("Zeile", "BRAVOVELClearing", "Sitzung = @p0", sitzung));
        }

        [Fact]
        public void ImportDefinitionIsStoredPerPlugIn()
        {
            var tools = new BasicTools(mandant);
            Assert.Null(tools.GetImportFileDefinition("Mollie"));
            tools.SetImportFileDefinition("Mollie", "{\"Delimiter\":\";\"}");
            tools.SetImportFileDefinition("Mollie", "{\"Delimiter\":\",\"}");
            tools.SetImportFileDefinition("Klarna", "{}");
            Assert.Equal("{\"Delimiter\":\",\"}", tools.GetImportFileDefinition("Mollie"));
        }

        [Fact]
        public void CheckPerioden()
        {
            string error;
            Assert.False(BasicTools.checkPerioden(new List<string>(), out error));
            Assert.Equal("Keine Perioden gefunden!", error);
            Assert.False(BasicTools.checkPerioden(new List<string> { "15.03.2026", "10.10.2025" }, out error));
            Assert.Equal("Periode existiert nicht", error);
            Assert.False(BasicTools.checkPerioden(new List<string> { "11/20/2025" }, out error));
            Assert.Equal("Periode gesperrt", error);
            Assert.False(BasicTools.checkPerioden(new List<string> { "03/15/2026", "01.12.2025" }, out error));
            Assert.Equal("Periode Geschäftsjahresübergreifend", error);
            Assert.True(BasicTools.checkPerioden(new List<string> { "03/15/2026", "01.12.2026" }, out error));
            Assert.Equal("", error);
        }

        [Fact]
        public void ValidatorsOfSettings()
        {
            string error;
            Assert.True(SachkontenValidator.exists(new List<string> { "1360", "1590" }, out error));
            Assert.False(SachkontenValidator.exists(new List<string> { "1360", "0815", "0'1" }, out error));
            Assert.Equal("Sachkonto 0815 existiert nicht" + Environment.NewLine + "Sachkonto 0'1 existiert nicht" + Environment.NewLine, error);

            Assert.False(SteuerValidator.validate("", "9", out error));
            Assert.False(SteuerValidator.validate("vielleicht", "9", out error));
            Assert.Contains("ja oder nein", error);
            Assert.False(SteuerValidator.validate("Ja", "", out error));
            Assert.True(SteuerValidator.validate("NEIN", "", out error));
            Assert.True(SteuerValidator.validate("ja", "9", out error));
        }

        [Fact]
        public void FindInvoiceAndItsOpenItem()
        {
            var byOrder = BasicTools.GetBelIDByOrderID("302-1111111-1111111", "WSBestellNr");
            Assert.Equal(1, byOrder.BelID);
            Assert.Equal("D10000", byOrder.Rechnungsempfaenger);
            Assert.Equal("500001", byOrder.BelegnummerFormatiert);
            Assert.Null(byOrder.errorCode);
            Assert.True(BuchungValidator.checkWKZ(byOrder));
            Assert.Equal(1, BasicTools.GetBelIDByOrderID("pay_4711", "VKWSWebZahlungTransID").BelID);
            Assert.Equal(500001, BasicTools.GetBelIDByOrderID("erika@example.org", "Email-Adresse").Belegnummer);
            Assert.Equal(0, BasicTools.GetBelIDByOrderID("x' OR '1'='1", "WSBestellNr").BelID);

            Assert.Equal(69m, BasicTools.GetOPBetrag(77));
            Assert.Equal(0m, BasicTools.GetOPBetrag(78));
            Assert.Equal("500001", BasicTools.GetOPNummer(77));
            Assert.Equal("", BasicTools.GetOPNummer(78));

            mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery("UPDATE KHKBuchungserfassung SET Buchungswaehrung = 'USD'");
            Assert.False(BuchungValidator.checkWKZ(byOrder));
            mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery("UPDATE KHKVKBelege SET FibuTan = 0");
            var notPosted = BasicTools.GetBelIDByOrderID("302-1111111-1111111", "WSBestellNr");
            Assert.Equal("102", notPosted.errorCode);
            Assert.True(BuchungValidator.checkWKZ(notPosted));

            // The lookups leave no reader open that would lock the database for another connection.
            BasicTools.GetOPNummer(77);
            BasicTools.GetWKZBuchungserfassung(77);
            BasicTools.GetBelIDByOrderID("302-1111111-1111111", "WSBestellNr");
            var other = new Mandant(mandant.MainDevice.Lookup.GetString("file", "pragma_database_list", "name = 'main'"), 1);
            other.MainDevice.ConnectionAdoNet.ExecuteNonQuery("UPDATE KHKOPHauptsatz SET SZahlung = 60");
            Assert.Equal(59m, BasicTools.GetOPBetrag(77));
        }

        [Fact]
        public void TransformReadsConfiguredColumns()
        {
            var config = new ImportFileConfig { TransactionID = 0, TransactionID2 = -1, OrderNumber = 1, TransactionDate = 2, TypeString1 = 3, TypeString2 = -1,
                Amount = 4, Amount1 = -1, Amount2 = -1, Amount3 = -1, Amount4 = -1, Amount5 = -1, User = -1, Description = -1, Currencycode = 5 };
            var row = new List<string> { "tr_1", "A-1", "03/15/2026", "payment", "1.234,50", "EUR" };

            var de = new TransformToBaseObject().Transform(row, config);
            Assert.Equal(1234.50m, de.Amount);
            Assert.Equal(new DateTime(2026, 3, 15), de.TransactionDate);
            Assert.Equal("", de.TransactionID2);
            Assert.Equal("EUR", de.CurrencyCode);
            Assert.Equal("tr_1, A-1, 03/15/2026, payment, 1.234,50, EUR", de.Context);

            row[4] = "12.5";
            Assert.Equal(12.5m, new TransformToBaseObject().Transform(row, config, "en").Amount);
            row[4] = "1,234.50";
            Assert.Equal(1234.50m, new TransformToBaseObject().Transform(row, config, "en").Amount);
            row[4] = "abc";
            Assert.Equal(0m, new TransformToBaseObject().Transform(row, config, "en").Amount);
        }

        [Fact]
        public void CsvManagerParsesQuotedFields()
        {
            string file = SageDb.Temp("a.csv", "kopf;zeile\r\n1;\"a;b\"\r\n\r\n2;\"sagt \"\"hallo\"\"\nweiter\"\n3;");
            using (var csv = new Desk.CSVManager.CSVManager(file, ';', 1))
            {
                var rows = csv.Parse();
                Assert.Equal(3, rows.Count);
                Assert.Equal(new[] { "1", "a;b" }, rows[0]);
                Assert.Equal("sagt \"hallo\"\nweiter", rows[1][1]);
                Assert.Equal(new[] { "3", "" }, rows[2]);
                Assert.True(csv.CheckLength(rows));
                rows[2].Add("x");
                Assert.False(csv.CheckLength(rows));
            }
        }
    }
}
