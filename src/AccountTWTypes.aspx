<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AccountTWTypes.aspx.cs" Inherits="Welririx.Billing.AccountTWTypes" %>
<!DOCTYPE html>
<html>
<head><title>Trade Waste Types</title></head>
<body>
    <form id="form1" runat="server">
        <wx:GroupArea ID="gaWasteInformation" runat="server" GroupingText="Waste types of the account service">
            <wx:Grid ID="gdAccountTWWasteTypes" runat="server" KeyColumn="gcAccountTWTradeWasteFieldKey">
                <wx:GridColumn ID="gcAccountTWTradeWasteFieldKey" runat="server" Visible="false" />
                <wx:GridColumn ID="gcAccountTWType" runat="server" HeaderText="Type" />
                <wx:GridColumn ID="gcAccountTWDescription" runat="server" HeaderText="Description" />
            </wx:Grid>
        </wx:GroupArea>
        <wx:NavigationBar ID="nbAccountTWTypes" runat="server">
            <wx:Button ID="btnSave" runat="server" Text="OK" Handler="onSaveAccountTWTypes" />
            <wx:Button ID="Button1" runat="server" Text="Cancel" PredefinedType="Close" />
            <wx:Button ID="Button2" runat="server" Text="Close" PredefinedType="Close" />
        </wx:NavigationBar>
    </form>
</body>
</html>
