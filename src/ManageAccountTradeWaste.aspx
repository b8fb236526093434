<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ManageAccountTradeWaste.aspx.cs" Inherits="Welririx.Billing.ManageAccountTradeWaste" %>
<!DOCTYPE html>
<html>
<head><title>Account Trade Waste</title></head>
<body>
    <form id="form1" runat="server">
        <wx:GroupArea ID="gaAccountTradeWaste" runat="server">
            <wx:UserControlContainer ID="uccAccountTradeWaste" runat="server" />
        </wx:GroupArea>
        <wx:NavigationBar ID="nbAccountTradeWaste" runat="server">
            <wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnSaveAccountTradeWaste" />
            <wx:Button ID="Button1" runat="server" Text="Edit" PredefinedType="Edit" />
            <wx:Button ID="Button2" runat="server" Text="Close" PredefinedType="Close" />
        </wx:NavigationBar>
    </form>
</body>
</html>
