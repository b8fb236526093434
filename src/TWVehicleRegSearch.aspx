<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<!DOCTYPE html>
<html>
<head><title>Registered Vehicles</title></head>
<body>
    <form id="form1" runat="server">
        <wx:Grid ID="gdResults" runat="server" KeyColumn="TWVehicleRegKey">
            <wx:GridColumn ID="TWVehicleRegKey" runat="server" Visible="false" />
            <wx:GridColumn ID="RegistrationNumber" runat="server" HeaderText="Registration" />
            <wx:GridColumn ID="Tare" runat="server" HeaderText="Tare" />
            <wx:GridColumn ID="GrossMax" runat="server" HeaderText="Gross maximum" />
            <wx:GridColumn ID="Owner" runat="server" HeaderText="Owner" />
        </wx:Grid>
        <wx:NavigationBar ID="nbResults" runat="server">
            <wx:Button ID="btnChoose" runat="server" Text="Choose" Handler="OnClickChoose" />
            <wx:Button ID="btnCancel" runat="server" Text="Cancel" PredefinedType="Close" />
        </wx:NavigationBar>
    </form>
</body>
</html>
