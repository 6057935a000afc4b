/*
 * Defines two plain data holders with public fields and no logic: a booking line with debit and
 * credit accounts and their types, and the clearing object that the transformer fills from one
 * imported CSV row. That object carries IDs, an order number, a date, three type strings, six
 * amounts, currency, user and description.
 */
using System;

namespace Desk.Buchungsimport.ClearingBasic.Models
{
    public class Buchungsdefinition
    {
        public int Id;
        public int Position;
        public string Buchungsart;
        public string Buchungstext;
        public decimal Betrag;
        public string Belegnummer;
        public string KtoSoll;
        public Int16 KtoSollTyp;
        public string KtoHaben;
        public Int16 KtoHabenTyp;
        public string Buchungsschluessel;
        
    }
    public class ClearingBaseObject
    {
        public string TransactionID;
        public string TransactionID2;
        public string OrderNumber;
        public DateTime TransactionDate;
        public string TypeString1;
        public string TypeString2;
        public string TypeString3;
        public decimal Amount;
        public decimal Amount1;
        public decimal Amount2;
        public decimal Amount3;
        public decimal Amount4;
        public decimal Amount5;
        public string CurrencyCode;
        public string User;
        public string Description;
        /// <summary>
        /// Holds every cell of the source row joined with ", ", so the raw line travels with the
        /// mapped values.
        /// </summary>
        public string Context;
    }
}
