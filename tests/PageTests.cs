/*
 * Drives the trade waste pages end to end through the in-process site, reading each response the
 * way a browser would. The shared WebSite fixture hosts one application for the whole "web"
 * collection. This class's constructor runs again for each test and resets that application's
 * database to the fixed rows in m_ROWS. As a result every test starts from the same two stored
 * records, keys 2 and 3, and new records take key 4 and then 5. Expected messages are read from
 * the applet's resources. NewRecord and Record open the record page in the two ways the start page
 * offers.
 */
using System.Resources;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>
    /// Each job of the trade waste pages, driven through the real pages as a browser would, from the start page.
    /// </summary>
    [Collection("web")]
    public class PageTests
    {
        /// <summary>
        /// Record 2 is unbilled and record 3 is billed (the last column), and each has one waste
        /// row. As the popup and gross tests below expect, CAR1 has tare 8 and maximum 20, and TRL1
        /// has tare 3 and maximum 12. The contact's second address line is NULL, and Monday hours
        /// close at 17:00, which the late fee tests cross.
        /// </summary>
        private const string m_ROWS = @"
            INSERT INTO ResponsibleParty VALUES (2, 'Ann', 'Lee', NULL), (3, 'Bo', 'Ray', 'Bo Ray');
            INSERT INTO Account VALUES (2, '700', 2), (3, '800', 3);
            INSERT INTO AccountService VALUES (2, 2), (3, 2);
            INSERT INTO TradeWasteType VALUES (2, 'GT', 'Grease', 'K1'), (3, 'OIL', 'Oil', 'J1');
            INSERT INTO TradeWasteField VALUES (2, 2), (3, 3);
            INSERT INTO AccountServiceTWField VALUES (2, 2), (3, 2), (3, 3);
            INSERT INTO Contact VALUES (2, 'Haul Co', '1 Road', NULL, 'Town', 'NSW', '2000');
            INSERT INTO TWVehicleReg VALUES (2, 'CAR1', 8, 20, 2), (3, 'TRL1', 3, 12, 2);
            INSERT INTO TWOperationHours (DayName, OpenTime, CloseTime) VALUES ('Monday', '07:00', '17:00');
            INSERT INTO LineItemSetup VALUES (2, 'LATE', 'Late fee', 'AccountTrade', 'BillingAccount', 'One');
            INSERT INTO AccountTradeWaste (AccountTradeWasteKey, AccountKey, AccountServiceKey, TWVehicleRegKey, Gross, Tare, Net, InDateTime, OutDateTime, IsBilled)
                VALUES (2, 2, 3, 2, 15, 8, 7, '2026-12-07 09:00:00', '2026-12-07 09:30:00', 0), (3, 3, 3, 2, 19, 8, 11, '2026-12-07 10:00:00', '2026-12-07 10:30:00', 1);
            INSERT INTO AccountWaste VALUES (2, 2, 2, 'E1', NULL, 7), (3, 3, 3, NULL, 'N1', 11);";

        private readonly WebSite m_objSite;

        public PageTests(WebSite p_objSite)
        {
            m_objSite = p_objSite;
            m_objSite.Rows(m_ROWS);
        }

        /// <summary>
        /// Reads the message by ID from the applet's resources, so the assertions follow the page's
        /// own text rather than a copy of it.
        /// </summary>
        private static string Text(string p_sMessageID)
        {
            return new ResourceManager(typeof(ManageAccountTradeWasteInformationApplet)).GetString(p_sMessageID);
        }

        /// <summary>
        /// For a new record, the start page is given an account service key and answers by opening
        /// the record page in a modal, which this follows.
        /// </summary>
        private Browser NewRecord(int p_iAccountServiceKey) { return m_objSite.Open("/Default.aspx?AccountServiceKey=" + p_iAccountServiceKey).Modal(); }

        /// <summary>
        /// For stored records, the start page takes one key or a comma-separated list and replaces
        /// itself with the record page.
        /// </summary>
        private Browser Record(string p_sKeys) { return m_objSite.Open("/Default.aspx?AccountTradeWasteKey=" + p_sKeys).Follow(); }

        [Fact]
        public void ANewRecordFromAnAccountService_ShowsItsAccountNameAndOnlyWasteType()
        {
            // Account service 2 lists only the GT type, with empty EPA and NP numbers and a net of
            // 0. Account service 3 lists no types at all.
            Browser objRecord = NewRecord(2);
            Assert.Equal("700", objRecord.Value("ebBillToAccount"));
            // The expected name is the account's party's first and last name columns joined by a
            // space.
            Assert.Equal("Ann Lee", objRecord.Value("ebName"));
            Assert.Equal("GT|Grease|K1|||0", objRecord.Grid("gdWasteTypes"));
            Assert.Equal("", NewRecord(3).Grid("gdWasteTypes"));
        }

        [Fact]
        public void AStoredRecordOpensInViewMode_AndABilledOneCannotBeUnlocked()
        {
            Browser objRecord = Record("2");
            Assert.Equal("CAR1", objRecord.Value("ebCarrierRegistration"));
            // The NULL second address line leaves no blank line, and town, state and postcode
            // share the last line.
            Assert.Equal("Haul Co\n1 Road\nTown,NSW 2000", objRecord.Value("ebAddress"));
            Assert.Equal("GT|Grease|K1|E1||7", objRecord.Grid("gdWasteTypes"));
            // A stored record opens read-only with no Save button. Edit unlocks it, except for
            // record 3, which has IsBilled set and stays locked.
            Assert.False(objRecord.IsEnabled("ebGross"));
            Assert.DoesNotContain("value=\"Save\"", objRecord.Html);
            Assert.True(objRecord.Click("Edit").IsEnabled("ebGross"));

            Assert.False(Record("3").Click("Edit").IsEnabled("ebGross"));
        }

        [Fact]
        public void NextAndFirst_MoveThroughTheKeysTheOpenerHandedIn()
        {
            Browser objRecord = Record("2,3");
            Assert.Equal("19", objRecord.Click("Next").Value("ebGross"));
            Assert.Equal("OIL|Oil|J1||N1|11", objRecord.Grid("gdWasteTypes"));
            Assert.Equal("15", objRecord.Click("First").Value("ebGross"));
            // In edit mode, Next first stores the Area typed on record 2 and only then moves on to
            // record 3.
            Assert.Equal("19", objRecord.Click("Edit").Click("Next", "ebArea", "Bay 9").Value("ebGross"));
            Assert.Equal("Bay 9", m_objSite.Scalar("SELECT Area FROM AccountTradeWaste WHERE AccountTradeWasteKey = 2"));
        }

        [Fact]
        public void EditThenUpdate_StoresTheChangeAndReturnsToViewMode()
        {
            Browser objRecord = Record("2").Click("Edit").Click("Update", "ebArea", "Bay 4");
            Assert.False(objRecord.IsEnabled("ebArea"));
            Assert.Equal("Bay 4", m_objSite.Scalar("SELECT Area FROM AccountTradeWaste WHERE AccountTradeWasteKey = 2"));
        }

        [Fact]
        public void ATypedCarrierRegistrationFillsTheCarrier_AndAnUnknownOneIsRefused()
        {
            // Typing part of a registration fills in the matching vehicle and its carrier's
            // address. Text that matches nothing gets the InvalidCarrierReg message beside the
            // box.
            Browser objRecord = NewRecord(2).Type("ebCarrierRegistration", "CA");
            Assert.Equal("CAR1", objRecord.Value("ebCarrierRegistration"));
            Assert.StartsWith("Haul Co", objRecord.Value("ebAddress"));
            Assert.Equal(Text("InvalidCarrierReg"), objRecord.Type("ebCarrierRegistration", "ZZ").Message("ebCarrierRegistration"));
        }

        [Fact]
        public void ATypedTrailerRegistrationFillsTheTrailerAndItsTare()
        {
            // A typed trailer registration brings in the trailer's own tare, 3, not the carrier's
            // 8.
            Browser objRecord = NewRecord(2).Type("ebTrailerRegistration", "TR");
            Assert.Equal("TRL1", objRecord.Value("ebTrailerRegistration"));
            Assert.Equal("3", objRecord.Value("ebTare"));
        }

        [Fact]
        public void AGrossOverTheVehiclesMaximumIsReported()
        {
            // CAR1's maximum is 20. A gross of 25 raises the ExceedsGVM alert, while 20 itself is
            // allowed.
            Browser objRecord = NewRecord(2).Type("ebCarrierRegistration", "CAR1");
            Assert.Contains(Text("ExceedsGVM"), objRecord.Type("ebGross", "25").Alerts);
            Assert.DoesNotContain(Text("ExceedsGVM"), objRecord.Type("ebGross", "20").Alerts);
        }

        [Fact]
        public void ADepartureAfterClosingSetsTheLateFee_AndOneInHoursClearsIt()
        {
            // Both times are set in one post, which is fired by the departure box. Leaving at
            // 18:00, after the 17:00 close, ticks the late fee and shows its two boxes. Changing
            // the departure to 10:00 unticks the fee and hides them again.
            Browser objRecord = NewRecord(2).Type("ebDeparted", "2026-12-07 18:00", "ebArrived", "2026-12-07 09:00");
            Assert.Equal("on", objRecord.Value("chkLateFee"));
            Assert.True(objRecord.Shows("ebLateFeeAmount") && objRecord.Shows("ebNominatedLateFee"));
            objRecord.Type("ebDeparted", "2026-12-07 10:00");
            Assert.Equal("", objRecord.Value("chkLateFee"));
            Assert.False(objRecord.Shows("ebLateFeeAmount"));
        }

        [Fact]
        public void ALateFeeNeedsANominatedFeeAndAnAmount()
        {
            // Saving is blocked until a late fee has a nominated line item and then an amount. The
            // two checks are reported one at a time, in that order, and no record is stored.
            Browser objRecord = NewRecord(2).Type("ebDeparted", "2026-12-07 18:00", "ebArrived", "2026-12-07 06:00");
            Assert.Equal(Text("InvalidCode"), objRecord.Click("Save").Message("ebNominatedLateFee"));
            // Selection 2 is the key of the LATE line item setup row.
            objRecord.Click("ebNominatedLateFee_lookup").Modal().Click("Choose", "gdResults$sel", "2");
            Assert.Equal(Text("InvalidAmount"), objRecord.ModalClosed().Click("Save").Message("ebLateFeeAmount"));
            Assert.Equal("0", m_objSite.Scalar("SELECT COUNT(*) FROM AccountTradeWaste WHERE AccountTradeWasteKey > 3"));
        }

        [Fact]
        public void TheCarrierPopup_PutsTheChosenCarrierItsTareAndAddressOnTheRecord()
        {
            Browser objRecord = NewRecord(2);
            // The lookup opens with the typed C as its filter, so only CAR1 is listed. Choosing
            // key 2 closes the popup with a call, and the opener must then post back to take in
            // the choice.
            Browser objPopup = objRecord.Click("ebCarrierRegistration_lookup", "ebCarrierRegistration", "C").Modal();
            Assert.Equal("CAR1|8|20|Haul Co", objPopup.Grid("gdResults"));
            Assert.True(objPopup.Click("Choose", "gdResults$sel", "2").ClosedWithCall);
            objRecord.ModalClosed();
            Assert.Equal("CAR1", objRecord.Value("ebCarrierRegistration"));
            Assert.Equal("8", objRecord.Value("ebTare"));
            Assert.StartsWith("Haul Co\n1 Road", objRecord.Value("ebAddress"));
        }

        [Fact]
        public void TheTrailerPopup_PutsTheChosenTrailerOnTheRecord()
        {
            Browser objRecord = NewRecord(2);
            Browser objPopup = objRecord.Click("ebTrailerRegistration_lookup").Modal();
            // With no text typed, the popup lists both vehicles, trailer and carrier alike.
            Assert.Equal("CAR1|8|20|Haul Co;TRL1|3|12|Haul Co", objPopup.Grid("gdResults"));
            objPopup.Click("Choose", "gdResults$sel", "3");
            Assert.Equal("TRL1", objRecord.ModalClosed().Value("ebTrailerRegistration"));
        }

        [Fact]
        public void TheAccountPopup_PutsTheChosenAccountAndItsResponsiblePartyOnTheRecord()
        {
            Browser objRecord = NewRecord(2);
            // The typed filter 8 leaves only account 800.
            Browser objPopup = objRecord.Click("ebBillToAccount_lookup", "ebBillToAccount", "8").Modal();
            Assert.Equal("800|Bo Ray", objPopup.Grid("gdResults"));
            objPopup.Click("Choose", "gdResults$sel", "3");
            objRecord.ModalClosed();
            Assert.Equal("800", objRecord.Value("ebBillToAccount"));
            Assert.Equal("Bo Ray", objRecord.Value("ebName"));
        }

        [Fact]
        public void TheLineItemPopup_NominatesTheChosenLateFee()
        {
            Browser objRecord = NewRecord(2).Type("ebDeparted", "2026-12-07 18:00", "ebArrived", "2026-12-07 09:00");
            Browser objPopup = objRecord.Click("ebNominatedLateFee_lookup").Modal();
            Assert.Equal("LATE|Late fee", objPopup.Grid("gdResults"));
            objPopup.Click("Choose", "gdResults$sel", "2");
            Assert.Equal("LATE", objRecord.ModalClosed().Value("ebNominatedLateFee"));
            objRecord.Click("Save", "ebLateFeeAmount", "50");
            // The new record takes key 4. The expected 50.0 shows that the amount comes back from
            // storage as a real number.
            Assert.Equal("2|50.0", m_objSite.Scalar("SELECT NominatedLineItemSetupKey || '|' || LateFeeAmount FROM AccountTradeWaste WHERE AccountTradeWasteKey = 4"));
        }

        [Fact]
        public void SavingChecksTheRequiredBoxesAndThatThereIsAWasteType()
        {
            // An empty required box gets the framework's 'A value is required.' message, and no
            // success alert is raised. Service 3 has an empty waste type grid, so saving it is
            // refused with WasteTypeRequired even when both times are given.
            Browser objRecord = NewRecord(2).Click("Save");
            Assert.Equal("A value is required.", objRecord.Message("ebArrived"));
            Assert.DoesNotContain(Text("SavedSuccessFully"), objRecord.Alerts);
            Assert.Contains(Text("WasteTypeRequired"), NewRecord(3).Click("Save", "ebArrived", "2026-12-07 09:00", "ebDeparted", "2026-12-07 10:00").Alerts);
            Assert.Equal("0", m_objSite.Scalar("SELECT COUNT(*) FROM AccountTradeWaste WHERE AccountTradeWasteKey > 3"));
        }

        [Fact]
        public void WasteTypesAreAddedChangedAndDeleted_AndTheTotalNetFollows()
        {
            Browser objRecord = NewRecord(3);
            Browser objWasteType = objRecord.Click("gdWasteTypes_add").Modal();
            Browser objPicker = objWasteType.Click("ebType_lookup").Modal();
            // The picker offers both types for service 3, even though its grid starts empty.
            Assert.Equal("GT|Grease;OIL|Oil", objPicker.Grid("gdAccountTWWasteTypes"));
            Assert.True(objPicker.Click("OK", "gdAccountTWWasteTypes$sel", "3").ClosedWithCall);
            Assert.Equal("Oil", objWasteType.ModalClosed().Value("ebDescription"));
            // A waste type needs an EPA certificate or an NP number. With neither, Save raises an
            // alert and the popup stays open.
            Assert.Contains(Text("EPAorNPNRequired"), objWasteType.Click("Save", "ebNet", "4").Alerts);
            Assert.True(objWasteType.Click("Save", "ebNet", "4", "ebEPACert", "E9").ClosedWithCall);
            Assert.Equal("OIL|Oil|J1|E9||4", objRecord.ModalClosed().Grid("gdWasteTypes"));

            objRecord.Click("gdWasteTypes_add").Modal().Click("Save", "ebType", "GT", "ebNet", "2.5", "ebNonPres", "N2");
            // The record's Net is the sum of its waste rows: 4 + 2.5 = 6.5.
            Assert.Equal("6.5", objRecord.ModalClosed().Value("ebNet"));

            // Grid rows are selected by trade waste field key, 3 for OIL and 2 for GT. Changing
            // OIL to 6 gives 6 + 2.5 = 8.5, and deleting GT then leaves 6.
            objWasteType = objRecord.Click("gdWasteTypes_change", "gdWasteTypes$sel", "3").Modal();
            Assert.Equal("4", objWasteType.Value("ebNet"));
            objWasteType.Click("Save", "ebNet", "6");
            Assert.Equal("OIL|Oil|J1|E9||6;GT|Grease|K1||N2|2.5", objRecord.ModalClosed().Grid("gdWasteTypes"));
            Assert.Equal("8.5", objRecord.Value("ebNet"));

            objRecord.Click("gdWasteTypes_delete", "gdWasteTypes$sel", "2");
            Assert.Equal("OIL|Oil|J1|E9||6", objRecord.Grid("gdWasteTypes"));
            Assert.Equal("6", objRecord.Value("ebNet"));
        }

        [Fact]
        public void SampleResultsAreAddedChangedAndDeleted()
        {
            Browser objRecord = NewRecord(2);
            Browser objResult = objRecord.Click("gdSampleResults_add").Modal();
            // A sample result cannot be saved without a sample type.
            Assert.Equal("A value is required.", objResult.Click("Save").Message("ebSampleType"));
            objResult.Click("Save", "ebSampleType", "BOD", "ebSampleUnits", "mg/L", "ebResult", "120");
            objRecord.ModalClosed().Click("gdSampleResults_add").Modal().Click("Save", "ebSampleType", "PH", "ebSampleUnits", "pH", "ebResult", "7");
            Assert.Equal("BOD|mg/L|120;PH|pH|7", objRecord.ModalClosed().Grid("gdSampleResults"));

            // The unsaved results are selected by keys 100 and 101, the first and second added.
            objResult = objRecord.Click("gdSampleResults_change", "gdSampleResults$sel", "100").Modal();
            Assert.Equal("120", objResult.Value("ebResult"));
            objResult.Click("Save", "ebResult", "140");
            Assert.Equal("BOD|mg/L|140;PH|pH|7", objRecord.ModalClosed().Grid("gdSampleResults"));

            Assert.Equal("BOD|mg/L|140", objRecord.Click("gdSampleResults_delete", "gdSampleResults$sel", "101").Grid("gdSampleResults"));
        }

        [Fact]
        public void SavingStoresTheRecordAndReopensItInViewMode_AndSaveAndCloseCloses()
        {
            Browser objRecord = NewRecord(2).Click("gdSampleResults_add");
            objRecord.Modal().Click("Save", "ebSampleType", "PH", "ebSampleUnits", "pH", "ebResult", "7");
            // The record is stored with the service's GT waste row, although its net is 0,
            // together with the one result. After the success alert, the page replaces itself with
            // the stored record in view mode.
            objRecord.ModalClosed().Click("Save", "ebArrived", "2026-12-07 09:00", "ebDeparted", "2026-12-07 10:00", "ebFacility", "NTH");
            Assert.Contains(Text("SavedSuccessFully"), objRecord.Alerts);
            objRecord.Follow();
            Assert.False(objRecord.IsEnabled("ebArrived"));
            Assert.Equal("2026-12-07 10:00", objRecord.Value("ebDeparted"));
            Assert.Equal("PH|pH|7", objRecord.Grid("gdSampleResults"));
            Assert.Equal("1|1|700", m_objSite.Scalar("SELECT (SELECT COUNT(*) FROM AccountWaste WHERE AccountTradeWasteKey = 4) || '|' || COUNT(*) || '|' || a.Number"
                + " FROM AccountWasteResult r JOIN AccountTradeWaste t ON t.AccountTradeWasteKey = r.AccountTradeWasteKey JOIN Account a ON a.AccountKey = t.AccountKey WHERE t.AccountTradeWasteKey = 4"));

            // Save and close stores key 5 and closes the window. The docket number is the facility
            // code followed by the key: NTH4 for the first record, and just 5 when no facility was
            // given.
            Assert.True(NewRecord(2).Click("Save and close", "ebArrived", "2026-12-07 09:00", "ebDeparted", "2026-12-07 10:00").Closed);
            Assert.Equal("5", m_objSite.Scalar("SELECT MAX(AccountTradeWasteKey) FROM AccountTradeWaste"));
            Assert.Equal("NTH4,5", m_objSite.Scalar("SELECT group_concat(DocketNumber) FROM (SELECT DocketNumber FROM AccountTradeWaste WHERE AccountTradeWasteKey > 3 ORDER BY AccountTradeWasteKey)"));
        }
    }
}
