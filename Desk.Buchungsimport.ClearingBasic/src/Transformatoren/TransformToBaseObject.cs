/*
 * Maps one CSV row, given as a list of cell strings, onto a ClearingBaseObject. ImportFileConfig
 * supplies a zero-based column index for each target field, and a negative index means the file
 * has no such column. Absent text fields become "", absent or unparsable amounts stay 0, and an
 * absent date keeps DateTime's default. Amounts are parsed under a culture name that defaults to
 * "de". The booking definition classes in this file are property bags that nothing here uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Desk.Buchungsimport.ClearingBasic.Models;

namespace Desk.Buchungsimport.ClearingBasic.Transformatoren
{
    public class Buchungsdefinition
    {
        public string BuchungsdefinitionBezeichnung { get; set; }
        
        public int Id { get; set; }
        public int Version { get; set; }
    }
    public class BuchungsdefinitionPosition
    {
        public int Id { get; set; }
        public int BuchungsdefinitionId { get; set; }
        
        public int Position { get; set; }

        public string Buchungstext { get; set; }
        public string Belegnummer { get; set; }

        public string BuchungsMemo { get; set; }
    }
    class TransactionTransformator
    {

    }
    public class TransformToBaseObject
    {
        /// <summary>
        /// transformiert die Datenzeile in das Basisobjekt mit vorgegebenen Feldern
        /// </summary>
        /// <param name="_Zeile">Datenzeile aus CSV</param>
        public ClearingBaseObject Transform( List<string> _Zeile, ImportFileConfig _jsonConfig)
        {
            // Overload resolution prefers this exact two-argument method over the one with an
            // optional culture, so this call reaches the three-argument version rather than
            // itself.
            return Transform(_Zeile, _jsonConfig, "de");
        }
        public ClearingBaseObject Transform(List<string> _Zeile, ImportFileConfig _jsonConfig, string culture = "de")
            {
                // A null or empty culture falls back to German. An unknown culture name makes
                // CultureInfo.GetCultureInfo throw, but only once an amount column is configured.
                if (string.IsNullOrEmpty(culture)) culture = "de";
                var clearingObj = new ClearingBaseObject();
            {
                // An index at or beyond the row's cell count makes the List indexer throw
                // ArgumentOutOfRangeException, so every configured index must fit the shortest
                // row.
                clearingObj.TransactionID = _jsonConfig.TransactionID >= 0 ? _Zeile[_jsonConfig.TransactionID] : "";
                clearingObj.TransactionID2 = _jsonConfig.TransactionID2 >= 0 ? _Zeile[_jsonConfig.TransactionID2] : "";
                clearingObj.OrderNumber = _jsonConfig.OrderNumber >= 0 ? _Zeile[_jsonConfig.OrderNumber] : "";
                // The date is set only when configured. The cell text first passes through
                // BasicTools.ConvertDatum, and Convert.ToDateTime then converts its result.
                if(_jsonConfig.TransactionDate >= 0)
                    clearingObj.TransactionDate =  Convert.ToDateTime(BasicTools.ConvertDatum(_Zeile[_jsonConfig.TransactionDate]));
                clearingObj.TypeString1 = _jsonConfig.TypeString1 >= 0 ? _Zeile[_jsonConfig.TypeString1] : "";

                
                clearingObj.TypeString2 = _jsonConfig.TypeString2 >= 0 ? _Zeile[_jsonConfig.TypeString2] : "";
                

               
                    // One variable is reused for all six amounts. TryParse sets it to 0 on
                    // failure, but the field is assigned only on success and so keeps its default
                    // 0. The culture decides the separators: "12,50" yields 12.50 under "de", but
                    // under "en-US" the comma is a group separator and it yields 1250.
                    decimal _decimal;
                    _decimal = 0;
                    // An amount is set only if it parses under the chosen culture. If it does not,
                    // the field stays 0 and no error is raised.
                    if (_jsonConfig.Amount >= 0)
                    if (decimal.TryParse(_Zeile[_jsonConfig.Amount], NumberStyles.Number, CultureInfo.GetCultureInfo(culture), out _decimal))
                        clearingObj.Amount = _decimal;
                    if (_jsonConfig.Amount1 >= 0)
                        if (decimal.TryParse(_Zeile[_jsonConfig.Amount1], NumberStyles.Number, CultureInfo.GetCultureInfo(culture), out _decimal))
                            clearingObj.Amount1 = _decimal;
                    if (_jsonConfig.Amount2 >= 0)
                        if (decimal.TryParse(_Zeile[_jsonConfig.Amount2], NumberStyles.Number, CultureInfo.GetCultureInfo(culture), out _decimal))
                            clearingObj.Amount2 = _decimal;
                    if (_jsonConfig.Amount3 >= 0)
                        if (decimal.TryParse(_Zeile[_jsonConfig.Amount3], NumberStyles.Number, CultureInfo.GetCultureInfo(culture), out _decimal))
                            clearingObj.Amount3 = _decimal;
                    if (_jsonConfig.Amount4 >= 0)
                        if (decimal.TryParse(_Zeile[_jsonConfig.Amount4], NumberStyles.Number, CultureInfo.GetCultureInfo(culture), out _decimal))
                            clearingObj.Amount4 = _decimal;
                    if (_jsonConfig.Amount5 >= 0)
                        if (decimal.TryParse(_Zeile[_jsonConfig.Amount5], NumberStyles.Number, CultureInfo.GetCultureInfo(culture), out _decimal))
                            clearingObj.Amount5 = _decimal;

                // User, Description and CurrencyCode follow the same rule as the IDs: a negative
                // index gives "".
                clearingObj.User = _jsonConfig.User >= 0 ?  _Zeile[_jsonConfig.User] : "" ;
                clearingObj.Description = _jsonConfig.Description >= 0 ? _Zeile[_jsonConfig.Description] : "";
                clearingObj.CurrencyCode = _jsonConfig.Currencycode >= 0 ? _Zeile[_jsonConfig.Currencycode] : "";
                // All cells are joined, not just the mapped ones, and commas inside cells are not
                // escaped. For example, cells "A" and "1,5" give "A, 1,5".
                clearingObj.Context = string.Join(", ", _Zeile.ToArray());
            }
            
            return clearingObj;
        }
        /// <summary>
        /// Parses with the current thread culture instead of a chosen one and returns 0 when
        /// parsing fails.
        /// </summary>
        private decimal ConvertToDecimal(string Betrag)
        {
            decimal retVal;
            retVal = 0;

            decimal.TryParse(Betrag,  out retVal);



            return retVal;
        }

    }
}
