namespace Welririx.Billing
{
    public partial class WasteTypes
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::Welririx.UI.Web.Controls.GroupArea gaWasteInformation;
        protected global::Welririx.UI.Web.Controls.EditBox ebType;
        protected global::Welririx.UI.Web.Controls.EditBox ebDescription;
        protected global::Welririx.UI.Web.Controls.EditBox ebEPACat;
        protected global::Welririx.UI.Web.Controls.EditBox ebEPACert;
        protected global::Welririx.UI.Web.Controls.EditBox ebNonPres;
        protected global::Welririx.UI.Web.Controls.EditBox ebNet;
        protected global::Welririx.UI.Web.Controls.NavigationBar nbServiceDefinition;
        protected global::Welririx.UI.Web.Controls.Button btnSave;
        protected global::Welririx.UI.Web.Controls.Button Button1;
        protected global::Welririx.UI.Web.Controls.Button Button2;
    }
}
