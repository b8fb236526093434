<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="AccountTradeWasteInformation.ascx.cs" Inherits="Welririx.Billing.AccountTradeWasteInformation" %>
<wx:GroupArea ID="gaAccountTradeWasteInformation" runat="server">
    <wx:GroupArea ID="gaInformation" runat="server" GroupingText="Information">
        <table>
            <tr>
                <td>Carrier registration</td>
                <td><wx:EditBox ID="ebCarrierRegistration" runat="server" Binding="AccountTradeWaste.TWVehicleReg.RegistrationNumber" TextChangedHandler="onTextChangeCarrier" LookupHandler="OnClickCarrierRegistration" /></td>
                <td>Trailer registration</td>
                <td><wx:EditBox ID="ebTrailerRegistration" runat="server" TextChangedHandler="onTextChangeTrailer" LookupHandler="OnClickTrailerRegistration" /></td>
            </tr>
            <tr>
                <td>Bill to account</td>
                <td><wx:EditBox ID="ebBillToAccount" runat="server" Binding="AccountTradeWaste.Account.Number" LookupHandler="OnClickBillToAccount" Required="true" /></td>
                <td>Name</td>
                <td><wx:EditBox ID="ebName" runat="server" Binding="AccountTradeWaste.Account.ResponsibleParty.FullName" Enabled="false" DisabledCanEdit="false" /></td>
            </tr>
            <tr>
                <td>Address</td>
                <td colspan="3"><wx:EditBox ID="ebAddress" runat="server" TextMode="MultiLine" Rows="4" Columns="40" Enabled="false" DisabledCanEdit="false" /></td>
            </tr>
            <tr>
                <td>Gross</td>
                <td><wx:EditBox ID="ebGross" runat="server" Binding="AccountTradeWaste.Gross" TextChangedHandler="onTextChangeGross" /></td>
                <td>Tare</td>
                <td><wx:EditBox ID="ebTare" runat="server" Binding="AccountTradeWaste.Tare" /></td>
            </tr>
            <tr>
                <td>Net</td>
                <td><wx:EditBox ID="ebNet" runat="server" Binding="AccountTradeWaste.Net" Enabled="false" DisabledCanEdit="false" /></td>
                <td>Unit of measure</td>
                <td>
                    <wx:DropDownBox ID="ddUOM" runat="server" Binding="AccountTradeWaste.UOM">
                        <asp:ListItem Value="" Text="" />
                        <asp:ListItem Value="t" Text="Tonnes" />
                        <asp:ListItem Value="kL" Text="Kilolitres" />
                        <asp:ListItem Value="m3" Text="Cubic metres" />
                    </wx:DropDownBox>
                </td>
            </tr>
            <tr>
                <td>Arrived</td>
                <td><wx:EditBox ID="ebArrived" runat="server" Binding="AccountTradeWaste.InDateTime" Required="true" /></td>
                <td>Departed</td>
                <td><wx:EditBox ID="ebDeparted" runat="server" Binding="AccountTradeWaste.OutDateTime" Required="true" TextChangedHandler="OnTextChangeDepartureTime" /></td>
            </tr>
            <tr>
                <td>Late fee</td>
                <td><wx:CheckBox ID="chkLateFee" runat="server" Binding="AccountTradeWaste.IsLateFee" /></td>
                <td>Late fee amount</td>
                <td><wx:EditBox ID="ebLateFeeAmount" runat="server" Binding="AccountTradeWaste.LateFeeAmount" Visible="false" /></td>
            </tr>
            <tr>
                <td>Nominated late fee</td>
                <td><wx:EditBox ID="ebNominatedLateFee" runat="server" Binding="AccountTradeWaste.NominatedOneoff.Code" LookupHandler="OnClickNominatedLateFeePopup" Visible="false" /></td>
            </tr>
        </table>
    </wx:GroupArea>
    <wx:GroupArea ID="gaLocationInformation" runat="server">
        <wx:Label ID="lblLocationInformation" runat="server" Text="Location" />
        <table>
            <tr>
                <td>Facility</td>
                <td><wx:EditBox ID="ebFacility" runat="server" Binding="AccountTradeWaste.Facility.ShortCode" /></td>
                <td>Area</td>
                <td><wx:EditBox ID="ebArea" runat="server" Binding="AccountTradeWaste.Area" /></td>
            </tr>
            <tr>
                <td>Specific location</td>
                <td><wx:EditBox ID="ebSpecificLocation" runat="server" Binding="AccountTradeWaste.SpecificLocation" /></td>
                <td>Service docket</td>
                <td><wx:EditBox ID="ebServiceDocket" runat="server" Binding="AccountTradeWaste.DocketNumber" /></td>
            </tr>
        </table>
    </wx:GroupArea>
    <wx:GroupArea ID="gaWasteInformation" runat="server">
        <wx:Label ID="lblWasteInformation" runat="server" Text="Waste" />
        <table>
            <tr>
                <td>Purchase order</td>
                <td><wx:EditBox ID="ebPurchaseOrder" runat="server" Binding="AccountTradeWaste.PurchaseOrder" /></td>
                <td>Origin of waste</td>
                <td><wx:EditBox ID="ebOriginOfWaste" runat="server" Binding="AccountTradeWaste.OriginOfWaste" /></td>
            </tr>
            <tr>
                <td>Officer</td>
                <td><wx:EditBox ID="ebOfficer" runat="server" Binding="AccountTradeWaste.Officer" /></td>
                <td>Appearance</td>
                <td><wx:EditBox ID="ebAppearance" runat="server" Binding="AccountTradeWaste.Appearance" /></td>
            </tr>
            <tr>
                <td>Odor</td>
                <td><wx:EditBox ID="ebOdor" runat="server" Binding="AccountTradeWaste.Odor" /></td>
                <td>Manifest attached</td>
                <td><wx:CheckBox ID="chkManfestAttached" runat="server" Binding="AccountTradeWaste.ManifestAttached" /></td>
            </tr>
            <tr>
                <td>Additional notes</td>
                <td colspan="3"><wx:EditBox ID="ebAdditionalNotes" runat="server" Binding="AccountTradeWaste.AdditionalNotes" TextMode="MultiLine" Rows="2" Columns="40" /></td>
            </tr>
        </table>
    </wx:GroupArea>
    <wx:GroupArea ID="GroupArea1" runat="server" GroupingText="Waste types">
        <wx:Grid ID="gdWasteTypes" runat="server" KeyColumn="gcTradeWasteFieldkey" AddHandler="OnClickNewWasteType" ChangeHandler="OnClickChangeWasteType" DeleteHandler="OnDeleteWasteType">
            <wx:GridColumn ID="gcTradeWasteFieldkey" runat="server" Visible="false" />
            <wx:GridColumn ID="gcAccountWasteKey" runat="server" Visible="false" />
            <wx:GridColumn ID="gcType" runat="server" HeaderText="Type" />
            <wx:GridColumn ID="gcDescription" runat="server" HeaderText="Description" />
            <wx:GridColumn ID="gcEPACat" runat="server" HeaderText="EPA category" />
            <wx:GridColumn ID="gcEPACart" runat="server" HeaderText="EPA certificate" />
            <wx:GridColumn ID="gcNonPres" runat="server" HeaderText="Non-presence number" />
            <wx:GridColumn ID="gcNet" runat="server" HeaderText="Net" />
            <wx:GridColumn ID="gcRowStatus" runat="server" Visible="false" />
        </wx:Grid>
    </wx:GroupArea>
    <wx:GroupArea ID="GroupArea2" runat="server" GroupingText="Sample results">
        <wx:Grid ID="gdSampleResults" runat="server" KeyColumn="gcAccountWasteResultID" AddHandler="OnClickNewSampleResults" ChangeHandler="OnClickChangeSampleResults" DeleteHandler="OnClickDeleteSampleResults">
            <wx:GridColumn ID="gcAccountWasteResultKey" runat="server" Visible="false" />
            <wx:GridColumn ID="gcSampleType" runat="server" HeaderText="Sample type" />
            <wx:GridColumn ID="gcUnits" runat="server" HeaderText="Units" />
            <wx:GridColumn ID="gcResult" runat="server" HeaderText="Result" />
            <wx:GridColumn ID="gcSampleRowStatus" runat="server" Visible="false" />
            <wx:GridColumn ID="gcAccountWasteResultID" runat="server" Visible="false" />
        </wx:Grid>
    </wx:GroupArea>
    <wx:GroupArea ID="GroupArea3" runat="server">
        <wx:NavigationBar ID="nbServiceDefinition" runat="server">
            <wx:Button ID="btnSave" runat="server" Text="Save and close" Handler="OnSaveAccountTradeWasteAndClose" />
        </wx:NavigationBar>
    </wx:GroupArea>
</wx:GroupArea>
