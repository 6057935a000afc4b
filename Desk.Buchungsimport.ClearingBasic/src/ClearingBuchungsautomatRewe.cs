/*
 * Turns one BuchungsTransferObject into a Transaktion: session, date, currency amounts, tax,
 * accounts, optional cost booking and optional OP position. It then either posts it through Update
 * or, in preview mode, writes a copy into the holding table. Checks for an earlier error, an
 * unknown currency or a missing rate return 0 with a message before anything is posted. Otherwise
 * the error text is gathered from the client's ApplicationStateInfo after the update.
 */
using System;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Shared;
using Sagede.OfficeLine.Rewe.Buchungsautomat;
using Sagede.Core.Tools;
using Sagede.OfficeLine.Data;

namespace Desk.Buchungsimport.ClearingBasic
{
    /// <summary>
    /// ClearingBuchungsautomat creates a new instance for each booking it posts.
    /// </summary>
    class ClearingBuchungsautomatRewe
    {
        private Mandant mandant;
        /// <summary>
        /// Handle returned by BasicTools.CreateSitzung; each Save overwrites it.
        /// </summary>
        public int Sitzung;
        public ClearingBuchungsautomatRewe(Mandant mandant)
        {
            this.mandant = mandant;
        }

        /// <summary>
        /// Returns the posting Tan, or 0. The error is set on every path that returns: a booking
        /// that already carries an error is not posted and returns that error, and after an update
        /// attempt it holds the concatenated ApplicationStateInfo errors.
        /// </summary>
        public int Save(BuchungsTransferObject Buchung, bool Vorschau,string SitzungsName, out string error)
        {
            // A booking that already carries an error, such as 400 from saving or text written
            // back after a failed post, is never handed to Transaktion.
            if (!string.IsNullOrEmpty(Buchung.error))
            {
                error = Buchung.error;
                return 0;
            }
            // AddNew must come before the Buchung fields are filled in.
            Transaktion Transaktion = new Transaktion(mandant);
            Transaktion.AddNew();
            int Id = 0;
            // A session is created for each booking from its Belegdatum text, the session name and
            // the period.
            Sitzung = BasicTools.CreateSitzung(ConversionHelper.ToString(Buchung.Belegdatum), SitzungsName, Buchung.Periode);
            Transaktion.Buchung.SitzungsHandle = Sitzung;
            Transaktion.Buchung.Status = 3;
            Transaktion.Buchung.Journal = 1;

            Transaktion.Buchung.Periode = Buchung.Periode;

            // Only the exact default date is replaced here; rows saved by saveBuchungsautomat
            // already had pre-2000 dates set to today.
            if (Buchung.Buchungsdatum == DateTime.MinValue)
                Transaktion.Buchung.BuchungsDatum = DateTime.Now;
            else
                Transaktion.Buchung.BuchungsDatum = Buchung.Buchungsdatum;

            // An unknown currency returns before Update, so nothing is posted.
            if (!mandant.WaehrungsManager.Waehrungen.Contains(Buchung.WKZ))
            {
                error = "Währung " + Buchung.WKZ + " ist nicht angelegt";
                return 0;
            }
            Transaktion.Buchung.Wkz = Buchung.WKZ;
            // For a foreign currency, the own-currency amount is computed from the client's rate
            // for the booking period; a rate of 0 rejects the booking. Both the Eur and EW amounts
            // get the converted value, and the incoming BetragEW is not used.
            if (mandant.WaehrungsManager.IsFremdwaehrung(Buchung.WKZ, -1))
            {
                Waehrung Waehrung = mandant.WaehrungsManager.GetWaehrung(Buchung.WKZ);
                double Rate = ConversionHelper.ToDouble(Waehrung.GetRate(mandant.Id, Buchung.Periode));

                if (Rate == 0)
                {
                    error = "Währung " + Buchung.WKZ + " besitzt zur Periode " + Buchung.Periode.ToString() + " keinen Umrechnungskurs";
                    return 0;
                }

                Transaktion.Buchung.BuchungsBetragEur = mandant.WaehrungsManager.ConvertToEigenwaehrung(Buchung.Betrag, Waehrung, Rate, Buchung.Periode);
                Transaktion.Buchung.BuchungsBetragEW = Transaktion.Buchung.BuchungsBetragEur;
                Transaktion.Buchung.BuchungsBetrag = Buchung.Betrag;
            }
            else
            {
                // In own currency, BuchungsBetrag and BuchungsBetragEW both take Betrag, while
                // BuchungsBetragEur takes the incoming BetragEW.
                Transaktion.Buchung.BuchungsBetrag = Buchung.Betrag;
                Transaktion.Buchung.BuchungsBetragEur = Buchung.BetragEW;
                Transaktion.Buchung.BuchungsBetragEW = Buchung.Betrag;
            }

            // Tax is set only when Steuerart has text. Calculation mode and rate are looked up in
            // KHKSteuertabelle by code, so the Steuerberechnung stored on the booking is not used
            // here.
            if (!string.IsNullOrEmpty(Buchung.Steuerart))
            {
                Transaktion.Buchung.SteuerArt = Buchung.Steuerart;
                Transaktion.Buchung.SteuerCode = ConversionHelper.ToInt16(Buchung.Steuercode);
                Transaktion.Buchung.SteuerBerechnung = mandant.MainDevice.Lookup.GetInt16("SteuerBerechnung",
                "KHKSteuertabelle", "Steuercode = " + Transaktion.Buchung.SteuerCode);
                Transaktion.Buchung.SteuerSatz = mandant.MainDevice.Lookup.GetDecimal("Steuersatz",
                    "KHKSteuertabelle", "Steuercode = " + Transaktion.Buchung.SteuerCode);
                if (Transaktion.Buchung.SteuerBerechnung != 2)
                {
                    // Betrag is treated as gross: with 119.00 at 19, the net is 119 / 1.19 =
                    // 100.00 and the tax 19.00. With 10.00 at 7, the net rounds to 9.35 and the
                    // tax is 0.65.
                    decimal WertOhneSteuer = decimal.Round(Buchung.Betrag / (1 + Transaktion.Buchung.SteuerSatz / 100), 2);
                    Transaktion.Buchung.SteuerBetrag = decimal.Round(Buchung.Betrag - WertOhneSteuer, 2);
                }
            }

            // These lookups are by number and type; the lookups below use ?. because KontoHaben
            // may be null.
            Konto Soll = mandant.KontenManager.GetKonto(Buchung.KontoSoll, Buchung.KontoSollTyp);
            Konto Haben = mandant.KontenManager.GetKonto(Buchung.KontoHaben, Buchung.KontoHabenTyp);

            Transaktion.Buchung.KontoSoll = Soll;
            Transaktion.Buchung.KontoHaben = Haben;

            Transaktion.Buchung.BuchungsText = Buchung.Buchungstext;
            Transaktion.Buchung.BuchungsMemo = Buchung.Buchungsmemo;
            Transaktion.Buchung.BelegNummer = Buchung.Belegnummer;
            Transaktion.Buchung.AdressHandle = Buchung.Adresse;
            Transaktion.Buchung.BelegDatum = Buchung.Belegdatum;

            // Account type and cost centre are taken from the credit account. An unknown credit
            // account finds neither, and the update below reports it.
            string SachkontoArt = mandant.MainDevice.GenericConnection.Lookup.GetString("Kontenart", "KHKSachkonten", string.Format("SaKto = '{0}' AND Mandant = {1}", ClearingBuchungsautomat.EscapeSql(Transaktion.Buchung.KontoHaben?.Kontonummer), mandant.Id));
            string Kostenstelle = mandant.MainDevice.GenericConnection.Lookup.GetString("Kostenstelle", "KHKSachkonten", string.Format("SaKto = '{0}' AND Mandant = {1}", ClearingBuchungsautomat.EscapeSql(Transaktion.Buchung.KontoHaben?.Kontonummer), mandant.Id));
            // Check der Kostenstelle
            if ((Buchung.Attribut & 512) == 512)
            {
                // With bit 512 set, a credit account of type AK gets a cost booking over the full
                // own-currency amount, assigned to that account's cost centre. Otherwise the bit
                // is removed from the caller's object, so 513 becomes 1.
                if (SachkontoArt == "AK")
                {
                    Transaktion.Buchung.KontoHaben.TeilnahmeKostenrechnung = true;
                    Kostenbuchung Kostenbuchung = Transaktion.Buchung.KostenBuchungenHaben.Add();
                    Kostenbuchung.Betrag = Transaktion.Buchung.BuchungsBetragEW;
                    Kostenbuchung.BetragEW = Transaktion.Buchung.BuchungsBetragEW;
                    Kostenbuchung.KostenstellenNummer = Kostenstelle;
                    Transaktion.Buchung.Attribut = Buchung.Attribut;
                }
                else if (Buchung.Attribut >= 512)
                {
                    Buchung.Attribut = Buchung.Attribut - 512;
                }
            }
            Transaktion.Buchung.Attribut = Buchung.Attribut;
            // The OP position takes the full booking amount and is added only when an OP number is
            // given.
            if (!string.IsNullOrEmpty(Buchung.OPNummer))
            {
                OPPosition OPPosition = Transaktion.Buchung.OPPositionen.Add();
                OPPosition.Betrag = Buchung.Betrag;
                OPPosition.OPNummer = Buchung.OPNummer;
                OPPosition.Zahlungskondition.Inkassoart = Buchung.OPInkassoart;
                if (Buchung.OPFaelligkeit == DateTime.MinValue)
                    OPPosition.Faelligkeit = DateTime.MinValue;
                else
                    OPPosition.Faelligkeit = Buchung.OPFaelligkeit;
                OPPosition.OPDatum = Buchung.OPDatum;
            }

            // Outside preview, the ID returned by Update is what callers treat as the Tan. In
            // preview the booking is only copied and Id stays 0, so Save returns 0.
            if (!Vorschau)
            {
                Id = Transaktion.Update(true);
            }
            else
            {
                SaveToDatabase(Buchung);
            }
            // Each ApplicationStateInfo error description is appended on its own line; with no
            // errors the text stays empty.
            error = string.Empty;
            foreach (ApplicationStateInfoItem Items in mandant.ApplicationStateInfo.Errors)
            {
                error += Items.Description + Environment.NewLine;    

            }
            return Id;
        }

        /// <summary>
        /// Inserts a copy of the booking into BRAVOVELBuchungsautomat, using a value drawn from
        /// that table's counter as Sitzung and escaping the text values. No Tan is written, so the
        /// row counts as unposted.
        /// </summary>
        private void SaveToDatabase(BuchungsTransferObject Buchung)
        {

            int TAN = mandant.GetTan("BRAVOVELBuchungsautomat");
            string Sql = string.Format(@"INSERT INTO BRAVOVELBuchungsautomat
           ([Mandant]
           ,[Sitzung]
           ,[TransactionID]
           ,[Periode]
           ,[KtoSoll]
           ,[KtoSollTyp]
           ,[KtoHaben]
           ,[KtoHabenTyp]
           ,[Belegdatum]
           ,[Belegnummer]
           ,[Buchungstext]
           ,[Buchungsmemo]
           ,[Buchungsbetrag]
           ,[Buchungswaehrung]
           ,[Eigenwaehrungsbetrag]
           ,[Buchungsschluessel]
           ,[Adresse])
	   VALUES
           ({0},{1},'{2}',{3},'{4}',{5},'{6}',CONVERT(DATETIME,'{7}',104),'{8}','{9}','{10}','{11}',{12},'{16}',{13},{14},{15})", mandant.Id
                , TAN, ClearingBuchungsautomat.EscapeSql(Buchung.Buchungsmemo), Buchung.Periode, ClearingBuchungsautomat.EscapeSql(Buchung.KontoSoll)
                , Buchung.KontoSollTyp, ClearingBuchungsautomat.EscapeSql(Buchung.KontoHaben), Buchung.KontoHabenTyp
                , Buchung.Belegdatum, ClearingBuchungsautomat.EscapeSql(Buchung.Belegnummer), ClearingBuchungsautomat.EscapeSql(Buchung.Buchungstext), ClearingBuchungsautomat.EscapeSql(Buchung.Buchungsmemo)
                , ConversionHelper.ToString(Buchung.Betrag).Replace(',', '.'), ConversionHelper.ToString(Buchung.BetragEW).Replace(',', '.'), Buchung.Attribut, Buchung.Adresse, ClearingBuchungsautomat.EscapeSql(Buchung.WKZ));

            mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(Sql);
        }
    }
}
