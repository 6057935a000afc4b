/*
 * Row types that LINQtoCSV fills from Stripe CSV exports: each property is bound to a column
 * header through CsvColumn, and every value stays a raw string. Zahlungsart reads files into
 * DataStripe and parses amounts and dates itself, with the configured culture, so no conversion
 * happens here.
 */
using System;

using LINQtoCSV;


/// <summary>
/// Maps a different header layout from DataStripe, with texts such as "Type", "Created (UTC)" and
/// metadata columns; like DataStripe it keeps all values as strings.
/// </summary>
class DataStripeKurz
{
    [LINQtoCSV.CsvColumn(Name = "id")]
    public string id { get; set; }

    [LINQtoCSV.CsvColumn(Name = "Type")]
    public string type { get; set; }

    [LINQtoCSV.CsvColumn(Name = "source")]
    public string source { get; set; }

    [LINQtoCSV.CsvColumn(Name = "amount")]
    public string aamount { get; set; }

    [LINQtoCSV.CsvColumn(Name = "fee")]
    public string fee { get; set; }

    [LINQtoCSV.CsvColumn(Name = "net")]
    public string net { get; set; }

    [LINQtoCSV.CsvColumn(Name = "Currency")]
    public string Currency { get; set; }

    [LINQtoCSV.CsvColumn(Name = "Created (UTC)")]
    public string CreatedUTC { get; set; }

    [LINQtoCSV.CsvColumn(Name = "Available On (UTC)")]
    public string AvailableOnUTC { get; set; }

    [LINQtoCSV.CsvColumn(Name = "reason (metadata)")]
    public string reasonmetadata { get; set; }

    [LINQtoCSV.CsvColumn(Name = "customer_name (metadata)")]
    public string customer_name_metadata { get; set; }

    [LINQtoCSV.CsvColumn(Name = "customer_email (metadata)")]
    public string customer_email_metadata { get; set; }

    [LINQtoCSV.CsvColumn(Name = "order_id (metadata)")]
    public string order_id_metadata { get; set; }

    [LINQtoCSV.CsvColumn(Name = "payment_metadata[shopware_order_transaction_id]")]
    public string payment_metadata { get; set; }
}





class DataStripe
{
    /// <summary>
    /// Stored as Buchungsmemo and, cut to 20 characters, as Belegnummer of payment, clearing and
    /// fee bookings.
    /// </summary>
    [LINQtoCSV.CsvColumn(Name = "balance_transaction_id")]
    public string balance_transaction_id { get; set; }

    [LINQtoCSV.CsvColumn(Name = "created_utc")]
    public string created_utc { get; set; }

    /// <summary>
    /// Rows whose value does not parse as a DateTime are skipped; the others give Belegdatum and
    /// the period, and the distinct values go to the period check.
    /// </summary>
    [LINQtoCSV.CsvColumn(Name = "created")]
    public string created { get; set; }

    [LINQtoCSV.CsvColumn(Name = "available_on_utc")]
    public string available_on_utc { get; set; }

    [LINQtoCSV.CsvColumn(Name = "available_on")]
    public string available_on { get; set; }

    [LINQtoCSV.CsvColumn(Name = "currency")]
    public string currency { get; set; }

    /// <summary>
    /// Booked amount for charges, refunds, general fees and error rows, parsed with
    /// settings.culture.
    /// </summary>
    [LINQtoCSV.CsvColumn(Name = "gross")]
    public string gross { get; set; }

    /// <summary>
    /// Used only for the second, customer-fee booking that each charge row gets.
    /// </summary>
    [LINQtoCSV.CsvColumn(Name = "fee")]
    public string fee { get; set; }

    [LINQtoCSV.CsvColumn(Name = "net")]
    public string net { get; set; }

    /// <summary>
    /// Chooses the booking: "charge" and "refund" book the payment, "fee" a general fee, "payout"
    /// nothing, anything else an error row.
    /// </summary>
    [LINQtoCSV.CsvColumn(Name = "reporting_category")]
    public string reporting_category { get; set; }

    [LINQtoCSV.CsvColumn(Name = "source_id")]
    public string source_id { get; set; }

    /// <summary>
    /// Its last OrderIDLaenge characters serve as order ID for the document lookup; error rows use
    /// its first 7 characters as Belegnummer.
    /// </summary>
    [LINQtoCSV.CsvColumn(Name = "description")]
    public string description { get; set; }

    [LINQtoCSV.CsvColumn(Name = "customer_facing_amount")]
    public string customer_facing_amount { get; set; }

    [LINQtoCSV.CsvColumn(Name = "customer_facing_currency")]
    public string customer_facing_currency { get; set; }

    [LINQtoCSV.CsvColumn(Name = "automatic_payout_id")]
    public string automatic_payout_id { get; set; }

    [LINQtoCSV.CsvColumn(Name = "automatic_payout_effective_at_utc")]
    public string automatic_payout_effective_at_utc { get; set; }

    [LINQtoCSV.CsvColumn(Name = "automatic_payout_effective_at")]
    public string automatic_payout_effective_at { get; set; }

    [LINQtoCSV.CsvColumn(Name = "customer_id")]
    public string customer_id { get; set; }

    [LINQtoCSV.CsvColumn(Name = "customer_email")]
    public string customer_email { get; set; }

    [LINQtoCSV.CsvColumn(Name = "customer_description")]
    public string customer_description { get; set; }

    [LINQtoCSV.CsvColumn(Name = "charge_id")]
    public string charge_id { get; set; }

    [LINQtoCSV.CsvColumn(Name = "charge_created_utc")]
    public string charge_created_utc { get; set; }

    [LINQtoCSV.CsvColumn(Name = "charge_created")]
    public string charge_created { get; set; }

    [LINQtoCSV.CsvColumn(Name = "invoice_id")]
    public string invoice_id { get; set; }

    [LINQtoCSV.CsvColumn(Name = "subscription_id")]
    public string subscription_id { get; set; }

    [LINQtoCSV.CsvColumn(Name = "card_brand")]
    public string card_brand { get; set; }

    [LINQtoCSV.CsvColumn(Name = "card_funding")]
    public string card_funding { get; set; }

    [LINQtoCSV.CsvColumn(Name = "card_country")]
    public string card_country { get; set; }

    /// <summary>
    /// Fallback key for the document lookup when the order ID from description finds nothing; the
    /// brackets are part of the header text.
    /// </summary>
    [LINQtoCSV.CsvColumn(Name = "payment_metadata[shopware_order_transaction_id]")]
    public string shopware_order_transaction_id { get; set; }


}
