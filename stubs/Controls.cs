// Stand-in for the application framework that is not here (Welririx.UI.Web.Controls,
// Welririx.UI.Web.State): the controls of the pages, with only the members that the trade waste code
// and its markup use, written from those callers.
namespace Welririx.UI.Web.Controls {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using Welririx.Core;
    using Welririx.UI.Web.State;

    /// <summary>
    /// A control whose value may be bound to a component property path ("AccountTradeWaste.Gross").
    /// </summary>
    internal interface IBoundControl {
        string Binding { get; }
        object Value { get; set; }
        bool CanPost { get; }
    }

    /// <summary>
    /// A control that the info viewer's edit mode enables when DisabledCanEdit is set.
    /// </summary>
    internal interface IEditableControl {
        bool DisabledCanEdit { get; }
    }

    /// <summary>
    /// What the applet set on a control of a window, kept for the window's later requests.
    /// </summary>
    internal static class WindowValue {
        private static string Key(Control p_ctlControl) {
            return p_ctlControl.Page.AppRelativeVirtualPath + "|" + p_ctlControl.UniqueID;
        }

        internal static object Get(Control p_ctlControl) {
            InfoViewerPage objPage = p_ctlControl.Page as InfoViewerPage;
            object objValue = null;
            if(objPage != null && objPage.Applet != null) {
                objPage.Applet.WindowValues.TryGetValue(Key(p_ctlControl), out objValue);
            }
            return objValue;
        }

        internal static void Set(Control p_ctlControl, object p_objValue) {
            InfoViewerPage objPage = p_ctlControl.Page as InfoViewerPage;
            if(objPage != null && objPage.Applet != null) {
                objPage.Applet.WindowValues[Key(p_ctlControl)] = p_objValue;
            }
        }

        internal static string PostBack(Control p_ctlControl, string p_sArgument) {
            return HttpUtility.HtmlAttributeEncode(p_ctlControl.Page.ClientScript.GetPostBackEventReference(p_ctlControl, p_sArgument));
        }
    }

    /// <summary>
    /// A text box; it may call applet handlers on text change and from its lookup button.
    /// </summary>
    public class EditBox : System.Web.UI.WebControls.TextBox, IBoundControl, IEditableControl {
        public string Binding { get; set; }
        public bool Required { get; set; }
        public string TextChangedHandler { get; set; }
        public string LookupHandler { get; set; }
        internal string ValidationMessage { get; set; }

        public bool DisabledCanEdit {
            get { return (ViewState["DisabledCanEdit"] as bool?) ?? true; }
            set { ViewState["DisabledCanEdit"] = value; }
        }

        object IBoundControl.Value {
            get { return Text; }
            set { Text = Converter.CastToString(value); }
        }

        bool IBoundControl.CanPost {
            get { return CanPost; }
        }

        internal bool CanPost {
            get { return IsEnabled && Visible; }
        }

        protected override void Render(HtmlTextWriter p_objWriter) {
            if(!string.IsNullOrEmpty(TextChangedHandler)) {
                Attributes["onchange"] = Page.ClientScript.GetPostBackEventReference(this, "change");
            }
            // Rendered without the page's indentation, which a text area would take as text.
            System.IO.StringWriter swBox = new System.IO.StringWriter();
            base.Render(new HtmlTextWriter(swBox));
            p_objWriter.Write(swBox.ToString());
            if(!string.IsNullOrEmpty(LookupHandler) && IsEnabled) {
                p_objWriter.Write("<input type=\"button\" id=\"" + ClientID + "_lookup\" value=\"...\" onclick=\"" + WindowValue.PostBack(this, "lookup") + "\" />");
            }
            if(ValidationMessage != null) {
                p_objWriter.Write("<span class=\"wxMsg\" style=\"color:red\">" + HttpUtility.HtmlEncode(ValidationMessage) + "</span>");
            }
        }
    }

    public class CheckBox : System.Web.UI.WebControls.CheckBox, IBoundControl, IEditableControl {
        public string Binding { get; set; }

        public bool DisabledCanEdit {
            get { return (ViewState["DisabledCanEdit"] as bool?) ?? true; }
            set { ViewState["DisabledCanEdit"] = value; }
        }

        object IBoundControl.Value {
            get { return Checked; }
            set { Checked = value is bool && (bool)value; }
        }

        bool IBoundControl.CanPost {
            get { return IsEnabled && Visible; }
        }
    }

    public class DropDownBox : System.Web.UI.WebControls.DropDownList, IBoundControl, IEditableControl {
        public string Binding { get; set; }

        public bool DisabledCanEdit {
            get { return (ViewState["DisabledCanEdit"] as bool?) ?? true; }
            set { ViewState["DisabledCanEdit"] = value; }
        }

        object IBoundControl.Value {
            get { return SelectedValue; }
            set {
                ClearSelection();
                System.Web.UI.WebControls.ListItem objItem = Items.FindByValue(Converter.CastToString(value));
                if(objItem != null) {
                    objItem.Selected = true;
                }
            }
        }

        bool IBoundControl.CanPost {
            get { return IsEnabled && Visible; }
        }
    }

    public class Label : System.Web.UI.WebControls.Label {
    }

    /// <summary>
    /// A titled area (GroupingText) holding other controls.
    /// </summary>
    public class GroupArea : System.Web.UI.WebControls.Panel {
    }

    /// <summary>
    /// Holds the user control that the applet swaps into it; the window keeps it on later requests.
    /// </summary>
    public class UserControlContainer : System.Web.UI.WebControls.Panel {
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            string sUrl = WindowValue.Get(this) as string;
            if(sUrl != null) {
                Show(sUrl);
            }
        }

        internal void LoadView(string p_sUrl) {
            WindowValue.Set(this, p_sUrl);
            Show(p_sUrl);
        }

        private void Show(string p_sUrl) {
            Controls.Clear();
            Control ctlView = Page.LoadControl(p_sUrl);
            ctlView.ID = "view";
            Controls.Add(ctlView);
        }
    }

    /// <summary>
    /// A column of a grid; its ID is the data column it shows, unless DataField names one whose name
    /// is no valid ID (such as "LineItemSetup.Code").
    /// </summary>
    public class GridColumn : Control {
        private string m_sDataField;

        public string HeaderText { get; set; }

        public string DataField {
            get { return m_sDataField ?? ID; }
            set { m_sDataField = value; }
        }
    }

    /// <summary>
    /// A table of rows with one selectable row, and add, change and delete buttons that call the
    /// applet handlers the markup names.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    public class Grid : System.Web.UI.WebControls.WebControl, IEditableControl {
        private GridState m_objState;

        public string KeyColumn { get; set; }
        public string AddHandler { get; set; }
        public string ChangeHandler { get; set; }
        public string DeleteHandler { get; set; }

        public bool DisabledCanEdit {
            get { return (ViewState["DisabledCanEdit"] as bool?) ?? true; }
            set { ViewState["DisabledCanEdit"] = value; }
        }

        internal DataTable Data {
            get { return WindowValue.Get(this) as DataTable; }
        }

        /// <summary>
        /// The grid's state on this request: its rows and the row the user selected.
        /// </summary>
        internal GridState State {
            get { return m_objState ?? (m_objState = new GridState(this, Page.Request.Form[UniqueID + "$sel"])); }
        }

        /// <summary>
        /// Shows the rows of the table.
        /// </summary>
        public Result AddData(DataTable p_dtData) {
            WindowValue.Set(this, p_dtData.Copy());
            return Result.Success;
        }

        internal void RemoveRow(object p_objKey) {
            DataTable dtData = Data;
            foreach(DataRow drRow in dtData.Rows.Cast<DataRow>().Where(r => Converter.CastToString(r[KeyColumn]) == Converter.CastToString(p_objKey)).ToList()) {
                dtData.Rows.Remove(drRow);
            }
        }

        protected override void AddParsedSubObject(object p_objControl) {
            if(p_objControl is GridColumn) {
                base.AddParsedSubObject(p_objControl);
            }
        }

        protected override void Render(HtmlTextWriter p_objWriter) {
            List<GridColumn> lstColumns = Controls.OfType<GridColumn>().Where(c => c.Visible).ToList();
            DataTable dtData = Data;
            p_objWriter.Write("<table id=\"" + ClientID + "\" border=\"1\" cellspacing=\"0\"><tr><th></th>");
            foreach(GridColumn gcColumn in lstColumns) {
                p_objWriter.Write("<th>" + HttpUtility.HtmlEncode(gcColumn.HeaderText) + "</th>");
            }
            p_objWriter.Write("</tr>");
            foreach(DataRow drRow in dtData == null ? new DataRow[0] : dtData.Rows.Cast<DataRow>().ToArray()) {
                string sKey = Converter.CastToString(drRow[KeyColumn]);
                p_objWriter.Write("<tr><td><input type=\"radio\" name=\"" + UniqueID + "$sel\" value=\"" + HttpUtility.HtmlAttributeEncode(sKey) + "\"" + (sKey == Converter.CastToString(State.SelectedKey) ? " checked" : "") + " /></td>");
                foreach(GridColumn gcColumn in lstColumns) {
                    p_objWriter.Write("<td>" + HttpUtility.HtmlEncode(dtData.Columns.Contains(gcColumn.DataField) ? Converter.CastToString(drRow[gcColumn.DataField]) : NullDefault.StringDefault) + "</td>");
                }
                p_objWriter.Write("</tr>");
            }
            p_objWriter.Write("</table>");
            foreach(KeyValuePair<string, string> kvButton in new Dictionary<string, string> { { "add", AddHandler }, { "change", ChangeHandler }, { "delete", DeleteHandler } }) {
                if(!string.IsNullOrEmpty(kvButton.Value) && IsEnabled) {
                    p_objWriter.Write("<input type=\"button\" id=\"" + ClientID + "_" + kvButton.Key + "\" value=\"" + kvButton.Key + "\" onclick=\"" + WindowValue.PostBack(this, kvButton.Key) + "\" />");
                }
            }
        }
    }

    /// <summary>
    /// A button of a navigation bar: predefined, or calling the applet handler the markup names.
    /// </summary>
    public class Button : Control {
        public enum PredefinedButtons { None, NextRecord, FirstRecord, Update, Edit, Close }

        public string Text { get; set; }
        public string Handler { get; set; }
        public PredefinedButtons PredefinedType { get; set; }
        public bool ValidatesPageControls { get; set; }
    }

    /// <summary>
    /// A bar of buttons; the buttons the applet adds or removes stay for the window's later requests.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    public class NavigationBar : System.Web.UI.WebControls.WebControl {

        /// <summary>
        /// The bar's buttons.
        /// </summary>
        public class NavigationItems {
            private readonly NavigationBar m_nbBar;

            internal NavigationItems(NavigationBar p_nbBar) {
                m_nbBar = p_nbBar;
            }

            public void RemoveAt(int p_iIndex) {
                m_nbBar.Controls.RemoveAt(p_iIndex);
                m_nbBar.Keep();
            }

            public void AddButtonAt(int p_iIndex, Button p_btnButton) {
                m_nbBar.Controls.AddAt(p_iIndex, p_btnButton);
                m_nbBar.Keep();
            }
        }

        public NavigationItems Items {
            get { return new NavigationItems(this); }
        }

        protected override void AddParsedSubObject(object p_objControl) {
            if(p_objControl is Button) {
                base.AddParsedSubObject(p_objControl);
            }
        }

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            object[][] objButtons = WindowValue.Get(this) as object[][];
            if(objButtons != null) {
                Controls.Clear();
                foreach(object[] objButton in objButtons) {
                    Controls.Add(new Button { ID = (string)objButton[0], Text = (string)objButton[1], Handler = (string)objButton[2],
                        PredefinedType = (Button.PredefinedButtons)objButton[3], ValidatesPageControls = (bool)objButton[4] });
                }
            }
        }

        private void Keep() {
            WindowValue.Set(this, Controls.OfType<Button>().Select(b => new object[] { b.ID, b.Text, b.Handler, b.PredefinedType, b.ValidatesPageControls }).ToArray());
        }

        protected override void Render(HtmlTextWriter p_objWriter) {
            p_objWriter.Write("<div id=\"" + ClientID + "\">");
            int iIndex = 0;
            foreach(Button btnButton in Controls.OfType<Button>()) {
                string sText = string.IsNullOrEmpty(btnButton.Text) ? btnButton.PredefinedType.ToString().Replace("Record", NullDefault.StringDefault) : btnButton.Text;
                p_objWriter.Write("<input type=\"button\" value=\"" + HttpUtility.HtmlAttributeEncode(sText) + "\" onclick=\"" + WindowValue.PostBack(this, (iIndex++).ToString()) + "\" /> ");
            }
            p_objWriter.Write("</div>");
        }
    }
}

namespace Welririx.UI.Web.State {
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.UI.Web.Controls;

    /// <summary>
    /// A grid's rows and selection on one request.
    /// </summary>
    public class GridState {
        private readonly Grid m_gdGrid;

        internal GridState(Grid p_gdGrid, string p_sSelectedKey) {
            m_gdGrid = p_gdGrid;
            SelectedKey = string.IsNullOrEmpty(p_sSelectedKey) ? null : p_sSelectedKey;
            DataTable dtData = p_gdGrid.Data;
            SelectedRows = dtData == null || SelectedKey == null ? new List<GridRow>()
                : dtData.Rows.Cast<DataRow>().Where(r => Converter.CastToString(r[p_gdGrid.KeyColumn]) == p_sSelectedKey).Select(r => new GridRow(r)).ToList();
            DeletedKeys = new List<object>();
        }

        /// <summary>
        /// The key of the selected row, or null.
        /// </summary>
        public object SelectedKey { get; private set; }

        public IList<GridRow> SelectedRows { get; private set; }

        /// <summary>
        /// The keys of the rows the user deleted on this request.
        /// </summary>
        public IList<object> DeletedKeys { get; private set; }

        public Result AddData(DataView p_dvData) {
            return m_gdGrid.AddData(p_dvData.ToTable());
        }

        public Result AddData(DataTable p_dtData) {
            return m_gdGrid.AddData(p_dtData);
        }
    }

    /// <summary>
    /// One row of a grid, its cells by column name.
    /// </summary>
    public class GridRow {
        internal GridRow(DataRow p_drRow) {
            Cells = p_drRow.Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => new GridCell { Value = p_drRow[c] });
        }

        public IDictionary<string, GridCell> Cells { get; private set; }
    }

    public class GridCell {
        public object Value { get; set; }
    }
}
