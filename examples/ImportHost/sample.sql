-- Sample master data of client 1 for the Sage stand-in (run after the host has created the database).
INSERT INTO KHKPerioden (Mandant, Periode, Gesperrt) VALUES
  (1, 202511, 1), (1, 202512, 0), (1, 202601, 0), (1, 202602, 0), (1, 202603, 0), (1, 202604, 0), (1, 202605, 0), (1, 202606, 0),
  (1, 202607, 0), (1, 202608, 0), (1, 202609, 0), (1, 202610, 0), (1, 202611, 0), (1, 202612, 0);
INSERT INTO KHKWaehrungen (Mandant, Wkz, Eigenwaehrung) VALUES (1, 'EUR', 1), (1, 'USD', 0);
INSERT INTO KHKWaehrungskurse (Mandant, Wkz, Periode, Kurs) VALUES (1, 'USD', 202603, 1.25);
INSERT INTO KHKSachkonten (Mandant, SaKto, Bezeichnung, Kontenart, Kostenstelle) VALUES
  (1, '1360', 'Geldtransit', 'SK', NULL), (1, '1590', 'Klärungskonto', 'SK', NULL), (1, '4970', 'Nebenkosten des Geldverkehrs', 'AK', '100'),
  (1, '4910', 'Porto', 'AK', '100'), (1, '4600', 'Werbekosten', 'AK', '100');
INSERT INTO KHKSteuertabelle (Steuercode, Steuersatz, Steuerberechnung) VALUES (9, 19, 0);
INSERT INTO KHKAdressen (Mandant, Adresse, Name1, EMail) VALUES (1, 1, 'Erika Muster', 'erika@example.org');
INSERT INTO KHKKontokorrent (Mandant, Kto, KtoArt, Adresse) VALUES (1, 'D10000', 'D', 1);
INSERT INTO KHKVKBelegarten (Kennzeichen, Nummernkreis) VALUES ('VFR', 'VFR');
INSERT INTO KHKVKVorgaenge (Mandant, VorID, WSBestellNr, WSBestellNrProduktportal, WSWebZahlungTransID) VALUES (1, 1, '302-1111111-1111111', 'tr_4711', 'pay_4711');
INSERT INTO KHKVKBelege (Mandant, BelID, VorID, Belegkennzeichen, Belegnummer, Belegjahr, Rechnungsempfaenger, A0AdressNr, A0Matchcode, FibuTan, WKz)
  VALUES (1, 1, 1, 'VFR', 500001, 2026, 'D10000', 1, 'MUSTER', 77, 'EUR');
INSERT INTO KHKBuchungserfassung (Mandant, Tan, Buchungswaehrung) VALUES (1, 77, 'EUR');
INSERT INTO KHKBuchungserfassungOP (Mandant, Tan, OpNr) VALUES (1, 77, '500001');
INSERT INTO KHKOPHauptsatz (Mandant, Tan, OpNr, SRechnung, SZahlung) VALUES (1, 77, '500001', 119.00, 50.00);
