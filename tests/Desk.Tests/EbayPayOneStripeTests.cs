using System.IO;
using System.Linq;
using Desk.Buchungsimport.IPlugIn;
using Desk.Buchungsimport.PlugIn.Ebay;
using Desk.Buchungsimport.PlugIn.PayOne;
using Desk.Buchungsimport.PlugIn.Stripe;
using Sagede.OfficeLine.Engine;
using Xunit;

namespace Desk.Tests
{
    public class EbayPayOneStripeTests
    {
        private readonly Mandant mandant = SageDb.Open();

        private static void AssertBookings(ParseImportFileResult result, string[] haben, int[] attribute, decimal[] betraege)
        {
            Assert.Null(result.Exception);
            var rows = SageDb.Rows(result.StapelID);
            Assert.Equal(haben, rows.Select(r => r.KontoHaben));
            Assert.Equal(attribute, rows.Select(r => r.Attribut));
            Assert.Equal(betraege, rows.Select(r => r.Betrag));
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(SageDb.LastFile), "Archiv", Path.GetFileName(SageDb.LastFile))));
        }

        private static readonly string[] EbayHaben = { "D10000", "4970", "4970", "4970", "4910", "1590" };
        private static readonly int[] EbayAttribute = { 41, 521, 521, 521, 521, 521 };
        private static readonly decimal[] EbayBetraege = { 100m, -0.35m, -11m, -1m, -5m, -80m };

        [Fact]
        public void EbayFixedLayout()
        {
            AssertBookings(SageDb.Import(new Ebay(), "ebay", "report.csv"), EbayHaben, EbayAttribute, EbayBetraege);
            Assert.False(File.Exists("reporttmp.csv"));
        }

        [Fact]
        public void EbayWithImportDefinition()
        {
            string definition = SageDb.Example("ebay", "definition.json");
            AssertBookings(SageDb.Import(new Ebay(), "ebay", "report.csv", definition: definition), EbayHaben, EbayAttribute, EbayBetraege);
        }

        [Fact]
        public void EbayOtherHeaderIsRefused()
        {
            string report = SageDb.Example("ebay", "report.csv").Replace("Typ;Bestellnummer", "Art;Bestellnummer");
            var result = SageDb.Import(new Ebay(), "ebay", "report.csv", report);
            Assert.Equal(-1, result.StapelID);
            Assert.StartsWith("Fehlerhaftes Dateiformat", result.Info);
            Assert.Equal(0, SageDb.Stored(mandant));
        }

        [Fact]
        public void PayOneProductAndPayoutFiles()
        {
            AssertBookings(SageDb.Import(new PayOne(), "payone", "products.csv"), new[] { "4970", "1590" }, new[] { 521, 521 }, new[] { -0.35m, -9.9m });
            Assert.Equal("9", SageDb.Rows(ClearingBasicSitzung())[0].Steuercode);
            string payoutFile = SageDb.Archived(SageDb.Temp("PAYONE_PAYOUT.csv", SageDb.Example("payone", "PAYONE_PAYOUT.csv")));
            AssertBookings(SageDb.ImportFile(new PayOne(), "payone", payoutFile, field: "VKWSWebZahlungTransID"),
                new[] { "D10000", "1590", "1590", "1590" }, new[] { 41, 521, 521, 521 }, new[] { 100m, -20m, -80m, 1m });
            Assert.True(SageDb.MovedBesideArchived());
            var payout = SageDb.Rows(ClearingBasicSitzung());
            Assert.Equal(1, payout[0].Adresse);
            Assert.True(string.IsNullOrEmpty(payout[1].OPNummer));
            Assert.Equal(0, payout[1].Adresse);
        }

        [Theory]
        [InlineData("date;aid;name\n15.03.2026;1;x\n", "Fehlerhaftes Dateiformat")]
        [InlineData("date;aid;product_name;event;single_price;external_ref;description\n15.11.2025;1;x;fee;-0,35;pay_4711;x\n", "Periode gesperrt")]
        public void PayOneProductFileIsRefused(string content, string message)
        {
            var result = SageDb.Import(new PayOne(), "payone", "products.csv", content);
            Assert.Equal(-1, result.StapelID);
            Assert.StartsWith(message, result.Info);
            Assert.Equal(0, SageDb.Stored(mandant));
            Assert.True(File.Exists(SageDb.LastFile));
        }

        [Fact]
        public void StripeChargeFeeAndUnmatched()
        {
            string report = SageDb.Example("stripe", "report.csv").Replace("\"100.00\"", "\"1,000.00\"").Replace("Bestellung 999-0000000-0000000", "Radar");
            AssertBookings(SageDb.ImportFile(new Zahlungsart(), "stripe", SageDb.Archived(SageDb.Temp("report.csv", report))),
                new[] { "D10000", "1360", "1360", "1590", "1360" }, new[] { 41, 521, 521, 521, 521 }, new[] { 1000m, 2.9m, -15m, 20m, 0.5m });
            Assert.True(SageDb.MovedBesideArchived());
            var rows = SageDb.Rows(ClearingBasicSitzung());
            Assert.Equal(new[] { "MUSTER", "Kundengebühr", "Allgemeine Gebühr", "Zahlungseingang", "Kundengebühr" }, rows.Select(r => r.Buchungstext));
            Assert.Equal("500001", rows[0].OPNummer);
        }

        [Theory]
        [InlineData("ebay", "report.csv", "SachkontoKlaerung")]
        [InlineData("payone", "products.csv", "SachkontoGebuehr")]
        [InlineData("stripe", "report.csv", "GebuehrenKonto")]
        public void UnknownAccountStopsTheImport(string example, string report, string setting)
        {
            IDeskPlugIn plugin = example == "ebay" ? new Ebay() : example == "payone" ? (IDeskPlugIn)new PayOne() : new Zahlungsart();
            var result = SageDb.Import(plugin, example, report, changes: new Newtonsoft.Json.Linq.JObject { [setting] = "0815" });
            Assert.Equal(-1, result.StapelID);
            Assert.Contains("Sachkonto 0815 existiert nicht", result.Info);
            Assert.Equal(0, SageDb.Stored(mandant));
        }

        private static int ClearingBasicSitzung() => Desk.Buchungsimport.ClearingBasic.ClearingBuchungsautomat.Sitzung;
    }
}
