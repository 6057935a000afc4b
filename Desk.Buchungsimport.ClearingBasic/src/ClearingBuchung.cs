/*
 * Holds the values of one clearing booking: accounts with their types, amounts, dates, period,
 * session and open-item data, plus the nested BelegInfo that BasicTools.GetBelIDByOrderID fills
 * from a sales receipt. The properties only pass values to and from their backing fields, with no
 * checks.
 */
using Sagede.Core.Tools;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Rewe.Buchungsautomat;
using System;

namespace Desk.Buchungsimport.ClearingBasic
{
    public class ClearingBuchung
    {
        private string _buchungsmemo;
        private string _buchungstext;
        private string _kontoSoll;
        public short KontoSollTyp;
        private string _kontoHaben;
        public short KontoHabenTyp;
        private decimal _betrag;
        private decimal _betragEW;
        private int _attribut;
        private string _opNummer;
        public string Belegnummer;
        public string OPZahlungskonditionInkassoart;
        private int _adressHandle;
        private DateTime _belegDatum;
        private int _periode;
        public int Sitzung;
        /// <summary>
        /// Buchungsdatum and Belegdatum are independent fields; neither is derived from the other.
        /// </summary>
        public DateTime Buchungsdatum;
        public DateTime Belegdatum;
        // OP-Daten
        public decimal OPBetrag;
        public string OPNummer;
        public string OPInkassoart;
        public DateTime OPFaelligkeit;
        public DateTime OPDatum;
        private int _adresse;

        public string Buchungsmemo
        {
            get
            {
                return _buchungsmemo;
            }
            set
            {
                _buchungsmemo = value;
            }
        }

        public string Buchungstext
        {
            get
            {
                return _buchungstext;
            }
            set
            {
                _buchungstext = value;
            }
        }
        public string KontoSoll
        {
            get
            {
                return _kontoSoll;
            }
            set
            {
                _kontoSoll = value;
            }
        }
        public string KontoHaben
        {
            get
            {
                return _kontoHaben;
            }
            set
            {
                _kontoHaben = value;
            }
        }
        public decimal Betrag
        {
            get
            {
                return _betrag;
            }
            set
            {
                _betrag = value;
            }

        }
        public decimal BetragEW
        {

            get
            {
                return _betragEW;
            }
            set
            {
                _betragEW = value;
            }

        }
        public int Adresse
        {
            get
            {
                return _adresse;
            }
            set
            {
                _adresse = value;
            }
        }
        public int Attribut
        {
            get
            {
                return _attribut;
            }
            set
            {
                _attribut = value;
            }
        }
        /// <summary>
        /// OpNummer, backed by _opNummer, and the public field OPNummer are separate members, so
        /// writing one leaves the other unchanged.
        /// </summary>
        public string OpNummer
        {
            get
            {
                return _opNummer;
            }
            set
            {
                _opNummer = value;
            }
        }
        public int Periode
        {
            get
            {
                return _periode;
            }
            set
            {
                _periode = value;
            }
        }
        /// <summary>
        /// Result of GetBelIDByOrderID: all defaults when no receipt matched or the lookup failed,
        /// otherwise the data of the first matching receipt; errorCode and error are set only when
        /// FibuTan is 0.
        /// </summary>
        public class BelegInfo
        {
            public int BelID;
            public string Rechnungsempfaenger;
            public string A0Matchcode;
            public int Belegnummer;
            public short Belegjahr;
            public int AdressHandle;
            public string BelegnummerFormatiert;
            /// <summary>
            /// Journal number of the receipt; 0 means the receipt was not transferred, and checkWKZ
            /// compares currencies only when this value is above 0.
            /// </summary>
            public int FibuTan;
            public string WKZ;
            public string errorCode;
            public string error;
        }
    }
}
