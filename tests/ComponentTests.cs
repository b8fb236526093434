/*
 * Checks the AccountTradeWaste record and the vehicle registration collection directly against a
 * SQLite database file, without going through the pages. Each test instance gets its own temporary
 * file. The constructor points the static Database.ConnectionString at that file, and Dispose
 * deletes it. Rows seeds data before a test acts, and Stored flattens a query's result so it can
 * be compared with one expected string.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>
    /// The business components' storage rules, on a database made from the shipped schema.
    /// </summary>
    public class ComponentTests : IDisposable
    {
        /// <summary>
        /// A new GUID is made for each instance, and xUnit builds a new instance for every test, so
        /// every test writes to a different file.
        /// </summary>
        private readonly string m_sFile = Path.Combine(Path.GetTempPath(), "tradewaste-" + Guid.NewGuid().ToString("N") + ".db");

        public ComponentTests() { Database.ConnectionString = "Data Source=" + m_sFile; }

        public void Dispose() { File.Delete(m_sFile); }

        private static void Rows(string p_sSql)
        {
            using (Mono.Data.Sqlite.SqliteConnection objConnection = Database.Open()) { Database.Execute(objConnection, null, p_sSql); }
        }

        /// <summary>
        /// Cells are joined by '|' and rows by ';'. A NULL cell comes back as DBNull and joins as
        /// an empty string, so a NULL middle column shows as '||'.
        /// </summary>
        private static string Stored(string p_sSql)
        {
            return string.Join(";", Database.Query(p_sSql).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void ManageAccountTradeWaste_StoresRowsByTheirStatus_AndASecondSaveRepeatsNothing()
        {
            Rows("INSERT INTO TradeWasteType VALUES (2, 'GT', 'Grease', 'K1'); INSERT INTO TradeWasteField VALUES (2, 2), (3, 2);");
            DataTable dtWaste = new DataTable();
            // These are the columns the component reads. Names ending in key or Key are typed int
            // and the rest are text, so row status, net and codes travel as strings.
            foreach (string sColumn in new[] { "gcTradeWasteFieldkey", "gcAccountWasteKey", "gcType", "gcDescription", "gcEPACat", "gcEPACart", "gcNonPres", "gcNet", "gcRowStatus" })
            {
                dtWaste.Columns.Add(sColumn, sColumn.EndsWith("key") || sColumn.EndsWith("Key") ? typeof(int) : typeof(string));
            }
            DataTable dtResults = new DataTable();
            foreach (string sColumn in new[] { "gcAccountWasteResultKey", "gcSampleType", "gcUnits", "gcResult", "gcSampleRowStatus" })
            {
                dtResults.Columns.Add(sColumn, sColumn.EndsWith("Key") ? typeof(int) : typeof(string));
            }
            // Each waste row holds the trade waste field key, an account waste key of 0 for a row
            // not yet stored, the type and then the text columns. The first row carries E1 in
            // gcEPACart, which the final query expects as EPANumber, and the second carries N1 in
            // gcNonPres.
            dtWaste.Rows.Add(2, 0, "GT", "", "", "E1", "", "4", "ADD");
            dtWaste.Rows.Add(3, 0, "GT", "", "", "", "N1", "2", "ADD");
            dtResults.Rows.Add(0, "PH", "pH", "7", "ADD");
            dtResults.Rows.Add(0, "BOD", "mg/L", "90", "ADD");
            AccountTradeWaste objRecord = new AccountTradeWaste();
            DataSet dsRecord = new DataSet();
            dsRecord.Tables.Add(dtWaste);
            dsRecord.Tables.Add(dtResults);

            // After saving, the record has a key and both waste rows' status is back to NONE, so a
            // later save does not add them again.
            Assert.True(objRecord.ManageAccountTradeWaste(dsRecord).IsSuccess);
            Assert.True(objRecord.AccountTradeWasteKey > 1);
            Assert.Equal("NONE;NONE", string.Join(";", dtWaste.Rows.Cast<DataRow>().Select(r => r["gcRowStatus"])));

            // Second round: one update and one delete in each table plus a new result. The data
            // set is saved twice, and the second save must store nothing more.
            dtWaste.Rows[0]["gcNet"] = "9";
            dtWaste.Rows[0]["gcRowStatus"] = "UPDATE";
            dtWaste.Rows[1]["gcRowStatus"] = "DELETE";
            dtResults.Rows[0]["gcResult"] = "8";
            dtResults.Rows[0]["gcSampleRowStatus"] = "UPDATE";
            dtResults.Rows[1]["gcSampleRowStatus"] = "DELETE";
            dtResults.Rows.Add(0, "TSS", "mg/L", "30", "ADD");
            Assert.True(objRecord.ManageAccountTradeWaste(dsRecord).IsSuccess);
            Assert.True(objRecord.ManageAccountTradeWaste(dsRecord).IsSuccess);

            // Expected outcome: one record and only the updated waste row, with net changed from 4
            // to 9 and an empty NP number. The results are PH now at 8 and the added TSS, with BOD
            // deleted, and every one points at the record's key.
            Assert.Equal("1", Stored("SELECT COUNT(*) FROM AccountTradeWaste"));
            Assert.Equal("2|E1||9", Stored("SELECT TradeWasteFieldKey, EPANumber, NPNumber, Net FROM AccountWaste"));
            Assert.Equal("PH|pH|8;TSS|mg/L|30", Stored("SELECT SampleTypeCode, SampleUnitCode, ResultValue FROM AccountWasteResult ORDER BY AccountWasteResultKey"));
            Assert.Equal(objRecord.AccountTradeWasteKey.ToString(), Stored("SELECT DISTINCT AccountTradeWasteKey FROM AccountWasteResult"));
        }

        [Fact]
        public void LoadByKey_OfAKeyThatIsNotStored_LeavesTheRecordEmpty()
        {
            Rows("INSERT INTO AccountTradeWaste (AccountTradeWasteKey, Gross) VALUES (2, 5);");
            AccountTradeWaste objRecord = new AccountTradeWaste { AccountTradeWasteKey = 2 };
            Assert.True(objRecord.LoadByKey().IsSuccess);
            Assert.True(objRecord.IsLoaded);
            Assert.Equal(5, objRecord.Gross);

            // Key 9 has no row. The load still reports success, but it clears IsLoaded and resets
            // the Gross of 5 left over from key 2 to 0.
            objRecord.AccountTradeWasteKey = 9;
            Assert.True(objRecord.LoadByKey().IsSuccess);
            Assert.False(objRecord.IsLoaded);
            Assert.Equal(0, objRecord.Gross);
        }

        [Fact]
        public void LoadTWVehicleReg_FindsTheRegistrationsThatBeginWithTheText_InNumberOrder()
        {
            // Searching for AB should return only AB1 and AB2. XAB does not begin with AB, ab3
            // differs in case and A%B does not begin with AB either. AB1 comes before AB2 although
            // its key is higher, so the order follows the registration text.
            Rows("INSERT INTO TWVehicleReg (TWVehicleRegKey, RegistrationNumber) VALUES (2, 'AB2'), (3, 'XAB'), (4, 'AB1'), (5, 'ab3'), (6, 'A%B');");
            TWVehicleRegCollection objRegs = new TWVehicleRegCollection();
            Assert.True(objRegs.LoadTWVehicleReg("AB").IsSuccess);
            Assert.Equal(new[] { "AB1", "AB2" }, objRegs.Select(r => r.RegistrationNumber));
        }
    }
}
