<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="WasteTypes.aspx.cs" Inherits="Welririx.Billing.WasteTypes" %>
<!DOCTYPE html>
<html>
<head><title>Trade Waste Types</title></head>
<body>
    <form id="form1" runat="server">
        <wx:GroupArea ID="gaWasteInformation" runat="server" GroupingText="Waste type">
            <table>
                <tr><td>Type</td><td><wx:EditBox ID="ebType" runat="server" Binding="AccountWaste.TradeWasteField.TradeWasteType.Code" LookupHandler="OnClickType" Required="true" /></td></tr>
                <tr><td>Description</td><td><wx:EditBox ID="ebDescription" runat="server" Binding="AccountWaste.TradeWasteField.TradeWasteType.Description" Enabled="false" /></td></tr>
                <tr><td>EPA category</td><td><wx:EditBox ID="ebEPACat" runat="server" Binding="AccountWaste.TradeWasteField.TradeWasteType.EPACategory" Enabled="false" /></td></tr>
                <tr><td>EPA certificate</td><td><wx:EditBox ID="ebEPACert" runat="server" Binding="AccountWaste.EPANumber" /></td></tr>
                <tr><td>Non-presence number</td><td><wx:EditBox ID="ebNonPres" runat="server" Binding="AccountWaste.NPNumber" /></td></tr>
                <tr><td>Net</td><td><wx:EditBox ID="ebNet" runat="server" Binding="AccountWaste.Net" Required="true" /></td></tr>
            </table>
        </wx:GroupArea>
        <wx:NavigationBar ID="nbServiceDefinition" runat="server">
            <wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnClickSaveWasteType" />
            <wx:Button ID="Button1" runat="server" Text="Types" Handler="OnClickType" />
            <wx:Button ID="Button2" runat="server" Text="Cancel" PredefinedType="Close" />
        </wx:NavigationBar>
    </form>
</body>
</html>
