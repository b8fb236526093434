namespace Welririx.Billing {
    using System.Data;
    using Welririx.Core;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.State;

    /// <summary>
    /// A search popup: a grid of the rows that match what its caller handed in, and a choose button
    /// that closes the popup and hands the choice to the caller.
    /// </summary>
    public abstract class SearchPopupApplet : VisualApplet {

        #region Private Constants

        private const string m_RESULTSGrid = "gdResults";

        #endregion

        /// <summary>
        /// Reads the matching rows; the grid's key column holds each row's key.
        /// </summary>
        protected abstract Result LoadResults(out DataTable p_dtResults);

        /// <summary>
        /// What the caller gets for the chosen row: the grid state, unless an applet hands on less.
        /// </summary>
        protected virtual object ChosenResult(GridState p_gsResults) {
            return p_gsResults;
        }

        protected override Result InitialLoad() {
            Result result = Result.Success;
            DataTable dtResults;
            result += this.LoadResults(out dtResults);
            Grid gdResults = base.FindControl(m_RESULTSGrid) as Grid;
            if(result.IsSuccess && gdResults != null) {
                result += gdResults.AddData(dtResults);
            }
            return result;
        }

        /// <summary>
        /// Closes the popup with the selected row.
        /// </summary>
        public Result OnClickChoose() {
            Result result = Result.Success;
            GridState gsResults = this.GetControlValueContaining(m_RESULTSGrid) as GridState;
            if(gsResults != null && gsResults.SelectedKey != null) {
                result += base.CloseChildApplet(this.ChosenResult(gsResults));
            }
            return result;
        }
    }

    /// <summary>
    /// Finds registered vehicles by the start of their registration number; returns the chosen key.
    /// </summary>
    public class TWVehicleRegApplet : SearchPopupApplet {
        private const string m_SVREGISTRATION = "RegistrationNumber";

        protected override string PageUrl {
            get { return base.PagePath + "/TWVehicleRegSearch.aspx"; }
        }

        public Result InitView(string p_sRegistrationNumber) {
            this.SaveStateValue(m_SVREGISTRATION, p_sRegistrationNumber);
            return base.OpenModalWindow(this.PageUrl, 520, 300, "Registered Vehicles");
        }

        protected override Result LoadResults(out DataTable p_dtResults) {
            Result result = Result.Success;
            p_dtResults = new DataTable();
            p_dtResults.Columns.Add("TWVehicleRegKey", typeof(int));
            p_dtResults.Columns.Add("RegistrationNumber", typeof(string));
            p_dtResults.Columns.Add("Tare", typeof(double));
            p_dtResults.Columns.Add("GrossMax", typeof(double));
            p_dtResults.Columns.Add("Owner", typeof(string));
            TWVehicleRegCollection objTWVehicleRegs = new TWVehicleRegCollection();
            result += objTWVehicleRegs.LoadTWVehicleReg(Converter.CastToString(this.GetStateValue(m_SVREGISTRATION)));
            foreach(ITWVehicleReg objTWVehicleReg in objTWVehicleRegs) {
                p_dtResults.Rows.Add(objTWVehicleReg.TWVehicleRegKey, objTWVehicleReg.RegistrationNumber, objTWVehicleReg.Tare,
                    objTWVehicleReg.GrossMax, objTWVehicleReg.Contact.Identity.FullName);
            }
            return result;
        }

        protected override object ChosenResult(GridState p_gsResults) {
            return p_gsResults.SelectedKey;
        }
    }

    /// <summary>
    /// Finds accounts by the start of their number; returns the grid state, whose selected key is the account key.
    /// </summary>
    public class AccountNumberPopupApplet : SearchPopupApplet {
        private const string m_SVACCOUNTNUMBER = "AccountNumber";

        protected override string PageUrl {
            get { return base.PagePath + "/AccountNumberSearch.aspx"; }
        }

        public Result InitView(string p_sAccountNumber) {
            this.SaveStateValue(m_SVACCOUNTNUMBER, p_sAccountNumber);
            return base.OpenModalWindow(this.PageUrl, 520, 300, "Accounts");
        }

        protected override Result LoadResults(out DataTable p_dtResults) {
            Result result = Result.Success;
            p_dtResults = new DataTable();
            p_dtResults.Columns.Add("AccountKey", typeof(int));
            p_dtResults.Columns.Add("Number", typeof(string));
            p_dtResults.Columns.Add("ResponsibleParty", typeof(string));
            AccountCollection objAccounts = new AccountCollection();
            result += objAccounts.LoadByNumber(Converter.CastToString(this.GetStateValue(m_SVACCOUNTNUMBER)));
            foreach(Account objAccount in objAccounts) {
                p_dtResults.Rows.Add(objAccount.AccountKey, objAccount.Number,
                    (objAccount.ResponsibleParty.FirstName + " " + objAccount.ResponsibleParty.LastName).Trim());
            }
            return result;
        }
    }

    /// <summary>
    /// Finds line item setups of a type, billing family and one-off option; returns the grid state,
    /// with cells LineItemSetup.LineItemSetupKey and LineItemSetup.Code.
    /// </summary>
    public class LineItemSearchApplet : SearchPopupApplet {
        private const string m_SVCRITERIA = "Criteria";

        protected override string PageUrl {
            get { return base.PagePath + "/LineItemSearch.aspx"; }
        }

        public Result InitView(LineItemSetupTypeIndicator p_TypeIndicator, string p_sCode, bool p_bIsPopup,
                               BillingFamily p_BillingFamily, LineItemSetupOneOffOption p_OneOffOption) {
            this.SaveStateValue(m_SVCRITERIA, new object[] { p_TypeIndicator, p_sCode, p_BillingFamily, p_OneOffOption });
            return base.OpenModalWindow(this.PageUrl, 520, 300, "Line Items");
        }

        protected override Result LoadResults(out DataTable p_dtResults) {
            Result result = Result.Success;
            object[] objCriteria = (object[])this.GetStateValue(m_SVCRITERIA);
            p_dtResults = new DataTable();
            p_dtResults.Columns.Add("LineItemSetup.LineItemSetupKey", typeof(int));
            p_dtResults.Columns.Add("LineItemSetup.Code", typeof(string));
            p_dtResults.Columns.Add("LineItemSetup.Description", typeof(string));
            LineItemSetupCollection objLineItemSetups = new LineItemSetupCollection();
            result += objLineItemSetups.Load((LineItemSetupTypeIndicator)objCriteria[0], (string)objCriteria[1],
                (BillingFamily)objCriteria[2], (LineItemSetupOneOffOption)objCriteria[3]);
            foreach(LineItemSetup objLineItemSetup in objLineItemSetups) {
                p_dtResults.Rows.Add(objLineItemSetup.LineItemSetupKey, objLineItemSetup.Code, objLineItemSetup.Description);
            }
            return result;
        }
    }
}
