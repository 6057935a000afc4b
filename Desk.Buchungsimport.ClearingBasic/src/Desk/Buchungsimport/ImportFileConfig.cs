/*
 * Describes the layout of a delimited import file for one plug-in: the separator character, an
 * integer column position for each field read, and the header and first data line numbers, which
 * default to 0.
 */
using System;

namespace Desk.Buchungsimport
{
    public class ImportFileConfig
    {
        public string PlugIn = string.Empty;
        public string Version = string.Empty;

        public char Delimiter;
        public int TransactionID;
        public int TransactionID2;
        public int OrderNumber;
        public int TransactionDate;
        public int TypeString1;
        public int TypeString2;
        public int TypeString3;
        public int Amount;
        public int Amount1;
        public int Amount2;
        public int Amount3;
        public int Amount4;
        public int Amount5;
        public int User;
        public int Description;
        public int DataHeaderLine = 0;
        public int DataStartLine = 0;
        public int Currencycode; 
    }
}
