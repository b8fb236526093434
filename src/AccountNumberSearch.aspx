<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<!DOCTYPE html>
<html>
<head><title>Accounts</title></head>
<body>
    <form id="form1" runat="server">
        <wx:Grid ID="gdResults" runat="server" KeyColumn="AccountKey">
            <wx:GridColumn ID="AccountKey" runat="server" Visible="false" />
            <wx:GridColumn ID="Number" runat="server" HeaderText="Account number" />
            <wx:GridColumn ID="ResponsibleParty" runat="server" HeaderText="Responsible party" />
        </wx:Grid>
        <wx:NavigationBar ID="nbResults" runat="server">
            <wx:Button ID="btnChoose" runat="server" Text="Choose" Handler="OnClickChoose" />
            <wx:Button ID="btnCancel" runat="server" Text="Cancel" PredefinedType="Close" />
        </wx:NavigationBar>
    </form>
</body>
</html>
