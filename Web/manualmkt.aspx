<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="manualmkt.aspx.cs" Inherits="ManualMKT" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Manual MKT</title>
    <script type="text/javascript" src="Scripts/iERP.js"></script>
    <script type="text/javascript">
        function Validate() {
            if (document.getElementById('cmbInstrument').value == '0') { alert('Select Instrument'); return false; }
            if (document.getElementById('txtFromDate').value == '' || document.getElementById('txtToDate').value == '') { alert('Enter From and To Date'); return false; }
            return true;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <ajaxToolkit:ToolkitScriptManager ID="ToolkitScriptManager1" runat="server" />
        <asp:UpdatePanel ID="uplChildBody" runat="server">
            <ContentTemplate>
                <div id="divMainBody" runat="server">
                    <asp:HiddenField ID="hdnRecordKeyId" runat="server" Value="0" />
                    <asp:HiddenField ID="hdnRecordIds" runat="server" />
                    <asp:HiddenField ID="hdnUserId" runat="server" />
                    <asp:HiddenField ID="hdnBusinessUnitId" runat="server" />
                    <asp:HiddenField ID="hdnBranchId" runat="server" />
                    <asp:HiddenField ID="hdnLoginComments" runat="server" />
                    <asp:HiddenField ID="hdnRecordKeys" runat="server" />
                    <asp:HiddenField ID="hdnGRowCount" runat="server" />
                    <asp:Label ID="lblCaption" runat="server" CssClass="Caption" Text="Manual MKT" />
                    <div id="divChildBody" runat="server">
                        <table>
                            <tr><td class="Label">Instrument</td><td><asp:DropDownList ID="cmbInstrument" runat="server" /></td></tr>
                            <tr><td class="Label">From Date</td><td>
                                <asp:TextBox ID="txtFromDate" runat="server" />
                                <img id="imgCal1" runat="server" alt="Calendar" />
                                <ajaxToolkit:CalendarExtender ID="cal1" runat="server" TargetControlID="txtFromDate" PopupButtonID="imgCal1" Format="yyyy-MM-dd" />
                            </td></tr>
                            <tr><td class="Label">To Date</td><td>
                                <asp:TextBox ID="txtToDate" runat="server" />
                                <img id="imgCal2" runat="server" alt="Calendar" />
                                <ajaxToolkit:CalendarExtender ID="cal2" runat="server" TargetControlID="txtToDate" PopupButtonID="imgCal2" Format="yyyy-MM-dd" />
                            </td></tr>
                            <tr><td></td><td><asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" /></td></tr>
                        </table>
                    </div>
                </div>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Button ID="hiddenButton" runat="server" Style="display: none" />
        <asp:Panel ID="pnlWait" runat="server" Style="display: none">
            <asp:Label ID="lblloading" runat="server" Text="Please wait..." />
        </asp:Panel>
        <ajaxToolkit:ModalPopupExtender ID="modalProgress" runat="server" TargetControlID="hiddenButton" PopupControlID="pnlWait" />
    </form>
</body>
</html>
