namespace Welririx.Billing {
    using System;
    using System.Collections;
    using System.Data;
    using Welririx.Core;

    #region Enumerations

    /// <summary>
    /// The kind of charge a line item setup is for.
    /// </summary>
    public enum LineItemSetupTypeIndicator {
        AccountTrade
    }

    /// <summary>
    /// The billing family a line item setup belongs to.
    /// </summary>
    public enum BillingFamily {
        BillingAccount
    }

    /// <summary>
    /// How often a line item setup may be charged.
    /// </summary>
    public enum LineItemSetupOneOffOption {
        One
    }

    #endregion

    #region Interfaces

    /// <summary>
    /// A service of an account.
    /// </summary>
    public interface IAccountService {
        int AccountServiceKey { get; set; }
        Account Account { get; }
    }

    /// <summary>
    /// A trade waste delivery record.
    /// </summary>
    public interface IAccountTradeWaste {
        int AccountTradeWasteKey { get; set; }
        int NextAccountTradeWasteKey { get; }
        ITWVehicleReg TWVehicleReg { get; }
        int TrailerReg { get; set; }
        double Tare { get; set; }
        double Gross { get; }
        DateTime InDateTime { get; }
        DateTime OutDateTime { get; }
        bool IsLateFee { get; }
        double LateFeeAmount { get; set; }
        bool IsBilled { get; }
        string DocketNumber { get; set; }
        Account Account { get; }
        AccountService AccountService { get; }
        Facility Facility { get; }
        Contact Contact { get; }
        LineItemSetup NominatedOneoff { get; }
        Result LoadByKey();
        Result ManageAccountTradeWaste(DataSet p_dsAccountTradeWaste);
    }

    /// <summary>
    /// A waste type line of a trade waste record.
    /// </summary>
    public interface IAccountWaste {
        int AccountWasteKey { get; set; }
        TradeWasteField TradeWasteField { get; }
        string EPANumber { get; set; }
        string NPNumber { get; set; }
        double Net { get; set; }
        Result Clear();
    }

    /// <summary>
    /// The waste lines of a trade waste record.
    /// </summary>
    public interface IAccountWasteCollection : IEnumerable {
        Result LoadAccountWaste(int p_iAccountTradeWasteKey);
    }

    /// <summary>
    /// A trade waste field that an account service allows.
    /// </summary>
    public interface IAccountTWField {
        TradeWasteField TradeWasteField { get; }
    }

    /// <summary>
    /// The trade waste fields that an account service allows.
    /// </summary>
    public interface IAccountTWFieldCollection : IEnumerable {
        int AccountService { get; set; }
        int Count { get; }
        IAccountTWField this[int p_iIndex] { get; }
        Result Load();
    }

    /// <summary>
    /// A sample result of a trade waste record.
    /// </summary>
    public interface IAccountWasteResult {
        int AccountWasteResultKey { get; set; }
        SampleType SampleType { get; }
        SampleUnit SampleUnit { get; }
        double ResultValue { get; set; }
        Result Clear();
    }

    /// <summary>
    /// The sample results of a trade waste record.
    /// </summary>
    public interface IAccountWasteResultCollection : IEnumerable {
        Result LoadAccountWasteResults(int p_iAccountTradeWasteKey);
    }

    /// <summary>
    /// A registered carrier or trailer.
    /// </summary>
    public interface ITWVehicleReg {
        int TWVehicleRegKey { get; set; }
        string RegistrationNumber { get; }
        double Tare { get; }
        double GrossMax { get; }
        Contact Contact { get; }
        Result LoadByKey();
    }

    /// <summary>
    /// Registrations found by their number.
    /// </summary>
    public interface ITWVehicleRegCollection : IEnumerable {
        int Count { get; }
        ITWVehicleReg this[int p_iIndex] { get; }
        Result LoadTWVehicleReg(string p_sRegistrationNumber);
    }

    /// <summary>
    /// The opening hours of one day.
    /// </summary>
    public interface ITWOperationHours {
        string DayName { get; }
        DateTime OpenTime { get; }
        DateTime CloseTime { get; }
    }

    /// <summary>
    /// The opening hours of every day.
    /// </summary>
    public interface ITWOperationHoursCollection : IEnumerable {
        Result Load();
    }

    #endregion
}
