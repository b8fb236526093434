namespace Welririx.Billing
{
    public partial class AccountTWTypes
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::Welririx.UI.Web.Controls.GroupArea gaWasteInformation;
        protected global::Welririx.UI.Web.Controls.Grid gdAccountTWWasteTypes;
        protected global::Welririx.UI.Web.Controls.GridColumn gcAccountTWTradeWasteFieldKey;
        protected global::Welririx.UI.Web.Controls.GridColumn gcAccountTWType;
        protected global::Welririx.UI.Web.Controls.GridColumn gcAccountTWDescription;
        protected global::Welririx.UI.Web.Controls.NavigationBar nbAccountTWTypes;
        protected global::Welririx.UI.Web.Controls.Button btnSave;
        protected global::Welririx.UI.Web.Controls.Button Button1;
        protected global::Welririx.UI.Web.Controls.Button Button2;
    }
}
