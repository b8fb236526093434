namespace Welririx.Billing
{
    public partial class ManageAccountTradeWaste
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::Welririx.UI.Web.Controls.GroupArea gaAccountTradeWaste;
        protected global::Welririx.UI.Web.Controls.UserControlContainer uccAccountTradeWaste;
        protected global::Welririx.UI.Web.Controls.NavigationBar nbAccountTradeWaste;
        protected global::Welririx.UI.Web.Controls.Button btnSave;
        protected global::Welririx.UI.Web.Controls.Button Button1;
        protected global::Welririx.UI.Web.Controls.Button Button2;
    }
}
