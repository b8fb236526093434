<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Welririx.Billing.Default" %>
<!DOCTYPE html>
<html>
<head><title>Trade Waste</title></head>
<body>
    <h1>Trade waste</h1>
    <form method="get" action="Default.aspx">
        Account service key <input type="text" name="AccountServiceKey" /> <input type="submit" id="btnNewRecord" value="New record" />
    </form>
    <form method="get" action="Default.aspx">
        Record keys (A,B,C) <input type="text" name="AccountTradeWasteKey" /> <input type="submit" id="btnOpenRecords" value="Open records" />
    </form>
    <form id="form1" runat="server"></form>
</body>
</html>
