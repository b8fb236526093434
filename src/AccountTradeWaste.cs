/*
 * Holds one trade waste delivery and moves it between its properties and SQLite through the static
 * Database helper. LoadByKey fills the properties from the row of AccountTradeWasteKey, then loads
 * the linked account and vehicle registration in full. ManageAccountTradeWaste writes the
 * properties back and applies the statuses of two grid tables, waste lines and sample results, in
 * one transaction. Changes to this object's key and to the grid rows are queued as actions and run
 * only after the commit, so a failed save leaves both as they were. Times are stored as invariant
 * text in one fixed layout.
 */
namespace Welririx.Billing {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;
    using Mono.Data.Sqlite;
    using Welririx.Core;
    using Welririx.Core.Business;

    /// <summary>
    /// A trade waste delivery record, with its waste lines and sample results.
    /// </summary>
    public class AccountTradeWaste : IAccountTradeWaste, IComponent {

        #region Private Constants

        /// <summary>
        /// Shared by CastToDateTime on read and FormatDateTime on write, so text written by one is
        /// what the other parses.
        /// </summary>
        private const string m_DATEFORMAT = "yyyy-MM-dd HH:mm:ss";

        #endregion

        #region Constructors

        public AccountTradeWaste() {
            // Clear gives every linked object a fresh instance, so these properties are not null
            // before the first load.
            Clear();
        }

        #endregion

        #region Properties

        public int AccountTradeWasteKey { get; set; }
        public bool IsLoaded { get; private set; }
        public ITWVehicleReg TWVehicleReg { get; private set; }
        public int TrailerReg { get; set; }
        public double Tare { get; set; }
        public double Gross { get; set; }
        public double Net { get; set; }
        public DateTime InDateTime { get; set; }
        public DateTime OutDateTime { get; set; }
        public bool IsLateFee { get; set; }
        public double LateFeeAmount { get; set; }
        public bool IsBilled { get; private set; }
        public string DocketNumber { get; set; }
        public string Area { get; set; }
        public string SpecificLocation { get; set; }
        public string PurchaseOrder { get; set; }
        public string OriginOfWaste { get; set; }
        public string AdditionalNotes { get; set; }
        public string Officer { get; set; }
        public string Appearance { get; set; }
        public string Odor { get; set; }
        public string UOM { get; set; }
        public bool ManifestAttached { get; set; }
        public Account Account { get; private set; }
        public AccountService AccountService { get; private set; }
        public Facility Facility { get; private set; }
        public Contact Contact { get; private set; }
        public LineItemSetup NominatedOneoff { get; private set; }

        /// <summary>
        /// The key that the next record inserted gets.
        /// </summary>
        public int NextAccountTradeWasteKey {
            // Reads the last key SQLite handed out for this table from its sqlite_sequence
            // bookkeeping table and adds one; a stored seq of 41 gives 42.
            get { return Converter.CastToInt(Database.Query("SELECT seq + 1 FROM sqlite_sequence WHERE name = 'AccountTradeWaste'").Rows[0][0]); }
        }

        #endregion

        /// <summary>
        /// Loads the record of AccountTradeWasteKey; a key that is not stored leaves the record empty.
        /// </summary>
        public Result LoadByKey() {
            Result result = Result.Success;
            // Clear resets AccountTradeWasteKey along with everything else, so the key is kept
            // here and put back, leaving the object pointing at the requested record even when no
            // row is found.
            int iKey = AccountTradeWasteKey;
            Clear();
            AccountTradeWasteKey = iKey;
            // The LEFT JOIN brings the nominated line item's code along without requiring one, so
            // a record whose NominatedLineItemSetupKey matches no setup still loads.
            DataTable dtRecord = Database.Query("SELECT atw.*, li.Code AS NominatedCode FROM AccountTradeWaste atw"
                + " LEFT JOIN LineItemSetup li ON li.LineItemSetupKey = atw.NominatedLineItemSetupKey WHERE atw.AccountTradeWasteKey = @Key", "@Key", iKey);
            if(dtRecord.Rows.Count > 0) {
                DataRow drRecord = dtRecord.Rows[0];
                // IsLoaded is set only here, so it stays false after Clear whenever the key
                // matches no row.
                IsLoaded = true;
                TrailerReg = Converter.CastToInt(drRecord["TrailerRegKey"]);
                Tare = Converter.CastToDouble(drRecord["Tare"]);
                Gross = Converter.CastToDouble(drRecord["Gross"]);
                Net = Converter.CastToDouble(drRecord["Net"]);
                InDateTime = CastToDateTime(drRecord["InDateTime"]);
                OutDateTime = CastToDateTime(drRecord["OutDateTime"]);
                // Flags are stored as integers and any nonzero value reads as true, matching the 1
                // or 0 that ManageAccountTradeWaste writes.
                IsLateFee = Converter.CastToInt(drRecord["IsLateFee"]) != 0;
                LateFeeAmount = Converter.CastToDouble(drRecord["LateFeeAmount"]);
                IsBilled = Converter.CastToInt(drRecord["IsBilled"]) != 0;
                DocketNumber = Converter.CastToString(drRecord["DocketNumber"]);
                Area = Converter.CastToString(drRecord["Area"]);
                SpecificLocation = Converter.CastToString(drRecord["SpecificLocation"]);
                PurchaseOrder = Converter.CastToString(drRecord["PurchaseOrder"]);
                OriginOfWaste = Converter.CastToString(drRecord["OriginOfWaste"]);
                AdditionalNotes = Converter.CastToString(drRecord["AdditionalNotes"]);
                Officer = Converter.CastToString(drRecord["Officer"]);
                Appearance = Converter.CastToString(drRecord["Appearance"]);
                Odor = Converter.CastToString(drRecord["Odor"]);
                UOM = Converter.CastToString(drRecord["UOM"]);
                ManifestAttached = Converter.CastToInt(drRecord["ManifestAttached"]) != 0;
                // Facility, Contact, NominatedOneoff and AccountService get only their stored key
                // or code; only Account and TWVehicleReg are loaded in full below.
                Facility.ShortCode = Converter.CastToString(drRecord["FacilityShortCode"]);
                Contact.ContactKey = Converter.CastToInt(drRecord["ContactKey"]);
                NominatedOneoff.LineItemSetupKey = Converter.CastToInt(drRecord["NominatedLineItemSetupKey"]);
                NominatedOneoff.Code = Converter.CastToString(drRecord["NominatedCode"]);
                AccountService.AccountServiceKey = Converter.CastToInt(drRecord["AccountServiceKey"]);
                Account.AccountKey = Converter.CastToInt(drRecord["AccountKey"]);
                // The nested loads add their results to this method's result, so their errors
                // reach the caller.
                result += Account.LoadByKey();
                TWVehicleReg.TWVehicleRegKey = Converter.CastToInt(drRecord["TWVehicleRegKey"]);
                result += TWVehicleReg.LoadByKey();
            }
            return result;
        }

        /// <summary>
        /// Stores the record (inserted when its key is 1 or less, else updated) with the waste lines of
        /// table 0 and the sample results of table 1 by their status: ADD inserted, UPDATE updated,
        /// DELETE deleted, NONE left. All in one transaction; afterwards the rows read as stored.
        /// </summary>
        public Result ManageAccountTradeWaste(DataSet p_dsAccountTradeWaste) {
            Result result = Result.Success;
            List<Action> lstStored = new List<Action>();
            // The account is matched by Number first; when a row exists its key is stored, and
            // Account.AccountKey is used as given only when no account has that number.
            DataTable dtAccount = Database.Query("SELECT AccountKey FROM Account WHERE Number = @Number", "@Number", Account.Number);
            // Name and value pairs: Database.Insert and Update take the column names from these
            // names minus their @, so each must match a column of AccountTradeWaste. IsBilled is
            // not among them, so saving never changes it.
            object[] objValues = {
                "@AccountKey", dtAccount.Rows.Count > 0 ? Converter.CastToInt(dtAccount.Rows[0][0]) : Account.AccountKey,
                "@AccountServiceKey", AccountService.AccountServiceKey, "@TWVehicleRegKey", TWVehicleReg.TWVehicleRegKey,
                "@TrailerRegKey", TrailerReg, "@ContactKey", Contact.ContactKey, "@NominatedLineItemSetupKey", NominatedOneoff.LineItemSetupKey,
                "@FacilityShortCode", Facility.ShortCode, "@DocketNumber", DocketNumber, "@Area", Area, "@SpecificLocation", SpecificLocation,
                "@PurchaseOrder", PurchaseOrder, "@OriginOfWaste", OriginOfWaste, "@AdditionalNotes", AdditionalNotes, "@Officer", Officer,
                "@Appearance", Appearance, "@Odor", Odor, "@UOM", UOM, "@ManifestAttached", ManifestAttached ? 1 : 0,
                "@Gross", Gross, "@Tare", Tare, "@Net", Net, "@InDateTime", FormatDateTime(InDateTime), "@OutDateTime", FormatDateTime(OutDateTime),
                "@IsLateFee", IsLateFee ? 1 : 0, "@LateFeeAmount", LateFeeAmount };
            try {
                // One connection and transaction carry the record and both grid tables; disposing
                // the transaction without reaching Commit discards every statement made so far.
                using(SqliteConnection objConnection = Database.Open())
                using(SqliteTransaction objTransaction = objConnection.BeginTransaction()) {
                    int iKey = AccountTradeWasteKey;
                    if(iKey <= 1) {
                        iKey = Database.Insert(objConnection, objTransaction, "AccountTradeWaste", objValues);
                        // The new key is copied to a local and assigned only by the queued action,
                        // so AccountTradeWasteKey keeps its old value if the commit never happens,
                        // and a retry inserts again instead of updating a row that was rolled
                        // back.
                        int iNewKey = iKey;
                        lstStored.Add(() => AccountTradeWasteKey = iNewKey);
                    }
                    else {
                        Database.Update(objConnection, objTransaction, "AccountTradeWaste", "AccountTradeWasteKey", iKey, objValues);
                    }
                    // Both grids link their new rows to iKey, which after an insert is the key
                    // just issued inside this same transaction.
                    SaveRows(objConnection, objTransaction, iKey, p_dsAccountTradeWaste.Tables[0], "gcRowStatus", "gcAccountWasteKey", "AccountWaste", "AccountWasteKey",
                        r => new object[] { "@TradeWasteFieldKey", r["gcTradeWasteFieldkey"], "@EPANumber", r["gcEPACart"], "@NPNumber", r["gcNonPres"], "@Net", Converter.CastToDouble(r["gcNet"]) },
                        lstStored);
                    SaveRows(objConnection, objTransaction, iKey, p_dsAccountTradeWaste.Tables[1], "gcSampleRowStatus", "gcAccountWasteResultKey", "AccountWasteResult", "AccountWasteResultKey",
                        r => new object[] { "@SampleTypeCode", r["gcSampleType"], "@SampleUnitCode", r["gcUnits"], "@ResultValue", Converter.CastToDouble(r["gcResult"]) },
                        lstStored);
                    objTransaction.Commit();
                }
                // Runs only after Commit returns, setting the new record key, clearing ADD and
                // UPDATE statuses and dropping deleted rows; if any statement threw, none of this
                // runs and the grids keep their pending statuses.
                lstStored.ForEach(a => a());
            }
            catch(DbException ex) {
                // Only database errors become an error result; any other exception, such as a grid
                // column that does not exist, passes to the caller after the transaction is
                // discarded.
                result += new Result(this, 0, ResultSeverity.Error, "Unable to save the account trade waste: " + ex.Message);
            }
            return result;
        }

        #region Private

        /// <summary>
        /// Stores the rows of one grid table by their status; what the rows become once stored is
        /// left in p_lstStored, to run after the commit.
        /// </summary>
        private static void SaveRows(SqliteConnection p_objConnection, SqliteTransaction p_objTransaction, int p_iAccountTradeWasteKey, DataTable p_dtRows,
                                     string p_sStatusColumn, string p_sKeyColumn, string p_sTable, string p_sTableKey, Func<DataRow, object[]> p_fnValues, List<Action> p_lstStored) {
            foreach(DataRow drRow in p_dtRows.Rows.Cast<DataRow>().ToList()) {
                string sStatus = Converter.CastToString(drRow[p_sStatusColumn]);
                // The key cell is read for every row but used only by UPDATE and DELETE; an ADD
                // row gets its key from the insert.
                int iRowKey = Converter.CastToInt(drRow[p_sKeyColumn]);
                // Statuses are compared exactly, so any other value, including NONE, leaves the
                // row untouched.
                if(sStatus == "ADD") {
                    // The parent key is put in front of the grid values so each new row is linked
                    // to the record; updates leave that stored link as it is.
                    int iNewKey = Database.Insert(p_objConnection, p_objTransaction, p_sTable,
                        new object[] { "@AccountTradeWasteKey", p_iAccountTradeWasteKey }.Concat(p_fnValues(drRow)).ToArray());
                    // Each queued action captures this iteration's row and new key; an insert that
                    // yields key 57 later writes 57 into the key column and NONE into the status.
                    p_lstStored.Add(() => { drRow[p_sKeyColumn] = iNewKey; drRow[p_sStatusColumn] = "NONE"; });
                }
                else if(sStatus == "UPDATE") {
                    Database.Update(p_objConnection, p_objTransaction, p_sTable, p_sTableKey, iRowKey, p_fnValues(drRow));
                    p_lstStored.Add(() => drRow[p_sStatusColumn] = "NONE");
                }
                else if(sStatus == "DELETE") {
                    Database.Execute(p_objConnection, p_objTransaction, "DELETE FROM " + p_sTable + " WHERE " + p_sTableKey + " = @Key", "@Key", iRowKey);
                    // The row is removed from the table rather than marked deleted, so after the
                    // save it is gone from the grid entirely.
                    p_lstStored.Add(() => p_dtRows.Rows.Remove(drRow));
                }
            }
        }

        /// <summary>
        /// Resets every property to the NullDefault values and replaces the linked objects with new
        /// instances, so nothing from an earlier load stays attached to this record.
        /// </summary>
        private void Clear() {
            IsLoaded = false;
            AccountTradeWasteKey = TrailerReg = NullDefault.IntDefault;
            Tare = Gross = Net = LateFeeAmount = NullDefault.DoubleDefault;
            InDateTime = OutDateTime = DateTime.MinValue;
            IsLateFee = IsBilled = ManifestAttached = NullDefault.BoolDefault;
            DocketNumber = Area = SpecificLocation = PurchaseOrder = OriginOfWaste = AdditionalNotes = Officer = Appearance = Odor = UOM = NullDefault.StringDefault;
            TWVehicleReg = new TWVehicleReg();
            Account = new Account();
            AccountService = new AccountService();
            Facility = new Facility();
            Contact = new Contact();
            NominatedOneoff = new LineItemSetup();
        }

        private static DateTime CastToDateTime(object p_objValue) {
            DateTime dtValue;
            // Needs the exact layout; text with fractional seconds, a T separator or any other
            // shape yields DateTime.MinValue rather than an exception.
            return DateTime.TryParseExact(Converter.CastToString(p_objValue), m_DATEFORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue) ? dtValue : DateTime.MinValue;
        }

        private static object FormatDateTime(DateTime p_dtValue) {
            // MinValue stands for an unset time and becomes null, which Database sends as DBNull,
            // so the column holds NULL rather than text for the smallest date.
            return p_dtValue == DateTime.MinValue ? null : p_dtValue.ToString(m_DATEFORMAT, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
