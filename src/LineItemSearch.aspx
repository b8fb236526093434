<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<!DOCTYPE html>
<html>
<head><title>Line Items</title></head>
<body>
    <form id="form1" runat="server">
        <wx:Grid ID="gdResults" runat="server" KeyColumn="LineItemSetup.LineItemSetupKey">
            <wx:GridColumn ID="gcKey" DataField="LineItemSetup.LineItemSetupKey" runat="server" Visible="false" />
            <wx:GridColumn ID="gcCode" DataField="LineItemSetup.Code" runat="server" HeaderText="Code" />
            <wx:GridColumn ID="gcDescription" DataField="LineItemSetup.Description" runat="server" HeaderText="Description" />
        </wx:Grid>
        <wx:NavigationBar ID="nbResults" runat="server">
            <wx:Button ID="btnChoose" runat="server" Text="Choose" Handler="OnClickChoose" />
            <wx:Button ID="btnCancel" runat="server" Text="Cancel" PredefinedType="Close" />
        </wx:NavigationBar>
    </form>
</body>
</html>
