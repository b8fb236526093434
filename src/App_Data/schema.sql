-- Trade waste database (SQLite). Keys 0 and 1 mean "none" and "new", so every table's keys start at 2.
CREATE TABLE ResponsibleParty (ResponsiblePartyKey INTEGER PRIMARY KEY AUTOINCREMENT, FirstName TEXT, LastName TEXT, FullName TEXT);
CREATE TABLE Account (AccountKey INTEGER PRIMARY KEY AUTOINCREMENT, Number TEXT NOT NULL UNIQUE, ResponsiblePartyKey INTEGER REFERENCES ResponsibleParty);
CREATE TABLE AccountService (AccountServiceKey INTEGER PRIMARY KEY AUTOINCREMENT, AccountKey INTEGER NOT NULL REFERENCES Account);
CREATE TABLE TradeWasteType (TradeWasteTypeKey INTEGER PRIMARY KEY AUTOINCREMENT, Code TEXT NOT NULL, Description TEXT, EPACategory TEXT);
CREATE TABLE TradeWasteField (TradeWasteFieldKey INTEGER PRIMARY KEY AUTOINCREMENT, TradeWasteTypeKey INTEGER NOT NULL REFERENCES TradeWasteType);
CREATE TABLE AccountServiceTWField (AccountServiceKey INTEGER NOT NULL REFERENCES AccountService, TradeWasteFieldKey INTEGER NOT NULL REFERENCES TradeWasteField, PRIMARY KEY (AccountServiceKey, TradeWasteFieldKey));
CREATE TABLE Contact (ContactKey INTEGER PRIMARY KEY AUTOINCREMENT, FullName TEXT, AddressLine1 TEXT, AddressLine2 TEXT, City TEXT, State TEXT, PostalCode TEXT);
CREATE TABLE TWVehicleReg (TWVehicleRegKey INTEGER PRIMARY KEY AUTOINCREMENT, RegistrationNumber TEXT NOT NULL, Tare DOUBLE, GrossMax DOUBLE, ContactKey INTEGER REFERENCES Contact);
CREATE TABLE TWOperationHours (TWOperationHoursKey INTEGER PRIMARY KEY AUTOINCREMENT, DayName TEXT NOT NULL, OpenTime TEXT NOT NULL, CloseTime TEXT NOT NULL);
CREATE TABLE LineItemSetup (LineItemSetupKey INTEGER PRIMARY KEY AUTOINCREMENT, Code TEXT NOT NULL, Description TEXT, TypeIndicator TEXT NOT NULL, BillingFamily TEXT NOT NULL, OneOffOption TEXT NOT NULL);
CREATE TABLE AccountTradeWaste (
    AccountTradeWasteKey INTEGER PRIMARY KEY AUTOINCREMENT,
    AccountKey INTEGER REFERENCES Account,
    AccountServiceKey INTEGER REFERENCES AccountService,
    TWVehicleRegKey INTEGER REFERENCES TWVehicleReg,
    TrailerRegKey INTEGER REFERENCES TWVehicleReg,
    ContactKey INTEGER REFERENCES Contact,
    NominatedLineItemSetupKey INTEGER REFERENCES LineItemSetup,
    FacilityShortCode TEXT, DocketNumber TEXT, Area TEXT, SpecificLocation TEXT, PurchaseOrder TEXT,
    OriginOfWaste TEXT, AdditionalNotes TEXT, Officer TEXT, Appearance TEXT, Odor TEXT, UOM TEXT,
    ManifestAttached INTEGER NOT NULL DEFAULT 0,
    Gross DOUBLE, Tare DOUBLE, Net DOUBLE, InDateTime TEXT, OutDateTime TEXT,
    IsLateFee INTEGER NOT NULL DEFAULT 0, LateFeeAmount DOUBLE,
    IsBilled INTEGER NOT NULL DEFAULT 0);
CREATE TABLE AccountWaste (AccountWasteKey INTEGER PRIMARY KEY AUTOINCREMENT, AccountTradeWasteKey INTEGER NOT NULL REFERENCES AccountTradeWaste,
    TradeWasteFieldKey INTEGER NOT NULL REFERENCES TradeWasteField, EPANumber TEXT, NPNumber TEXT, Net DOUBLE);
CREATE TABLE AccountWasteResult (AccountWasteResultKey INTEGER PRIMARY KEY AUTOINCREMENT, AccountTradeWasteKey INTEGER NOT NULL REFERENCES AccountTradeWaste,
    SampleTypeCode TEXT, SampleUnitCode TEXT, ResultValue DOUBLE);
INSERT INTO sqlite_sequence (name, seq) VALUES ('ResponsibleParty', 1), ('Account', 1), ('AccountService', 1), ('TradeWasteType', 1),
    ('TradeWasteField', 1), ('Contact', 1), ('TWVehicleReg', 1), ('TWOperationHours', 1), ('LineItemSetup', 1),
    ('AccountTradeWaste', 1), ('AccountWaste', 1), ('AccountWasteResult', 1);
