/*
 * Checks that a receipt's currency equals the currency of its journal entry; a receipt with
 * FibuTan 0 or less always passes.
 */
namespace Desk.Buchungsimport.ClearingBasic
{
    public static class BuchungValidator
    {
        public static bool checkWKZ(ClearingBuchung.BelegInfo belegInfo)
        {
            if (belegInfo.FibuTan > 0)
            {
                var wkzFibutan = BasicTools.GetWKZBuchungserfassung(belegInfo.FibuTan);
                if (wkzFibutan != belegInfo.WKZ)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
