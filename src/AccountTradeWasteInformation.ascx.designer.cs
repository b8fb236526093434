namespace Welririx.Billing
{
    public partial class AccountTradeWasteInformation
    {
        protected global::Welririx.UI.Web.Controls.GroupArea gaAccountTradeWasteInformation;
        protected global::Welririx.UI.Web.Controls.GroupArea gaInformation;
        protected global::Welririx.UI.Web.Controls.EditBox ebCarrierRegistration;
        protected global::Welririx.UI.Web.Controls.EditBox ebTrailerRegistration;
        protected global::Welririx.UI.Web.Controls.EditBox ebBillToAccount;
        protected global::Welririx.UI.Web.Controls.EditBox ebGross;
        protected global::Welririx.UI.Web.Controls.EditBox ebLateFeeAmount;
        protected global::Welririx.UI.Web.Controls.EditBox ebAddress;
        protected global::Welririx.UI.Web.Controls.EditBox ebName;
        protected global::Welririx.UI.Web.Controls.EditBox ebTare;
        protected global::Welririx.UI.Web.Controls.EditBox ebNet;
        protected global::Welririx.UI.Web.Controls.EditBox ebArrived;
        protected global::Welririx.UI.Web.Controls.EditBox ebDeparted;
        protected global::Welririx.UI.Web.Controls.DropDownBox ddUOM;
        protected global::Welririx.UI.Web.Controls.CheckBox chkLateFee;
        protected global::Welririx.UI.Web.Controls.GroupArea gaLocationInformation;
        protected global::Welririx.UI.Web.Controls.EditBox ebFacility;
        protected global::Welririx.UI.Web.Controls.EditBox ebArea;
        protected global::Welririx.UI.Web.Controls.EditBox ebSpecificLocation;
        protected global::Welririx.UI.Web.Controls.EditBox ebServiceDocket;
        protected global::Welririx.UI.Web.Controls.Label lblLocationInformation;
        protected global::Welririx.UI.Web.Controls.GroupArea gaWasteInformation;
        protected global::Welririx.UI.Web.Controls.EditBox ebPurchaseOrder;
        protected global::Welririx.UI.Web.Controls.EditBox ebOriginOfWaste;
        protected global::Welririx.UI.Web.Controls.EditBox ebAdditionalNotes;
        protected global::Welririx.UI.Web.Controls.EditBox ebOfficer;
        protected global::Welririx.UI.Web.Controls.EditBox ebAppearance;
        protected global::Welririx.UI.Web.Controls.EditBox ebOdor;
        protected global::Welririx.UI.Web.Controls.Label lblWasteInformation;
        protected global::Welririx.UI.Web.Controls.CheckBox chkManfestAttached;
        protected global::Welririx.UI.Web.Controls.GroupArea GroupArea1;
        protected global::Welririx.UI.Web.Controls.Grid gdWasteTypes;
        protected global::Welririx.UI.Web.Controls.GridColumn gcTradeWasteFieldkey;
        protected global::Welririx.UI.Web.Controls.GridColumn gcAccountWasteKey;
        protected global::Welririx.UI.Web.Controls.GridColumn gcType;
        protected global::Welririx.UI.Web.Controls.GridColumn gcDescription;
        protected global::Welririx.UI.Web.Controls.GridColumn gcEPACat;
        protected global::Welririx.UI.Web.Controls.GridColumn gcEPACart;
        protected global::Welririx.UI.Web.Controls.GridColumn gcNonPres;
        protected global::Welririx.UI.Web.Controls.GridColumn gcNet;
        protected global::Welririx.UI.Web.Controls.GridColumn gcRowStatus;
        protected global::Welririx.UI.Web.Controls.GroupArea GroupArea2;
        protected global::Welririx.UI.Web.Controls.Grid gdSampleResults;
        protected global::Welririx.UI.Web.Controls.GridColumn gcAccountWasteResultKey;
        protected global::Welririx.UI.Web.Controls.GridColumn gcSampleType;
        protected global::Welririx.UI.Web.Controls.GridColumn gcUnits;
        protected global::Welririx.UI.Web.Controls.GridColumn gcResult;
        protected global::Welririx.UI.Web.Controls.GridColumn gcSampleRowStatus;
        protected global::Welririx.UI.Web.Controls.GridColumn gcAccountWasteResultID;
        protected global::Welririx.UI.Web.Controls.GroupArea GroupArea3;
        protected global::Welririx.UI.Web.Controls.NavigationBar nbServiceDefinition;
        protected global::Welririx.UI.Web.Controls.Button btnSave;
    }
}
