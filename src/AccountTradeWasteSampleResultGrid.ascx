<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="AccountTradeWasteSampleResultGrid.ascx.cs" Inherits="Welririx.Billing.AccountTradeWasteSampleResultGrid" %>
<wx:Grid ID="gdSampleResults" runat="server" KeyColumn="gcAccountWasteResultID" AddHandler="OnClickNewSampleResults" ChangeHandler="OnClickChangeSampleResults" DeleteHandler="OnClickDeleteSampleResults">
    <wx:GridColumn ID="gcAccountWasteResultKey" runat="server" Visible="false" />
    <wx:GridColumn ID="gcSampleType" runat="server" HeaderText="Sample type" />
    <wx:GridColumn ID="gcUnits" runat="server" HeaderText="Units" />
    <wx:GridColumn ID="gcResult" runat="server" HeaderText="Result" />
    <wx:GridColumn ID="gcSampleRowStatus" runat="server" Visible="false" />
    <wx:GridColumn ID="gcAccountWasteResultID" runat="server" Visible="false" />
</wx:Grid>
