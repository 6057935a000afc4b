-- The add-on's own tables, with the columns that ClearingBuchungsautomat and BasicTools use.
CREATE TABLE IF NOT EXISTS BRAVOVELClearingSitzungen (Mandant SMALLINT NOT NULL, Sitzung INTEGER NOT NULL, Datei VARCHAR(255), Header TEXT,
  ImportDate DATETIME, [User] VARCHAR(50), Dienstleister VARCHAR(50), SitzungsName VARCHAR(50), PRIMARY KEY (Mandant, Sitzung));
CREATE TABLE IF NOT EXISTS BRAVOVELClearing (Mandant SMALLINT NOT NULL, Sitzung INTEGER NOT NULL, ReferenzID INTEGER, Zeile TEXT);
CREATE TABLE IF NOT EXISTS BRAVOVELBuchungsautomat (ID INTEGER PRIMARY KEY, Mandant SMALLINT NOT NULL, Sitzung INTEGER, TransactionID VARCHAR(255),
  Periode INTEGER, KtoSoll VARCHAR(20), KtoSollTyp SMALLINT, KtoHaben VARCHAR(20), KtoHabenTyp SMALLINT, Belegdatum DATETIME, Belegnummer VARCHAR(20),
  Buchungstext VARCHAR(60), Buchungsmemo VARCHAR(255), Buchungsbetrag DECIMAL(18,2), Buchungswaehrung VARCHAR(3), Eigenwaehrungsbetrag DECIMAL(18,2),
  Buchungsschluessel INTEGER, Adresse INTEGER, OPNr VARCHAR(20), OPZahlungskond VARCHAR(20), OPBetrag DECIMAL(18,2), OPInkassoart VARCHAR(20),
  OPFaelligkeit DATETIME, OPDatum DATETIME, ErrorCode VARCHAR(10), Error TEXT, Steuerart VARCHAR(2), Steuercode SMALLINT, Steuerberechnung SMALLINT,
  Buchungsdatum DATETIME, Tan INTEGER);
CREATE TABLE IF NOT EXISTS DDGBuchungsautomatConfig (PlugIn VARCHAR(50) NOT NULL PRIMARY KEY, Config TEXT);
