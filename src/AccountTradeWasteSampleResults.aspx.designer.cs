namespace Welririx.Billing
{
    public partial class AccountTradeWasteSampleResults
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::Welririx.UI.Web.Controls.GroupArea gaSampleResults;
        protected global::Welririx.UI.Web.Controls.EditBox ebSampleType;
        protected global::Welririx.UI.Web.Controls.EditBox ebSampleUnits;
        protected global::Welririx.UI.Web.Controls.EditBox ebResult;
        protected global::Welririx.UI.Web.Controls.NavigationBar nbSampleTypes;
        protected global::Welririx.UI.Web.Controls.Button btnSave;
        protected global::Welririx.UI.Web.Controls.Button Button1;
        protected global::Welririx.UI.Web.Controls.Button Button2;
    }
}
