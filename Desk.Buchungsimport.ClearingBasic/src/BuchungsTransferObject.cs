/*
 * Carries the values of one booking as auto-properties with no logic: debit and credit accounts
 * with their types, Betrag and BetragEW, attribute, receipt number, address, period, session,
 * dates, open-item data, currency and tax fields, plus error and errorCode for a failed item.
 * BelegDatum and Belegdatum are two distinct properties, and the booking dates and open-item dates
 * are separate too, so each one must be set on its own.
 */
using System;

namespace Desk.Buchungsimport.ClearingBasic
{
    public class BuchungsTransferObject
    {
        public int ID { get; set; }
        public string Buchungsmemo { get; set; }
        public string Buchungstext { get; set; }
        public string KontoSoll { get; set; }
        public short KontoSollTyp { get; set; }
        public string KontoHaben { get; set; }
        public short KontoHabenTyp { get; set; }
        public decimal Betrag { get; set; }
        public decimal BetragEW { get; set; }
        public int Attribut { get; set; }
        public string Belegnummer { get; set; }
        public string OPZahlungskonditionInkassoart { get; set; }
        public int Adresse { get; set; }
        public DateTime BelegDatum { get; set; }
        public int Periode { get; set; }
        public int Sitzung { get; set; }
        public DateTime Buchungsdatum { get; set; }
        public DateTime Belegdatum { get; set; }
        public decimal OPBetrag { get; set; }
        public string OPNummer { get; set; }
        public string OPInkassoart { get; set; }
        public DateTime OPFaelligkeit { get; set; }
        public DateTime OPDatum { get; set; }
        public string error { get; set; }
        public string errorCode { get; set; }
        public string SitzungsName { get; set; }
        public string Referenznummer { get; set; }
        public string WKZ { get; set; }
        public string Steuerart { get; set; }
        public string Steuercode { get; set; }
        public short Steuerberechnung { get; set; }
        public short Steuersatz { get; set; }
        public decimal Steuerbetrag { get; set; }
    }
}
