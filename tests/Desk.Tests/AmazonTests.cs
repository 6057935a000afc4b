using System.Linq;
using Desk.Buchungsimport.PlugIn.Amazon;
using Sagede.OfficeLine.Engine;
using Xunit;

namespace Desk.Tests
{
    public class AmazonTests
    {
        private const string Header = "settlement-id\tposted-date\torder-id\tsku\ttransaction-type\tamount-type\tamount-description\tamount\tcurrency\n";
        private readonly Mandant mandant = SageDb.Open();

        private static string Line(string date, string order, string type, string amountType, string description, string amount) =>
            $"1\t{date}\t{order}\tSKU\t{type}\t{amountType}\t{description}\t{amount}\tEUR\n";

        [Fact]
        public void ImportBooksOrdersRefundsFeesAndClearing()
        {
            string report = Header
                + Line("15.03.2026", "302-1111111-1111111", "Order", "ItemPrice", "Principal", "100,00")
                + Line("16.03.2026", "302-1111111-1111111", "Refund", "ItemPrice", "Principal", "-10,00")
                + Line("16.03.2026", "302-1111111-1111111", "Order", "ItemFees", "Commission", "-15,00")
                + Line("16.03.2026", "302-1111111-1111111", "Chargeback Refund", "ItemPrice", "Principal", "-5,00")
                + Line("16.03.2026", "302-1111111-1111111", "Order", "ItemFees", "CSBAFee", "-1,00")
                + Line("16.03.2026", "111-2222222-3333333", "Order", "ItemPrice", "Principal", "12,34")
                + Line("17.03.2026", "", "Reserve", "x", "Current Reserve Amount", "-5,00")
                + Line("17.03.2026", "", "Mystery", "x", "y", "7,50");
            var result = SageDb.ImportFile(new Amazon(), "amazon", SageDb.Archived(SageDb.Temp("report.txt", report)), new { CSBA = "4910" });

            Assert.Null(result.Exception);
            var rows = SageDb.Rows(result.StapelID);
            Assert.Equal(new[] { "D10000", "D10000", "4970", "D10000", "4910", "1590", "1590" }, rows.Select(r => r.KontoHaben));
            Assert.Equal(new[] { 41, 41, 295433, 41, 295433, 521, 521 }, rows.Select(r => r.Attribut));
            Assert.Equal(new[] { "Zahlungseingang", "Rückerstattung", "Commission", "Rückerstattung", "CSBAFee", "Zahlungseingang", "Unbekannte Satzart" }, rows.Select(r => r.Buchungstext));
            Assert.Equal(new[] { 100m, -10m, -15m, -5m, -1m, 12.34m, 7.5m }, rows.Select(r => r.Betrag));
            Assert.Equal("500001", rows[0].OPNummer);
            Assert.Equal(1, rows[0].Adresse);
            Assert.True(string.IsNullOrEmpty(rows[5].OPNummer));
            Assert.Equal(0, rows[5].Adresse);
            Assert.Equal(1, rows[0].KontoHabenTyp);
            Assert.Equal("9", rows[2].Steuercode);
            Assert.Equal("VH", rows[2].Steuerart);
            Assert.True(SageDb.MovedBesideArchived());
        }

        [Fact]
        public void UnmatchedOrderOrOtherCurrencyGoesToClearing()
        {
            mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery("UPDATE KHKBuchungserfassung SET Buchungswaehrung = 'USD'");
            var result = SageDb.Import(new Amazon(), "amazon", "report.txt", Header
                + Line("15.03.2026", "302-1111111-1111111", "Order", "ItemPrice", "Principal", "100,00")
                + Line("16.03.2026", "999", "Order", "ItemPrice", "Principal", "20,00"), new { GebuehrMitSteuerBuchen = "nein" });

            var rows = SageDb.Rows(result.StapelID);
            Assert.Equal(new[] { "1590", "1590" }, rows.Select(r => r.KontoHaben));
            Assert.Equal(new[] { 521, 521 }, rows.Select(r => r.Attribut));
            Assert.Equal("WKZ DIF D10000 Zahlungseingang", rows[0].Buchungstext);
        }

        [Fact]
        public void LockedFirstDateStopsTheImport()
        {
            var result = SageDb.Import(new Amazon(), "amazon", "report.txt", Header
                + Line("15.11.2025", "1", "Order", "ItemPrice", "Principal", "1,00")
                + Line("15.03.2026", "2", "Order", "ItemPrice", "Principal", "2,00"));

            Assert.Equal(-1, result.StapelID);
            Assert.Equal("Periode gesperrt", result.Info);
            Assert.Equal(0, SageDb.Stored(mandant));
        }

        [Theory]
        [InlineData("Klaerungskonto", "0815", "Sachkonto 0815 existiert nicht")]
        [InlineData("culture", "", "Bitte Ländereinstellung engeben")]
        [InlineData("GebuehrMitSteuerBuchen", "vielleicht", "ja oder nein")]
        public void SettingsErrorsStopBeforeAnythingIsStored(string setting, string value, string message)
        {
            var changes = new Newtonsoft.Json.Linq.JObject { [setting] = value };
            var result = SageDb.Import(new Amazon(), "amazon", "report.txt", Header + Line("15.03.2026", "1", "Order", "ItemPrice", "Principal", "1,00"), changes);

            Assert.Equal(-1, result.StapelID);
            Assert.Contains(message, result.Info);
            Assert.Equal(0, SageDb.Stored(mandant));
        }
    }
}
