-- Reference rows that other parts of the billing application maintain; loaded when the start creates the database.
INSERT INTO ResponsibleParty (ResponsiblePartyKey, FirstName, LastName, FullName) VALUES (2, 'Dana', 'Whitfield', NULL), (3, 'Lee', 'Okafor', 'Lee Okafor');
INSERT INTO Account (AccountKey, Number, ResponsiblePartyKey) VALUES (2, '100200', 2), (3, '100300', 3);
INSERT INTO AccountService (AccountServiceKey, AccountKey) VALUES (2, 2), (3, 3);
INSERT INTO TradeWasteType (TradeWasteTypeKey, Code, Description, EPACategory) VALUES (2, 'GT', 'Grease trap waste', 'K110'), (3, 'OIL', 'Waste oil', 'J100'), (4, 'SLD', 'Sludge', 'N205');
INSERT INTO TradeWasteField (TradeWasteFieldKey, TradeWasteTypeKey) VALUES (2, 2), (3, 3), (4, 4);
INSERT INTO AccountServiceTWField (AccountServiceKey, TradeWasteFieldKey) VALUES (2, 2), (2, 3), (2, 4), (3, 2);
INSERT INTO Contact (ContactKey, FullName, AddressLine1, AddressLine2, City, State, PostalCode) VALUES
    (2, 'Harbour Haulage', '12 Dock Road', NULL, 'Portside', 'NSW', '2000'), (3, 'Ridge Trailers', '4 Hill Street', 'Unit 2', 'Ridgeway', 'VIC', '3000');
INSERT INTO TWVehicleReg (TWVehicleRegKey, RegistrationNumber, Tare, GrossMax, ContactKey) VALUES
    (2, 'ABC123', 8.5, 20, 2), (3, 'ABD456', 9, 25, 2), (4, 'TRL900', 3.5, 12, 3);
INSERT INTO TWOperationHours (DayName, OpenTime, CloseTime) VALUES ('Monday', '07:00', '17:00'), ('Tuesday', '07:00', '17:00'),
    ('Wednesday', '07:00', '17:00'), ('Thursday', '07:00', '17:00'), ('Friday', '07:00', '17:00'), ('Saturday', '08:00', '12:00'), ('Sunday', '09:00', '10:00');
INSERT INTO LineItemSetup (LineItemSetupKey, Code, Description, TypeIndicator, BillingFamily, OneOffOption) VALUES
    (2, 'LATE1', 'Late delivery fee', 'AccountTrade', 'BillingAccount', 'One'), (3, 'LATE2', 'After hours fee', 'AccountTrade', 'BillingAccount', 'One');
INSERT INTO AccountTradeWaste (AccountTradeWasteKey, AccountKey, AccountServiceKey, TWVehicleRegKey, TrailerRegKey, FacilityShortCode, DocketNumber, Gross, Tare, Net, InDateTime, OutDateTime, IsBilled) VALUES
    (2, 2, 2, 2, 0, 'NTH', 'NTH2', 15, 8.5, 6.5, '2026-12-07 09:00:00', '2026-12-07 09:30:00', 0),
    (3, 3, 3, 3, 4, 'STH', 'STH3', 20, 9, 11, '2026-12-08 10:00:00', '2026-12-08 10:45:00', 1);
INSERT INTO AccountWaste (AccountTradeWasteKey, TradeWasteFieldKey, EPANumber, NPNumber, Net) VALUES (2, 2, 'EPA-1', NULL, 6.5), (3, 2, NULL, 'NP-7', 11);
INSERT INTO AccountWasteResult (AccountTradeWasteKey, SampleTypeCode, SampleUnitCode, ResultValue) VALUES (2, 'PH', 'pH', 6.8);
