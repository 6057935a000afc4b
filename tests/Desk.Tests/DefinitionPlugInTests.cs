using System;
using System.Linq;
using ClosedXML.Excel;
using Desk.Buchungsimport.IPlugIn;
using Desk.Buchungsimport.PlugIn.Cdiscount;
using Desk.Buchungsimport.PlugIn.Klarna;
using Desk.Buchungsimport.PlugIn.Mollie;
using Desk.Buchungsimport.PlugIn.Saferpay;
using Sagede.OfficeLine.Engine;
using Xunit;
using LimangoPlugIn = Desk.Buchungsimport.PlugIn.Limango.Limango;
using MyToysPlugIn = Desk.Buchungsimport.PlugIn.myToys.Limango;

namespace Desk.Tests
{
    /// <summary>The plug-ins that read their report through an import definition, and Cdiscount.</summary>
    public class DefinitionPlugInTests
    {
        private readonly Mandant mandant = SageDb.Open();
        private static readonly string Definition = SageDb.Example("definition.json");

        private static IDeskPlugIn Create(string example) =>
            example == "limango" ? new LimangoPlugIn() : example == "mollie" ? new Mollie() : example == "mytoys" ? new MyToysPlugIn()
            : example == "klarna" ? new Klarna() : (IDeskPlugIn)new Saferpay();

        [Theory]
        [InlineData("limango", "D10000 1590", "41 521", "100 20")]
        [InlineData("mollie", "D10000 4970 1590", "41 521 521", "100 -2,5 20")]
        [InlineData("mytoys", "D10000 1590", "41 521", "119 23,8")]
        [InlineData("klarna", "D10000 4970 1590 1590", "41 521 521 521", "100 -2,5 20 -117,5")]
        [InlineData("saferpay", "D10000 4970 1590 4970", "41 521 521 521", "100 -1,9 20 -0,4")]
        public void ImportBooksPaymentFeeAndClearing(string example, string haben, string attribute, string betraege)
        {
            string file = SageDb.Archived(SageDb.Temp("report.csv", SageDb.Example(example, "report.csv")));
            var result = SageDb.ImportFile(Create(example), example, file, definition: Definition);

            Assert.Null(result.Exception);
            var rows = SageDb.Rows(result.StapelID);
            Assert.Equal(haben, string.Join(" ", rows.Select(r => r.KontoHaben)));
            Assert.Equal(attribute, string.Join(" ", rows.Select(r => r.Attribut)));
            Assert.Equal(betraege, string.Join(" ", rows.Select(r => r.Betrag.ToString("0.##"))));
            Assert.Equal("500001", rows[0].OPNummer);
            Assert.True(SageDb.MovedBesideArchived());
        }

        [Theory]
        [InlineData("limango", "1590 1590")]
        [InlineData("klarna", "D10000 4970 1590 1590")]
        public void BookingDateOptionNoKeepsTheImportDate(string example, string haben)
        {
            var changes = new Newtonsoft.Json.Linq.JObject { ["BuchungsdatumAuswahl"] = "nein", ["AbZeichen"] = "2" };
            var rows = SageDb.Rows(SageDb.Import(Create(example), example, "report.csv", changes: changes, definition: Definition).StapelID);

            Assert.Equal(haben, string.Join(" ", rows.Select(r => r.KontoHaben)));
            Assert.All(rows, r => Assert.Equal(new DateTime(2026, 3, 31), r.Buchungsdatum));
            Assert.All(rows, r => Assert.Equal(r.Betrag, r.BetragEW));
        }

        [Fact]
        public void FeeWithTaxWhereTheSettingsAskForIt()
        {
            var rows = SageDb.Rows(SageDb.Import(new Mollie(), "mollie", "report.csv", definition: Definition).StapelID);
            Assert.Equal(new[] { null, "VH", null }, rows.Select(r => r.Steuerart == "" ? null : r.Steuerart));
            Assert.Equal("9", rows[1].Steuercode);
        }

        [Theory]
        [InlineData("limango", "SachkontoKlaerung", "0815", "Sachkonto 0815 existiert nicht")]
        [InlineData("mollie", "culture", "", "Bitte Ländereinstellung engeben")]
        [InlineData("mytoys", "culture", "", "Bitte Ländereinstellung engeben")]
        [InlineData("klarna", "SachkontoGebuehr", "0815", "Sachkonto 0815 existiert nicht")]
        [InlineData("saferpay", "culture", "", "Bitte Ländereinstellung engeben")]
        public void SettingsErrorsStopBeforeAnythingIsStored(string example, string setting, string value, string message)
        {
            var result = SageDb.Import(Create(example), example, "report.csv", changes: new Newtonsoft.Json.Linq.JObject { [setting] = value }, definition: Definition);
            Assert.Equal(-1, result.StapelID);
            Assert.Contains(message, result.Info);
            Assert.Equal(0, SageDb.Stored(mandant));
        }

        [Fact]
        public void LimangoWithoutDefinitionIsNotSupported()
        {
            Assert.Throws<NotSupportedException>(() => SageDb.Import(new LimangoPlugIn(), "limango", "report.csv"));
        }

        private static string Workbook(params object[][] rows)
        {
            string file = SageDb.Temp("cdiscount.xlsx", "");
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Daten");
                sheet.Cell("A4").Value = "Kopf";
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        sheet.Cell(5 + r, 1 + c).Value = rows[r][c];
                workbook.SaveAs(file);
            }
            return file;
        }

        [Theory]
        [InlineData("de-DE", ",")]
        [InlineData("en-US", ".")]
        public void CdiscountBooksSaleFeesAndReturn(string culture, string komma)
        {
            string B(string betrag) => betrag.Replace(",", komma) + " €";
            //                          A    B   C   D                      E   F    G             H         I   J        K        L        M         N
            var result = SageDb.ImportFile(new Cdiscount(), "cdiscount", SageDb.Archived(Workbook(
                new object[] { "1", "", "", "302-1111111-1111111", "", "x", "15.03.2026", B("100,00"), "", B("-1,00"), B("-2,00"), B("-3,00"), B("-10,00"), B("-0,50") },
                new object[] { "2", "", "", "999", "", "x", "16.03.2026", B("20,00") })), new { culture });

            Assert.Null(result.Exception);
            Assert.True(SageDb.MovedBesideArchived());
            var rows = SageDb.Rows(result.StapelID);
            Assert.Equal("D10000 4970 4970 4970 D10000 4970 1590", string.Join(" ", rows.Select(r => r.KontoHaben)));
            Assert.Equal("100 -1 -2 -3 -10 -0,5 20", string.Join(" ", rows.Select(r => r.Betrag.ToString("0.##"))));
            Assert.Equal("41 521 521 521 41 521 521", string.Join(" ", rows.Select(r => r.Attribut)));
        }

        [Fact]
        public void CdiscountWorkbookWithoutDataStoresNothing()
        {
            var result = SageDb.ImportFile(new Cdiscount(), "cdiscount", Workbook());
            Assert.True(result.StapelID > 0);
            Assert.Equal(0, SageDb.Stored(mandant));
        }
    }
}
