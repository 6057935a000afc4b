/*
 * Checks two booking settings. The first says whether a fee is booked with tax and must be "ja" or
 * "nein" in any letter case. If it is "ja", a tax code must also be given. The result is true when
 * valid; otherwise it is false with the German message in error.
 */
using System;
using System.Text;

namespace Desk.Buchungsimport.ClearingBasic.Validators
{
    public static  class SteuerValidator
    {
        public static bool validate(string GebuehrMitSteuerBuchen, string Steuercode, out string error)
        {
            error = string.Empty;
            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrEmpty(GebuehrMitSteuerBuchen))
            {
                sb.AppendLine("Einstellung Gebühr mit Steuer buchen muss angegeben werden !");
                error = sb.ToString();
                return false;
            }
            else
            {
                // ToUpper makes "Ja", "JA" and "ja" all pass, while "yes" or "j" end here with an
                // error.
                if(!(GebuehrMitSteuerBuchen.ToUpper() == "JA" || GebuehrMitSteuerBuchen.ToUpper() == "NEIN")){
                    sb.AppendLine("Einstellung Gebühr mit Steuer buchen muss mit ja oder nein angegeben werden !");
                    error = sb.ToString();
                    return false;
                }
                if (GebuehrMitSteuerBuchen.ToUpper() == "JA")
                    if (string.IsNullOrEmpty(Steuercode))
                    {
                        sb.AppendLine("Wenn mit Steuer gebucht werden soll muss auch ein Steruercode angegeben werden !");
                    }
                // For "nein" the tax code is never checked, so error stays empty and the result is
                // true. "ja" with an empty code gives false and the message.
                error = sb.ToString();
                return string.IsNullOrEmpty(sb.ToString());
            }
        }
    }
}
