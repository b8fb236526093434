/*
 * Defines the smaller records a trade waste delivery links to, and loaders that fill them from the
 * database through Database.Query. The loaders clear their list or replace their child objects
 * before reading, run one parameterised query and copy the columns through Converter, so a key or
 * search text that matches nothing gives an empty object or list rather than an error result.
 * Searches match the start of a code or number. TradeWasteField.Read and TWVehicleReg.m_SELECT
 * with its Read are shared, so single loads and list loads map the same columns the same way.
 */
namespace Welririx.Billing {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Business;

    #region Parts

    /// <summary>
    /// A billing account with its responsible party.
    /// </summary>
    public class Account {
        public int AccountKey { get; set; }
        public string Number { get; set; } = NullDefault.StringDefault;
        public bool IsLoaded { get; private set; }
        /// <summary>
        /// Starts as an empty party and is replaced on every Load, so it is not null.
        /// </summary>
        public ResponsibleParty ResponsibleParty { get; private set; } = new ResponsibleParty();

        /// <summary>
        /// Loads the account of AccountKey.
        /// </summary>
        public Result LoadByKey() {
            return Load("a.AccountKey = @Value", AccountKey);
        }

        /// <summary>
        /// Loads the account by its number.
        /// </summary>
        public Result LoadByID() {
            return Load("a.Number = @Value", Number);
        }

        private Result Load(string p_sWhere, object p_objValue) {
            Result result = Result.Success;
            // The LEFT JOIN keeps an account with no responsible party, whose party fields then
            // come from NULL columns; if several rows match, only the first is read.
            DataTable dtAccount = Database.Query("SELECT a.AccountKey, a.Number, rp.ResponsiblePartyKey, rp.FirstName, rp.LastName, rp.FullName FROM Account a"
                + " LEFT JOIN ResponsibleParty rp ON rp.ResponsiblePartyKey = a.ResponsiblePartyKey WHERE " + p_sWhere, "@Value", p_objValue);
            IsLoaded = dtAccount.Rows.Count > 0;
            // The party is replaced before the check, so a miss leaves an empty party, while
            // AccountKey and Number keep whatever the caller set.
            ResponsibleParty = new ResponsibleParty();
            if(IsLoaded) {
                DataRow drAccount = dtAccount.Rows[0];
                AccountKey = Converter.CastToInt(drAccount["AccountKey"]);
                Number = Converter.CastToString(drAccount["Number"]);
                ResponsibleParty.ResponsiblePartyKey = Converter.CastToInt(drAccount["ResponsiblePartyKey"]);
                ResponsibleParty.FirstName = Converter.CastToString(drAccount["FirstName"]);
                ResponsibleParty.LastName = Converter.CastToString(drAccount["LastName"]);
                ResponsibleParty.FullName = Converter.CastToString(drAccount["FullName"]);
            }
            return result;
        }
    }

    /// <summary>
    /// Accounts found by the start of their number, for the account number search.
    /// </summary>
    public class AccountCollection : List<Account>, IComponent {
        /// <summary>
        /// Loads the accounts whose number begins with the text, ordered by number.
        /// </summary>
        public Result LoadByNumber(string p_sNumber) {
            Result result = Result.Success;
            Clear();
            // substr(Number, 1, length(@Number)) = @Number is a prefix match: text 12 finds 12,
            // 1200 and 12A but not 312. A null argument is replaced with
            // NullDefault.StringDefault.
            foreach(DataRow drRow in Database.Query("SELECT AccountKey FROM Account WHERE substr(Number, 1, length(@Number)) = @Number ORDER BY Number",
                    "@Number", p_sNumber ?? NullDefault.StringDefault).Rows) {
                Account objAccount = new Account { AccountKey = Converter.CastToInt(drRow["AccountKey"]) };
                // Only the key comes from the search query; each account is then reloaded through
                // LoadByKey, so n matches cost n + 1 queries, and every reload's result is added
                // to this one.
                result += objAccount.LoadByKey();
                Add(objAccount);
            }
            return result;
        }
    }

    /// <summary>
    /// The person responsible for an account.
    /// </summary>
    public class ResponsibleParty {
        public int ResponsiblePartyKey { get; set; }
        public string FirstName { get; set; } = NullDefault.StringDefault;
        public string LastName { get; set; } = NullDefault.StringDefault;
        public string FullName { get; set; } = NullDefault.StringDefault;

        /// <summary>
        /// Stores the full name.
        /// </summary>
        public Result Update() {
            Result result = Result.Success;
            // Opens its own connection and passes no transaction, so the single UPDATE stands on
            // its own; only FullName is written, and the result is Success whenever nothing
            // throws.
            using(Mono.Data.Sqlite.SqliteConnection objConnection = Database.Open()) {
                Database.Update(objConnection, null, "ResponsibleParty", "ResponsiblePartyKey", ResponsiblePartyKey, "@FullName", FullName);
            }
            return result;
        }
    }

    /// <summary>
    /// A service of an account.
    /// </summary>
    public class AccountService : IAccountService, IComponent {
        public int AccountServiceKey { get; set; }
        /// <summary>
        /// Replaced on each LoadByKey and by CopyFrom, so a service object always has an account to
        /// read, even an empty one.
        /// </summary>
        public Account Account { get; private set; } = new Account();

        /// <summary>
        /// Loads the service of AccountServiceKey with its account.
        /// </summary>
        public Result LoadByKey() {
            Result result = Result.Success;
            DataTable dtService = Database.Query("SELECT AccountKey FROM AccountService WHERE AccountServiceKey = @Key", "@Key", AccountServiceKey);
            // Replaced before the query, so an unknown service key leaves an empty account instead
            // of one from an earlier load.
            Account = new Account();
            if(dtService.Rows.Count > 0) {
                Account.AccountKey = Converter.CastToInt(dtService.Rows[0]["AccountKey"]);
                result += Account.LoadByKey();
            }
            return result;
        }

        /// <summary>
        /// Takes the key and account of another service.
        /// </summary>
        public void CopyFrom(IComponent p_objSource) {
            // The cast throws InvalidCastException for any source that is not an AccountService.
            AccountService objSource = (AccountService)p_objSource;
            AccountServiceKey = objSource.AccountServiceKey;
            // The Account instance is shared with the source rather than copied, so later changes
            // through either service show in both.
            Account = objSource.Account;
        }
    }

    /// <summary>
    /// A contact's name.
    /// </summary>
    public class Identity {
        public string FullName { get; set; } = NullDefault.StringDefault;
    }

    /// <summary>
    /// A contact with its address.
    /// </summary>
    public class Contact {
        public int ContactKey { get; set; }
        public Identity Identity { get; private set; } = new Identity();
        public string AddressLine1 { get; set; } = NullDefault.StringDefault;
        public string AddressLine2 { get; set; } = NullDefault.StringDefault;
        public string City { get; set; } = NullDefault.StringDefault;
        public string State { get; set; } = NullDefault.StringDefault;
        public string PostalCode { get; set; } = NullDefault.StringDefault;
    }

    /// <summary>
    /// The facility that took a delivery.
    /// </summary>
    public class Facility {
        public string ShortCode { get; set; } = NullDefault.StringDefault;
    }

    /// <summary>
    /// A line item setup: a charge that can be billed.
    /// </summary>
    public class LineItemSetup {
        public int LineItemSetupKey { get; set; }
        public string Code { get; set; } = NullDefault.StringDefault;
        public string Description { get; set; } = NullDefault.StringDefault;
    }

    /// <summary>
    /// Line item setups found for the line item search.
    /// </summary>
    public class LineItemSetupCollection : List<LineItemSetup>, IComponent {
        /// <summary>
        /// Loads the setups of that type, billing family and one-off option whose code begins with the text.
        /// </summary>
        public Result Load(LineItemSetupTypeIndicator p_TypeIndicator, string p_sCode, BillingFamily p_BillingFamily, LineItemSetupOneOffOption p_OneOffOption) {
            Result result = Result.Success;
            Clear();
            // The three enum arguments are compared by their ToString names, so the stored
            // TypeIndicator, BillingFamily and OneOffOption text must equal the member names; Code
            // is matched by prefix and the list is ordered by code.
            foreach(DataRow drRow in Database.Query("SELECT LineItemSetupKey, Code, Description FROM LineItemSetup WHERE TypeIndicator = @TypeIndicator"
                    + " AND BillingFamily = @BillingFamily AND OneOffOption = @OneOffOption AND substr(Code, 1, length(@Code)) = @Code ORDER BY Code",
                    "@TypeIndicator", p_TypeIndicator.ToString(), "@BillingFamily", p_BillingFamily.ToString(), "@OneOffOption", p_OneOffOption.ToString(),
                    "@Code", p_sCode ?? NullDefault.StringDefault).Rows) {
                // Rows are mapped directly, so the whole search takes one query.
                Add(new LineItemSetup {
                    LineItemSetupKey = Converter.CastToInt(drRow["LineItemSetupKey"]),
                    Code = Converter.CastToString(drRow["Code"]),
                    Description = Converter.CastToString(drRow["Description"]) });
            }
            return result;
        }
    }

    public class TradeWasteType {
        public string Code { get; set; } = NullDefault.StringDefault;
        public string Description { get; set; } = NullDefault.StringDefault;
        public string EPACategory { get; set; } = NullDefault.StringDefault;
    }

    /// <summary>
    /// A trade waste field: a waste type that services may allow.
    /// </summary>
    public class TradeWasteField {
        public int TradeWasteFieldKey { get; set; }
        /// <summary>
        /// The internal setter lets the waste line and allowed field loaders set the type straight
        /// from their joined rows without a LoadByKey per item.
        /// </summary>
        public TradeWasteType TradeWasteType { get; internal set; } = new TradeWasteType();

        /// <summary>
        /// Loads the waste type of TradeWasteFieldKey.
        /// </summary>
        public Result LoadByKey() {
            Result result = Result.Success;
            // The inner JOIN needs a matching TradeWasteType; a field with no type, or no field at
            // all, gives an empty TradeWasteType.
            DataTable dtField = Database.Query("SELECT tt.Code, tt.Description, tt.EPACategory FROM TradeWasteField tf"
                + " JOIN TradeWasteType tt ON tt.TradeWasteTypeKey = tf.TradeWasteTypeKey WHERE tf.TradeWasteFieldKey = @Key", "@Key", TradeWasteFieldKey);
            TradeWasteType = dtField.Rows.Count > 0 ? Read(dtField.Rows[0]) : new TradeWasteType();
            return result;
        }

        /// <summary>
        /// Maps the Code, Description and EPACategory columns of any row that has them; the waste
        /// line and allowed field queries select exactly these names so they can reuse it.
        /// </summary>
        internal static TradeWasteType Read(DataRow p_drRow) {
            return new TradeWasteType {
                Code = Converter.CastToString(p_drRow["Code"]),
                Description = Converter.CastToString(p_drRow["Description"]),
                EPACategory = Converter.CastToString(p_drRow["EPACategory"]) };
        }
    }

    public class SampleType {
        public string Code { get; set; } = NullDefault.StringDefault;
    }

    public class SampleUnit {
        public string Code { get; set; } = NullDefault.StringDefault;
    }

    #endregion

    #region Waste Lines and Sample Results

    /// <summary>
    /// A waste type line of a trade waste record.
    /// </summary>
    public class AccountWaste : IAccountWaste, IComponent {
        public int AccountWasteKey { get; set; }
        public TradeWasteField TradeWasteField { get; private set; } = new TradeWasteField();
        public string EPANumber { get; set; } = NullDefault.StringDefault;
        public string NPNumber { get; set; } = NullDefault.StringDefault;
        public double Net { get; set; }

        /// <summary>
        /// Resets the line to its defaults with a fresh TradeWasteField, and always reports
        /// success.
        /// </summary>
        public Result Clear() {
            AccountWasteKey = NullDefault.IntDefault;
            TradeWasteField = new TradeWasteField();
            EPANumber = NPNumber = NullDefault.StringDefault;
            Net = NullDefault.DoubleDefault;
            return Result.Success;
        }
    }

    public class AccountWasteCollection : List<IAccountWaste>, IAccountWasteCollection, IComponent {
        /// <summary>
        /// Loads the waste lines of a record.
        /// </summary>
        public Result LoadAccountWaste(int p_iAccountTradeWasteKey) {
            Result result = Result.Success;
            Clear();
            // The inner JOINs through TradeWasteField to TradeWasteType leave out any line whose
            // field or type is missing; lines are ordered by their key.
            foreach(DataRow drRow in Database.Query("SELECT aw.*, tt.Code, tt.Description, tt.EPACategory FROM AccountWaste aw"
                    + " JOIN TradeWasteField tf ON tf.TradeWasteFieldKey = aw.TradeWasteFieldKey JOIN TradeWasteType tt ON tt.TradeWasteTypeKey = tf.TradeWasteTypeKey"
                    + " WHERE aw.AccountTradeWasteKey = @Key ORDER BY aw.AccountWasteKey", "@Key", p_iAccountTradeWasteKey).Rows) {
                AccountWaste objAccountWaste = new AccountWaste {
                    AccountWasteKey = Converter.CastToInt(drRow["AccountWasteKey"]),
                    EPANumber = Converter.CastToString(drRow["EPANumber"]),
                    NPNumber = Converter.CastToString(drRow["NPNumber"]),
                    Net = Converter.CastToDouble(drRow["Net"]) };
                // The field key and its type both come from this same row.
                objAccountWaste.TradeWasteField.TradeWasteFieldKey = Converter.CastToInt(drRow["TradeWasteFieldKey"]);
                objAccountWaste.TradeWasteField.TradeWasteType = TradeWasteField.Read(drRow);
                Add(objAccountWaste);
            }
            return result;
        }
    }

    public class AccountTWField : IAccountTWField {
        public TradeWasteField TradeWasteField { get; internal set; }
    }

    public class AccountTWFieldCollection : List<IAccountTWField>, IAccountTWFieldCollection, IComponent {
        /// <summary>
        /// The key of the account service whose allowed fields Load reads.
        /// </summary>
        public int AccountService { get; set; }

        /// <summary>
        /// Loads the trade waste fields that the account service allows.
        /// </summary>
        public Result Load() {
            Result result = Result.Success;
            Clear();
            // Lists the fields linked to the service in AccountServiceTWField, ordered by waste
            // type code; fields lacking a type are dropped by the inner JOINs.
            foreach(DataRow drRow in Database.Query("SELECT tf.TradeWasteFieldKey, tt.Code, tt.Description, tt.EPACategory FROM AccountServiceTWField asf"
                    + " JOIN TradeWasteField tf ON tf.TradeWasteFieldKey = asf.TradeWasteFieldKey JOIN TradeWasteType tt ON tt.TradeWasteTypeKey = tf.TradeWasteTypeKey"
                    + " WHERE asf.AccountServiceKey = @Key ORDER BY tt.Code", "@Key", AccountService).Rows) {
                Add(new AccountTWField { TradeWasteField = new TradeWasteField {
                    TradeWasteFieldKey = Converter.CastToInt(drRow["TradeWasteFieldKey"]), TradeWasteType = TradeWasteField.Read(drRow) } });
            }
            return result;
        }
    }

    /// <summary>
    /// A sample result of a trade waste record.
    /// </summary>
    public class AccountWasteResult : IAccountWasteResult, IComponent {
        public int AccountWasteResultKey { get; set; }
        public SampleType SampleType { get; private set; } = new SampleType();
        public SampleUnit SampleUnit { get; private set; } = new SampleUnit();
        public double ResultValue { get; set; }

        /// <summary>
        /// Resets the result with fresh SampleType and SampleUnit objects, and always reports
        /// success.
        /// </summary>
        public Result Clear() {
            AccountWasteResultKey = NullDefault.IntDefault;
            SampleType = new SampleType();
            SampleUnit = new SampleUnit();
            ResultValue = NullDefault.DoubleDefault;
            return Result.Success;
        }
    }

    public class AccountWasteResultCollection : List<IAccountWasteResult>, IAccountWasteResultCollection, IComponent {
        /// <summary>
        /// Loads the sample results of a record.
        /// </summary>
        public Result LoadAccountWasteResults(int p_iAccountTradeWasteKey) {
            Result result = Result.Success;
            Clear();
            // Only the stored codes go into SampleType and SampleUnit; no lookup of those codes
            // happens here.
            foreach(DataRow drRow in Database.Query("SELECT * FROM AccountWasteResult WHERE AccountTradeWasteKey = @Key ORDER BY AccountWasteResultKey",
                    "@Key", p_iAccountTradeWasteKey).Rows) {
                AccountWasteResult objResult = new AccountWasteResult {
                    AccountWasteResultKey = Converter.CastToInt(drRow["AccountWasteResultKey"]),
                    ResultValue = Converter.CastToDouble(drRow["ResultValue"]) };
                objResult.SampleType.Code = Converter.CastToString(drRow["SampleTypeCode"]);
                objResult.SampleUnit.Code = Converter.CastToString(drRow["SampleUnitCode"]);
                Add(objResult);
            }
            return result;
        }
    }

    #endregion

    #region Vehicles and Operation Hours

    /// <summary>
    /// A registered carrier or trailer with its contact.
    /// </summary>
    public class TWVehicleReg : ITWVehicleReg, IComponent {
        /// <summary>
        /// Shared with TWVehicleRegCollection so both load the same columns; the LEFT JOIN keeps a
        /// registration that has no contact, with the contact columns then NULL.
        /// </summary>
        internal const string m_SELECT = "SELECT r.*, c.FullName, c.AddressLine1, c.AddressLine2, c.City, c.State, c.PostalCode FROM TWVehicleReg r"
            + " LEFT JOIN Contact c ON c.ContactKey = r.ContactKey";

        public int TWVehicleRegKey { get; set; }
        public string RegistrationNumber { get; set; } = NullDefault.StringDefault;
        public double Tare { get; set; }
        public double GrossMax { get; set; }
        public Contact Contact { get; private set; } = new Contact();

        /// <summary>
        /// Loads the registration of TWVehicleRegKey; a key that is not stored leaves it empty.
        /// </summary>
        public Result LoadByKey() {
            Result result = Result.Success;
            DataTable dtReg = Database.Query(m_SELECT + " WHERE r.TWVehicleRegKey = @Key", "@Key", TWVehicleRegKey);
            // A miss passes null to Read, which resets every field instead of leaving values from
            // an earlier load.
            Read(dtReg.Rows.Count > 0 ? dtReg.Rows[0] : null);
            return result;
        }

        /// <summary>
        /// Leaves TWVehicleRegKey alone: LoadByKey already holds it and the collection sets it
        /// before calling.
        /// </summary>
        internal void Read(DataRow p_drRow) {
            // With no row, every column reads as null, so the properties take whatever Converter
            // gives for null.
            Func<string, object> fnValue = s => p_drRow == null ? null : p_drRow[s];
            RegistrationNumber = Converter.CastToString(fnValue("RegistrationNumber"));
            Tare = Converter.CastToDouble(fnValue("Tare"));
            GrossMax = Converter.CastToDouble(fnValue("GrossMax"));
            // A new Contact is built each time, so a registration does not keep an earlier
            // contact's address or name.
            Contact = new Contact {
                ContactKey = Converter.CastToInt(fnValue("ContactKey")),
                AddressLine1 = Converter.CastToString(fnValue("AddressLine1")),
                AddressLine2 = Converter.CastToString(fnValue("AddressLine2")),
                City = Converter.CastToString(fnValue("City")),
                State = Converter.CastToString(fnValue("State")),
                PostalCode = Converter.CastToString(fnValue("PostalCode")) };
            Contact.Identity.FullName = Converter.CastToString(fnValue("FullName"));
        }
    }

    public class TWVehicleRegCollection : List<ITWVehicleReg>, ITWVehicleRegCollection, IComponent {
        /// <summary>
        /// Loads the registrations whose number begins with the text, ordered by number.
        /// </summary>
        public Result LoadTWVehicleReg(string p_sRegistrationNumber) {
            Result result = Result.Success;
            Clear();
            // Prefix search on the registration number; unlike AccountCollection, each row is
            // mapped with Read directly, so the whole list takes one query.
            foreach(DataRow drRow in Database.Query(TWVehicleReg.m_SELECT + " WHERE substr(r.RegistrationNumber, 1, length(@Text)) = @Text ORDER BY r.RegistrationNumber",
                    "@Text", p_sRegistrationNumber ?? NullDefault.StringDefault).Rows) {
                TWVehicleReg objReg = new TWVehicleReg { TWVehicleRegKey = Converter.CastToInt(drRow["TWVehicleRegKey"]) };
                objReg.Read(drRow);
                Add(objReg);
            }
            return result;
        }
    }

    public class TWOperationHours : ITWOperationHours {
        public string DayName { get; internal set; }
        public DateTime OpenTime { get; internal set; }
        public DateTime CloseTime { get; internal set; }
    }

    public class TWOperationHoursCollection : List<ITWOperationHours>, ITWOperationHoursCollection, IComponent {
        /// <summary>
        /// Loads each day's name with its open and close time.
        /// </summary>
        public Result Load() {
            Result result = Result.Success;
            Clear();
            // Days keep the table's key order; they are not sorted by name.
            foreach(DataRow drRow in Database.Query("SELECT DayName, OpenTime, CloseTime FROM TWOperationHours ORDER BY TWOperationHoursKey").Rows) {
                Add(new TWOperationHours {
                    DayName = Converter.CastToString(drRow["DayName"]),
                    OpenTime = DateTime.ParseExact(Converter.CastToString(drRow["OpenTime"]), "HH:mm", CultureInfo.InvariantCulture),
                    CloseTime = DateTime.ParseExact(Converter.CastToString(drRow["CloseTime"]), "HH:mm", CultureInfo.InvariantCulture) });
            }
            return result;
        }
    }

    #endregion
}
