// Stand-in for the application framework that is not here (Welririx.UI.Web.Controls, Welririx.UI.Web):
// the page that runs an applet's window, binds its controls to components, calls the applet's handlers and carries out
// the commands; only what the trade waste code calls, written from those callers.
namespace Welririx.UI.Web.Controls {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using Welririx.Core;
    using Welririx.UI.Web;

    /// <summary>
    /// A page of an applet's window.
    /// </summary>
    public class InfoViewerPage : System.Web.UI.Page {

        #region Local Variables

        private const string m_MODALCLOSETarget = "__modalclose";
        private readonly StringBuilder m_sbScript = new StringBuilder();

        #endregion

        /// <summary>
        /// The applet that this window's URL names, or null.
        /// </summary>
        public VisualApplet Applet {
            get { return VisualApplet.Find(Request.QueryString["app"]); }
        }

        /// <summary>
        /// Carries out a command on this page.
        /// </summary>
        public Result AddCommand(Command p_objCommand) {
            return p_objCommand.Execute(this);
        }

        internal void AddScript(string p_sScript) {
            m_sbScript.AppendLine(p_sScript);
        }

        /// <summary>
        /// Shows the messages of a failed result.
        /// </summary>
        public void ShowResult(Result p_objResult) {
            if(!p_objResult.IsSuccess) {
                AddCommand(new CmdShowMessageBox("Error", string.Join("\n", p_objResult.Messages.Where(s => s != NullDefault.StringDefault))));
            }
        }

        #region Page Life Cycle

        protected override void OnLoadComplete(EventArgs e) {
            base.OnLoadComplete(e);
            VisualApplet objApplet = Applet;
            if(objApplet != null) {
                Result result = Result.Success;
                if(!IsPostBack) {
                    result += objApplet.InitialLoad();
                }
                else if(Request.Form["__EVENTTARGET"] == m_MODALCLOSETarget) {
                    // The window that closed has already put its values into the components.
                    result += objApplet.RunPending();
                }
                else {
                    BindIn();
                    result += Dispatch(objApplet, Request.Form["__EVENTTARGET"], Request.Form["__EVENTARGUMENT"]);
                }
                ShowResult(result);
            }
        }

        protected override void OnPreRenderComplete(EventArgs e) {
            base.OnPreRenderComplete(e);
            BindOut();
            ClientScript.GetPostBackEventReference(this, NullDefault.StringDefault);
            ClientScript.RegisterClientScriptBlock(typeof(InfoViewerPage), "wx", string.Format(
                "function __wxOpenModal(u,w,h,t){{var o=document.createElement('div');o.className='wxModal';"
                + "o.style.cssText='position:fixed;left:0;top:0;right:0;bottom:0;background:rgba(0,0,0,.3)';"
                + "o.innerHTML='<div style=\"background:#fff;margin:10px auto;width:'+w+'px;border:1px solid #000\"><div style=\"background:#ccd\"><b></b>"
                + "<button type=\"button\" style=\"float:right\" onclick=\"__wxCloseModal(false)\">x</button></div>"
                + "<iframe style=\"border:0;width:100%;height:'+h+'px\"></iframe></div>';"
                + "o.querySelector('b').textContent=t;o.querySelector('iframe').src=u;document.body.appendChild(o);}}\n"
                + "function __wxCloseModal(p){{var m=document.querySelectorAll('.wxModal');if(m.length)m[m.length-1].remove();if(p)__doPostBack('{0}','');}}\n"
                + "function __wxClose(p){{if(window.parent!==window)window.parent.__wxCloseModal(p);else location.href='{1}';}}\n",
                m_MODALCLOSETarget, VirtualPathUtility.ToAbsolute("~/")), true);
            ClientScript.RegisterStartupScript(typeof(InfoViewerPage), "wxCommands", m_sbScript.ToString(), true);
        }

        #endregion

        #region Events

        private Result Dispatch(VisualApplet p_objApplet, string p_sTarget, string p_sArgument) {
            Result result = Result.Success;
            Control ctlTarget = AllControls(this).FirstOrDefault(c => c.UniqueID == p_sTarget);
            EditBox ebTarget = ctlTarget as EditBox;
            Grid gdTarget = ctlTarget as Grid;
            NavigationBar nbTarget = ctlTarget as NavigationBar;
            if(ebTarget != null) {
                result += p_objApplet.Invoke(p_sArgument == "lookup" ? ebTarget.LookupHandler : ebTarget.TextChangedHandler, null);
            }
            else if(gdTarget != null) {
                object objKey = gdTarget.State.SelectedKey;
                object[] objKeys = objKey == null ? new object[0] : new object[] { objKey };
                if(p_sArgument == "add") {
                    result += p_objApplet.Invoke(gdTarget.AddHandler, null);
                }
                else if(p_sArgument == "change") {
                    result += p_objApplet.Invoke(gdTarget.ChangeHandler, objKeys);
                }
                else if(p_sArgument == "delete" && objKey != null) {
                    gdTarget.State.DeletedKeys.Add(objKey);
                    gdTarget.RemoveRow(objKey);
                    result += p_objApplet.Invoke(gdTarget.DeleteHandler, objKeys);
                }
            }
            else if(nbTarget != null) {
                result += RunButton(p_objApplet, nbTarget.Controls[int.Parse(p_sArgument, CultureInfo.InvariantCulture)] as Button);
            }
            return result;
        }

        private Result RunButton(VisualApplet p_objApplet, Button p_btnButton) {
            Result result = Result.Success;
            InfoViewerApplet objInfoViewer = p_objApplet as InfoViewerApplet;
            if(p_btnButton.ValidatesPageControls && !ValidateControls()) {
                return result;
            }
            switch(p_btnButton.PredefinedType) {
                case Button.PredefinedButtons.NextRecord:
                    result += objInfoViewer.InfoNextButtonClicked(objInfoViewer.NextKey, false);
                    break;
                case Button.PredefinedButtons.FirstRecord:
                    result += objInfoViewer.InfoPreviousButtonClicked(objInfoViewer.FirstKey, false);
                    break;
                case Button.PredefinedButtons.Update:
                    result += objInfoViewer.DefaultUpdateRule();
                    break;
                case Button.PredefinedButtons.Edit:
                    result += objInfoViewer.InfoEditButtonClicked(p_btnButton.ID ?? NullDefault.StringDefault);
                    break;
                case Button.PredefinedButtons.Close:
                    result += p_objApplet.CloseModalView();
                    break;
                default:
                    result += p_objApplet.Invoke(p_btnButton.Handler, null);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Enables (edit mode) or disables (view mode) the controls that may be edited.
        /// </summary>
        internal void SetEditMode(bool p_bEdit) {
            foreach(System.Web.UI.WebControls.WebControl ctlControl in AllControls(this).OfType<IEditableControl>().Where(c => c.DisabledCanEdit).Cast<System.Web.UI.WebControls.WebControl>()) {
                ctlControl.Enabled = p_bEdit;
            }
        }

        #endregion

        #region Controls

        internal static IEnumerable<Control> AllControls(Control p_ctlRoot) {
            foreach(Control ctlChild in p_ctlRoot.Controls) {
                yield return ctlChild;
                foreach(Control ctlDescendant in AllControls(ctlChild)) {
                    yield return ctlDescendant;
                }
            }
        }

        /// <summary>
        /// The control with that unique name, else the first whose ID contains the name.
        /// </summary>
        internal Control FindControlContaining(string p_sName) {
            List<Control> lstControls = AllControls(this).Where(c => c.ID != null).ToList();
            return lstControls.FirstOrDefault(c => c.UniqueID == p_sName) ?? lstControls.FirstOrDefault(c => c.ID.Contains(p_sName));
        }

        internal object GetValue(Control p_ctlControl) {
            IBoundControl bcControl = p_ctlControl as IBoundControl;
            Grid gdControl = p_ctlControl as Grid;
            return bcControl != null ? bcControl.Value : (gdControl != null ? gdControl.State : null);
        }

        /// <summary>
        /// Sets a control's value; a bound control writes it through to its property.
        /// </summary>
        internal Result SetValue(Control p_ctlControl, object p_objValue) {
            Result result = Result.Success;
            IBoundControl bcControl = p_ctlControl as IBoundControl;
            if(bcControl != null) {
                bcControl.Value = p_objValue is bool ? p_objValue : Format(p_objValue);
                BindIn(bcControl);
            }
            else {
                result += new Result(this, 0, ResultSeverity.Error, "No control to set");
            }
            return result;
        }

        /// <summary>
        /// Checks the boxes of the page: required ones filled, numbers and dates that parse for their
        /// property. A message shows beside each box that fails.
        /// </summary>
        internal bool ValidateControls() {
            bool bValid = true;
            foreach(EditBox ebBox in AllControls(this).OfType<EditBox>().Where(c => c.CanPost)) {
                PropertyInfo objProperty;
                object objTarget, objValue;
                string sText = ebBox.Text.Trim();
                if(ebBox.Required && sText == NullDefault.StringDefault) {
                    ebBox.ValidationMessage = "A value is required.";
                }
                else if(ResolveBinding(ebBox, out objTarget, out objProperty) && !TryParse(sText, objProperty.PropertyType, out objValue)) {
                    ebBox.ValidationMessage = objProperty.PropertyType == typeof(DateTime) ? "Not a valid date and time." : "Not a valid number.";
                }
                bValid = bValid && ebBox.ValidationMessage == null;
            }
            return bValid;
        }

        #endregion

        #region Binding

        private IEnumerable<IBoundControl> BoundControls() {
            return AllControls(this).OfType<IBoundControl>().Where(c => !string.IsNullOrEmpty(c.Binding));
        }

        /// <summary>
        /// Puts what the user entered into the components.
        /// </summary>
        private void BindIn() {
            foreach(IBoundControl bcControl in BoundControls().Where(c => c.CanPost)) {
                BindIn(bcControl);
            }
        }

        private void BindIn(IBoundControl p_bcControl) {
            PropertyInfo objProperty;
            object objTarget, objValue;
            if(ResolveBinding(p_bcControl, out objTarget, out objProperty) && TryParse(p_bcControl.Value, objProperty.PropertyType, out objValue)) {
                objProperty.SetValue(objTarget, objValue);
            }
        }

        /// <summary>
        /// Shows the components' values in their controls.
        /// </summary>
        private void BindOut() {
            foreach(IBoundControl bcControl in BoundControls()) {
                PropertyInfo objProperty;
                object objTarget;
                if(ResolveBinding(bcControl, out objTarget, out objProperty)) {
                    object objValue = objProperty.GetValue(objTarget);
                    bcControl.Value = objValue is bool ? objValue : Format(objValue);
                }
            }
        }

        /// <summary>
        /// Follows a binding such as "AccountTradeWaste.Account.Number" from the applet's component.
        /// </summary>
        private bool ResolveBinding(IBoundControl p_bcControl, out object p_objTarget, out PropertyInfo p_objProperty) {
            p_objTarget = null;
            p_objProperty = null;
            if(Applet == null || string.IsNullOrEmpty(p_bcControl.Binding)) {
                return false;
            }
            string[] sParts = p_bcControl.Binding.Split('.');
            p_objTarget = Applet.CompList.GetByID(sParts[0]);
            for(int i = 1; i < sParts.Length && p_objTarget != null; i++) {
                p_objProperty = p_objTarget.GetType().GetProperty(sParts[i]);
                if(p_objProperty == null) {
                    return false;
                }
                if(i < sParts.Length - 1) {
                    p_objTarget = p_objProperty.GetValue(p_objTarget);
                }
            }
            return p_objTarget != null && p_objProperty != null;
        }

        private static string Format(object p_objValue) {
            if(p_objValue is DateTime) {
                return (DateTime)p_objValue == DateTime.MinValue ? NullDefault.StringDefault : ((DateTime)p_objValue).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            }
            if((p_objValue is double && (double)p_objValue == NullDefault.DoubleDefault) || (p_objValue is int && (int)p_objValue == NullDefault.IntDefault)) {
                return NullDefault.StringDefault;
            }
            return Converter.CastToString(p_objValue);
        }

        private static bool TryParse(object p_objValue, Type p_objType, out object p_objResult) {
            string sText = Converter.CastToString(p_objValue).Trim();
            p_objResult = p_objValue;
            bool bParsed = true;
            if(p_objType == typeof(string)) {
                p_objResult = Converter.CastToString(p_objValue);
            }
            else if(p_objType == typeof(bool)) {
                bParsed = p_objValue is bool;
            }
            else if(sText == NullDefault.StringDefault) {
                p_objResult = p_objType == typeof(DateTime) ? (object)DateTime.MinValue : Convert.ChangeType(0, p_objType);
            }
            else if(p_objType == typeof(DateTime)) {
                DateTime dtValue;
                bParsed = DateTime.TryParse(sText, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue);
                p_objResult = dtValue;
            }
            else {
                double dValue;
                bParsed = double.TryParse(sText, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue)
                    && (p_objType != typeof(int) || dValue == Math.Floor(dValue));
                p_objResult = bParsed ? Convert.ChangeType(dValue, p_objType, CultureInfo.InvariantCulture) : null;
            }
            return bParsed;
        }

        #endregion
    }
}

namespace Welririx.UI.Web {
    using System.Web;
    using System.Web.UI;
    using Welririx.Core;
    using Welririx.UI.Web.Controls;

    /// <summary>
    /// Something an applet has its page do.
    /// </summary>
    public abstract class Command {
        protected internal abstract Result Execute(InfoViewerPage p_objPage);
    }

    /// <summary>
    /// Sets "Visible", "checked" or "TextValue" of a control; checked and text write through to a
    /// bound property.
    /// </summary>
    public class CmdSetControlAttribute : Command {
        private readonly string m_sName;
        private readonly string m_sAttribute;
        private readonly object m_objValue;

        public CmdSetControlAttribute(string p_sName, string p_sAttribute, object p_objValue) {
            m_sName = p_sName;
            m_sAttribute = p_sAttribute;
            m_objValue = p_objValue;
        }

        protected internal override Result Execute(InfoViewerPage p_objPage) {
            Result result = Result.Success;
            Control ctlControl = p_objPage.FindControlContaining(m_sName);
            if(ctlControl != null && m_sAttribute == "Visible") {
                ctlControl.Visible = Converter.CastToString(m_objValue) == bool.TrueString;
            }
            else if(ctlControl != null) {
                result += p_objPage.SetValue(ctlControl, m_objValue);
            }
            return result;
        }
    }

    /// <summary>
    /// Shows a message beside a control.
    /// </summary>
    public class CmdSetValidationMsg : Command {
        private readonly string m_sName;
        private readonly string m_sText;

        public CmdSetValidationMsg(string p_sName, string p_sText) {
            m_sName = p_sName;
            m_sText = p_sText;
        }

        protected internal override Result Execute(InfoViewerPage p_objPage) {
            EditBox ebBox = p_objPage.FindControlContaining(m_sName) as EditBox;
            if(ebBox != null) {
                ebBox.ValidationMessage = m_sText;
            }
            return Result.Success;
        }
    }

    /// <summary>
    /// Shows a message box.
    /// </summary>
    public class CmdShowMessageBox : Command {
        public enum MessageBoxType { OkClose }
        public enum MessageBoxButton { Yes }

        private readonly string m_sText;
        private readonly bool m_bAsk;

        public CmdShowMessageBox(string p_sTitle, string p_sText) : this(p_sTitle, p_sText, false) {}

        internal CmdShowMessageBox(string p_sTitle, string p_sText, bool p_bAsk) {
            m_sText = p_sTitle + "\n\n" + p_sText;
            m_bAsk = p_bAsk;
        }

        protected internal override Result Execute(InfoViewerPage p_objPage) {
            string sText = HttpUtility.JavaScriptStringEncode(m_sText, true);
            p_objPage.AddScript(m_bAsk ? "if(confirm(" + sText + "))__doPostBack('__modalclose','');" : "alert(" + sText + ");");
            return Result.Success;
        }
    }

    /// <summary>
    /// Shows a page: as a modal over the current one when a title is given, else in the current window.
    /// </summary>
    internal class CmdOpenWindow : Command {
        private readonly string m_sUrl;
        private readonly int m_iWidth;
        private readonly int m_iHeight;
        private readonly string m_sTitle;

        internal CmdOpenWindow(string p_sUrl, int p_iWidth, int p_iHeight, string p_sTitle) {
            m_sUrl = HttpUtility.JavaScriptStringEncode(p_sUrl, true);
            m_iWidth = p_iWidth;
            m_iHeight = p_iHeight;
            m_sTitle = p_sTitle;
        }

        protected internal override Result Execute(InfoViewerPage p_objPage) {
            p_objPage.AddScript(m_sTitle == null ? "location.replace(" + m_sUrl + ");"
                : string.Format("__wxOpenModal({0},{1},{2},{3});", m_sUrl, m_iWidth, m_iHeight, HttpUtility.JavaScriptStringEncode(m_sTitle, true)));
            return Result.Success;
        }
    }

    /// <summary>
    /// Closes the current modal; with a call, the opener's page posts back to run it.
    /// </summary>
    internal class CmdCloseWindow : Command {
        private readonly bool m_bCall;

        internal CmdCloseWindow(bool p_bCall) {
            m_bCall = p_bCall;
        }

        protected internal override Result Execute(InfoViewerPage p_objPage) {
            p_objPage.AddScript("__wxClose(" + (m_bCall ? "true" : "false") + ");");
            return Result.Success;
        }
    }
}
