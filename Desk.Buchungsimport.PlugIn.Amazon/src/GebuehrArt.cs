namespace Desk.Buchungsimport.PlugIn.Amazon
{
    /// <summary>
    /// Selects the account that bucheGebuehr credits a fee line to.
    /// </summary>
    enum GebuehrArt
    {
        prozent,
        klaerung,
        werbungskosten,
        FBAGebuehren,
        Storage,
        Removal,
        FBAInventory,
        ShippingChargeback,
        FBAInboundTransportationFee,
        FBAInboundTransportationProgramFee,
        REVERSAL_REIMBURSEMENT,
        COMPENSATED_CLAWBACK,
        CSBA
    }
}
