namespace Desk.Buchungsimport.ClearingBasic
{
    /// <summary>
    /// Booking keys (Attribut) of a BuchungsTransferObject: 41 settles the invoice's open item,
    /// 521 is an unassigned payment on the clearing account.
    /// </summary>
    public enum BuchungTransferObjektAttribut
    {
        OP = 41,
        klaerung = 521
    }

    /// <summary>
    /// Account types of KontoSollTyp and KontoHabenTyp.
    /// </summary>
    public enum BuchungsKontotyp
    {
        Debitor = 1,
        Sachkonto = 3
    }
}
