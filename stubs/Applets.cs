// Stand-in for the application framework that is not here (Welririx.UI.Web, ...Events): the applet
// base classes, with only the members that the trade waste code calls, written from those callers.
namespace Welririx.UI.Web.Events {
    using Welririx.Core;

    /// <summary>
    /// A handler that the framework calls later, with the values it is handed.
    /// </summary>
    public delegate Result EventDelegate(params object[] p_objArgs);
}

namespace Welririx.UI.Web {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Web;
    using System.Web.UI;
    using Welririx.Core;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Events;

    /// <summary>
    /// The components an applet holds, by id.
    /// </summary>
    public class ComponentList {
        private readonly Dictionary<string, object> m_dicComponents = new Dictionary<string, object>();

        public void Add(object p_objComponent, string p_sID) {
            m_dicComponents[p_sID] = p_objComponent;
        }

        public object GetByID(string p_sID) {
            object objComponent;
            m_dicComponents.TryGetValue(p_sID, out objComponent);
            return objComponent;
        }
    }

    /// <summary>
    /// An applet: page logic that lives in the session, one per window it opened. The URL of each of
    /// its windows names it (?app=ID).
    /// </summary>
    public abstract class VisualApplet {

        #region Local Variables

        private const string m_SESSIONPrefix = "Welririx.Applet.";
        private readonly Dictionary<string, object> m_dicState = new Dictionary<string, object>();
        private readonly List<Func<Result>> m_lstPending = new List<Func<Result>>();
        private VisualApplet m_objParent;
        private EventDelegate m_eReturn;
        private readonly User m_objUser = new User();
        private readonly ComponentList m_objCompList = new ComponentList();

        #endregion

        /// <summary>
        /// What the applet set on the controls of its windows, by page and control.
        /// </summary>
        internal readonly Dictionary<string, object> WindowValues = new Dictionary<string, object>();

        /// <summary>
        /// The id that the URLs of this applet's windows carry.
        /// </summary>
        public string AppletID { get; private set; }

        public User CurrentUser {
            get { return m_objUser; }
        }

        protected internal ComponentList CompList {
            get { return m_objCompList; }
        }

        /// <summary>
        /// Set when the applet's changes are to reach its window.
        /// </summary>
        public bool PerformToWindow { get; set; }

        /// <summary>
        /// The page of the request being handled.
        /// </summary>
        protected InfoViewerPage Page {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Handler as InfoViewerPage; }
        }

        /// <summary>
        /// The folder of the application's pages.
        /// </summary>
        protected string PagePath {
            get { return "~"; }
        }

        protected internal virtual string PageUrl {
            get { return NullDefault.StringDefault; }
        }

        #region Lifetime

        /// <summary>
        /// Starts the named applet in the session and sets its default values.
        /// </summary>
        public static Result StartApplet(string p_sAppletName, out VisualApplet p_objApplet) {
            Result result = Result.Success;
            p_objApplet = ServerApplication.NewComponent(p_sAppletName, null) as VisualApplet;
            if(p_objApplet != null) {
                p_objApplet.AppletID = Guid.NewGuid().ToString("N");
                HttpContext.Current.Session[m_SESSIONPrefix + p_objApplet.AppletID] = p_objApplet;
                result += p_objApplet.SetDefaultValues();
            }
            else {
                result += new Result(null, 0, ResultSeverity.Error, "No applet " + p_sAppletName);
            }
            return result;
        }

        /// <summary>
        /// The applet of this session with that id, or null.
        /// </summary>
        public static VisualApplet Find(string p_sAppletID) {
            HttpContext objContext = HttpContext.Current;
            return (objContext == null || objContext.Session == null || p_sAppletID == null) ? null
                : objContext.Session[m_SESSIONPrefix + p_sAppletID] as VisualApplet;
        }

        protected internal virtual Result SetDefaultValues() {
            return Result.Success;
        }

        protected internal virtual Result InitialLoad() {
            return Result.Success;
        }

        protected internal virtual void CleanUpStateSettings() {
        }

        private void Close() {
            CleanUpStateSettings();
            HttpContext.Current.Session.Remove(m_SESSIONPrefix + AppletID);
        }

        #endregion

        #region State

        protected void SaveStateValue(string p_sName, object p_objValue) {
            m_dicState[p_sName] = p_objValue;
        }

        protected object GetStateValue(string p_sName) {
            object objValue;
            m_dicState.TryGetValue(p_sName, out objValue);
            return objValue;
        }

        protected void ClearStateValue(string p_sName) {
            m_dicState.Remove(p_sName);
        }

        protected object NewComponent(string p_sMoniker, User p_objUser) {
            return ServerApplication.NewComponent(p_sMoniker, p_objUser);
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Calls a public handler of this applet by name, with the values it is handed.
        /// </summary>
        internal Result Invoke(string p_sHandler, object[] p_objArgs) {
            MethodInfo objMethod = GetType().GetMethod(p_sHandler, BindingFlags.Public | BindingFlags.Instance);
            if(objMethod == null) {
                return new Result(this, 0, ResultSeverity.Error, "No handler " + p_sHandler);
            }
            object[] objCallArgs = objMethod.GetParameters().Length == 0 ? new object[0] : new object[] { p_objArgs ?? new object[0] };
            return Call(objMethod, objCallArgs);
        }

        private Result Call(MethodInfo p_objMethod, object[] p_objArgs) {
            try {
                return (Result)p_objMethod.Invoke(this, p_objArgs);
            }
            catch(TargetInvocationException ex) {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Runs the calls that closed windows left for this applet's window.
        /// </summary>
        internal Result RunPending() {
            Result result = Result.Success;
            List<Func<Result>> lstPending = m_lstPending.ToList();
            m_lstPending.Clear();
            foreach(Func<Result> fnCall in lstPending) {
                result += fnCall();
            }
            return result;
        }

        #endregion

        #region Windows

        private string WindowUrl(string p_sUrl) {
            return VirtualPathUtility.ToAbsolute(p_sUrl) + "?app=" + AppletID;
        }

        /// <summary>
        /// Shows the page as a modal over the current one.
        /// </summary>
        protected Result OpenModalWindow(string p_sUrl, int p_iWidth, int p_iHeight, string p_sTitle) {
            return Page.AddCommand(new CmdOpenWindow(WindowUrl(p_sUrl), p_iWidth, p_iHeight, p_sTitle));
        }

        /// <summary>
        /// Shows the page in the current window.
        /// </summary>
        protected Result OpenWindow(string p_sUrl, int p_iWidth, int p_iHeight) {
            return SetViewPage(p_sUrl);
        }

        protected Result SetViewPage(string p_sUrl) {
            return Page.AddCommand(new CmdOpenWindow(WindowUrl(p_sUrl), 0, 0, null));
        }

        /// <summary>
        /// Closes this modal and calls the handler with the values in the opener's page.
        /// </summary>
        protected Result CloseModalView(string p_sHandler, params object[] p_objArgs) {
            m_lstPending.Add(() => Invoke(p_sHandler, p_objArgs));
            return Page.AddCommand(new CmdCloseWindow(true));
        }

        /// <summary>
        /// Closes this modal with no call; closing the applet's own window ends the applet.
        /// </summary>
        protected internal Result CloseModalView() {
            if(Page.AppRelativeVirtualPath == PageUrl) {
                Close();
            }
            return Page.AddCommand(new CmdCloseWindow(false));
        }

        /// <summary>
        /// Starts the named applet, calls its InitView with the values; when it closes with its
        /// result, the delegate gets that result in this applet's page.
        /// </summary>
        protected Result CallChildApplet(string p_sAppletName, EventDelegate p_eOnClose, params object[] p_objArgs) {
            Result result = Result.Success;
            VisualApplet objChild;
            result += StartApplet(p_sAppletName, out objChild);
            if(result.IsSuccess) {
                objChild.m_objParent = this;
                objChild.m_eReturn = p_eOnClose;
                p_objArgs = p_objArgs ?? new object[0];
                MethodInfo objInitView = objChild.GetType().GetMethods().FirstOrDefault(m => m.Name == "InitView"
                    && m.GetParameters().Length == p_objArgs.Length
                    && m.GetParameters().Select((p, i) => p_objArgs[i] == null || p.ParameterType.IsInstanceOfType(p_objArgs[i])).All(b => b));
                result += objInitView == null ? new Result(this, 0, ResultSeverity.Error, "No InitView of " + p_sAppletName + " takes those values")
                    : objChild.Call(objInitView, p_objArgs);
            }
            return result;
        }

        /// <summary>
        /// Ends this child applet and hands its result to the caller's delegate in the caller's page.
        /// </summary>
        protected Result CloseChildApplet(params object[] p_objResult) {
            EventDelegate eReturn = m_eReturn;
            if(eReturn != null && m_objParent != null) {
                m_objParent.m_lstPending.Add(() => eReturn(p_objResult));
            }
            Close();
            return Page.AddCommand(new CmdCloseWindow(true));
        }

        /// <summary>
        /// Loads a user control into a container of the current page; later requests of the window keep it.
        /// </summary>
        protected Result SwapView(string p_sContainer, string p_sUrl) {
            Result result = Result.Success;
            UserControlContainer uccContainer = FindControl(p_sContainer) as UserControlContainer;
            if(uccContainer != null) {
                uccContainer.LoadView(p_sUrl);
            }
            else {
                result += new Result(this, 0, ResultSeverity.Error, "No container " + p_sContainer);
            }
            return result;
        }

        #endregion

        #region Controls

        protected Control FindControl(string p_sID) {
            return InfoViewerPage.AllControls(Page).FirstOrDefault(c => c.ID == p_sID);
        }

        protected object GetControlValueContaining(string p_sName) {
            return Page.GetValue(Page.FindControlContaining(p_sName));
        }

        protected Result SetControlValueContaining(string p_sName, object p_objValue) {
            return Page.SetValue(Page.FindControlContaining(p_sName), p_objValue);
        }

        protected string GetDecoratedName(string p_sName) {
            Control ctlControl = Page.FindControlContaining(p_sName);
            return ctlControl == null ? p_sName : ctlControl.UniqueID;
        }

        protected bool ValidatePageControls() {
            return Page.ValidateControls();
        }

        #endregion

        #region Message Boxes

        public static Result OpenMessageBox(string p_sTitle, string p_sText, InfoViewerPage p_objPage) {
            return p_objPage.AddCommand(new CmdShowMessageBox(p_sTitle, p_sText));
        }

        /// <summary>
        /// Shows a message box; the delegate runs when the user answers with the given button.
        /// </summary>
        protected Result OpenMessageBox(string p_sText, CmdShowMessageBox.MessageBoxType p_Type, string p_sTitle, string p_sDetail,
                                        EventDelegate p_eDelegate, CmdShowMessageBox.MessageBoxButton p_Button) {
            m_lstPending.Add(() => p_eDelegate());
            return Page.AddCommand(new CmdShowMessageBox(p_sTitle, p_sText, true));
        }

        #endregion
    }

    /// <summary>
    /// An applet that shows one record at a time and moves through the keys its opener hands in.
    /// </summary>
    public abstract class InfoViewerApplet : VisualApplet {

        private object m_objCurrentKey;

        /// <summary>
        /// The record keys to move through, handed in by whoever opened the applet.
        /// </summary>
        public IList<object> InfoViewerKeys { get; set; }

        internal object NextKey {
            get {
                List<string> lstKeys = (InfoViewerKeys ?? new List<object>()).Select(Converter.CastToString).ToList();
                int iIndex = lstKeys.IndexOf(Converter.CastToString(m_objCurrentKey));
                return (iIndex >= 0 && iIndex + 1 < lstKeys.Count) ? InfoViewerKeys[iIndex + 1] : null;
            }
        }

        internal object FirstKey {
            get { return InfoViewerKeys == null ? null : InfoViewerKeys.FirstOrDefault(); }
        }

        protected Result InitInfoViewer(object p_objKey, string p_sComponentID) {
            m_objCurrentKey = p_objKey;
            return Result.Success;
        }

        public virtual Result InitView(object p_objKey) {
            return InitInfoViewer(p_objKey, null);
        }

        public virtual Result InfoNextButtonClicked(object p_objKey, bool p_bIsWinClosed) {
            return p_objKey == null ? Result.Success : InitInfoViewer(p_objKey, null);
        }

        public virtual Result InfoPreviousButtonClicked(object p_objKey, bool p_bIsWinClosed) {
            return p_objKey == null ? Result.Success : InitInfoViewer(p_objKey, null);
        }

        /// <summary>
        /// Returns the page to view mode.
        /// </summary>
        public virtual Result DefaultUpdateRule() {
            Page.SetEditMode(false);
            return Result.Success;
        }

        /// <summary>
        /// Enables the controls that may be edited.
        /// </summary>
        public virtual Result InfoEditButtonClicked(string p_sEditID) {
            Page.SetEditMode(true);
            return Result.Success;
        }
    }
}
