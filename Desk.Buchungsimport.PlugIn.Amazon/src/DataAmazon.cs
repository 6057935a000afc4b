using LINQtoCSV;

namespace Desk.Buchungsimport.Tools.csv
{
    /// <summary>
    /// One line of the tab-separated settlement report, bound by the report's column headers.
    /// Every field is a string; amounts and dates are converted where the bookings are made.
    /// </summary>
    public class DataAmazon
    {
        [CsvColumn(Name = "posted-date")]
        public string posteddate { get; set; }

        [CsvColumn(Name = "order-id")]
        public string orderid { get; set; }

        [CsvColumn(Name = "sku")]
        public string sku { get; set; }

        [CsvColumn(Name = "transaction-type")]
        public string transactiontype { get; set; }

        [CsvColumn(Name = "amount-type")]
        public string amounttype { get; set; }

        [CsvColumn(Name = "amount-description")]
        public string amountdescription { get; set; }

        [CsvColumn(Name = "amount")]
        public string amount { get; set; }

        [CsvColumn(Name = "currency")]
        public string currency { get; set; }
    }

    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
