<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AccountTradeWasteSampleResults.aspx.cs" Inherits="Welririx.Billing.AccountTradeWasteSampleResults" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Sample Results</title></head>
<body>
    <form id="form1" runat="server">
        <wx:GroupArea ID="gaSampleResults" runat="server" GroupingText="Sample result">
            <table>
                <tr><td>Sample type</td><td><wx:EditBox ID="ebSampleType" runat="server" Binding="AccountWasteResult.SampleType.Code" Required="true" /></td></tr>
                <tr><td>Units</td><td><wx:EditBox ID="ebSampleUnits" runat="server" Binding="AccountWasteResult.SampleUnit.Code" Required="true" /></td></tr>
                <tr><td>Result</td><td><wx:EditBox ID="ebResult" runat="server" Binding="AccountWasteResult.ResultValue" Required="true" /></td></tr>
            </table>
        </wx:GroupArea>
        <wx:NavigationBar ID="nbSampleTypes" runat="server">
            <wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnClickSaveSampleResults" />
            <wx:Button ID="Button1" runat="server" Text="Cancel" PredefinedType="Close" />
            <wx:Button ID="Button2" runat="server" Text="Close" PredefinedType="Close" />
        </wx:NavigationBar>
    </form>
</body>
</html>
