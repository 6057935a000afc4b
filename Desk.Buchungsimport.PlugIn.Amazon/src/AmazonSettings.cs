using System.ComponentModel;

namespace Desk.Buchungsimport.PlugIn.Amazon
{
    /// <summary>
    /// Settings shown in the host's property grid. The accounts must exist, culture must be set and
    /// the tax pair must pass SteuerValidator before the report is read; an empty Sachkonto opens
    /// the choice of the country accounts.
    /// </summary>
    public class AmazonSettings
    {
        [Category("Dateiformat de/en"), DisplayName("Ländereinstellung")]
        public string culture { get; set; }

        [Category("Sachkonten"), DisplayName("Sachkonto")]
        public string Sachkonto { get; set; }

        [Category("Sachkonten Länder"), DisplayName("Deutschland")]
        public string SaKtoDeutschland { get; set; }

        [Category("Sachkonten Länder"), DisplayName("Frankreich")]
        public string SaKtoFrankreich { get; set; }

        [Category("Sachkonten Länder"), DisplayName("Italien")]
        public string SaKtoItalien { get; set; }

        [Category("Sachkonten Länder"), DisplayName("Spanien")]
        public string SaKtoSpanien { get; set; }

        [Category("Sachkonten Länder"), DisplayName("Niederlande")]
        public string SaKtoNiederlande { get; set; }

        [Category("Sachkonten Länder"), DisplayName("England")]
        public string SaKtoEngland { get; set; }

        [Category("Sachkonten Länder"), DisplayName("Schweden")]
        public string SaKtoSchweden { get; set; }

        [Category("Sachkonten Länder"), DisplayName("Polen")]
        public string SaKtoPolen { get; set; }

        [Category("Sachkonten"), DisplayName("Klärungskonto")]
        public string Klaerungskonto { get; set; }

        [Category("Sachkonten"), DisplayName("Gebühren Amazon")]
        public string GebuehrenAmazon { get; set; }

        [Category("Sachkonten"), DisplayName("Werbungskosten")]
        public string Werbungskosten { get; set; }

        [Category("Sachkonten"), DisplayName("Schadenerstattungen")]
        public string Schadenerstattungen { get; set; }

        [Category("Sachkonten"), DisplayName("FBA Gebühren")]
        public string FBAGebuehren { get; set; }

        [Category("Sachkonten"), DisplayName("FBA Inventory")]
        public string FBAInventory { get; set; }

        [Category("Sachkonten"), DisplayName("Removal")]
        public string Removal { get; set; }

        [Category("Sachkonten"), DisplayName("Storage")]
        public string Storage { get; set; }

        [Category("Sachkonten"), DisplayName("Shipping Chargeback")]
        public string ShippingChargeback { get; set; }

        [Category("Sachkonten"), DisplayName("FBA Inbound Transportation Fee")]
        public string FBAInboundTransportationFee { get; set; }

        [Category("Sachkonten"), DisplayName("FBA Inbound Transportation Program Fee")]
        public string FBAInboundTransportationProgramFee { get; set; }

        [Category("Sachkonten"), DisplayName("Reversal Reimbursement")]
        public string REVERSAL_REIMBURSEMENT { get; set; }

        [Category("Sachkonten"), DisplayName("Compensated Clawback")]
        public string COMPENSATED_CLAWBACK { get; set; }

        [Category("Sachkonten"), DisplayName("CSBA")]
        public string CSBA { get; set; }

        [Category("Buchungserfassung"), DisplayName("Name der Sitzung")]
        public string SitzungName { get; set; }

        [Category("Buchungserfassung"), DisplayName("OP Inkassoart")]
        public string OPInkassoart { get; set; }

        [Category("Steuern"), DisplayName("Steuercode")]
        public string Steuercode { get; set; }

        [Category("Steuern"), DisplayName("Gebühr mit Steuer buchen (ja/nein)")]
        public string GebuehrMitSteuerBuchen { get; set; }
    }
}
