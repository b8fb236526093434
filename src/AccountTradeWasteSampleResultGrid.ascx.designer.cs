namespace Welririx.Billing
{
    public partial class AccountTradeWasteSampleResultGrid
    {
        protected global::Welririx.UI.Web.Controls.Grid gdSampleResults;
        protected global::Welririx.UI.Web.Controls.GridColumn gcAccountWasteResultKey;
        protected global::Welririx.UI.Web.Controls.GridColumn gcSampleType;
        protected global::Welririx.UI.Web.Controls.GridColumn gcUnits;
        protected global::Welririx.UI.Web.Controls.GridColumn gcResult;
        protected global::Welririx.UI.Web.Controls.GridColumn gcSampleRowStatus;
        protected global::Welririx.UI.Web.Controls.GridColumn gcAccountWasteResultID;
    }
}
