<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="iERPToolBar.ascx.cs" Inherits="iERPToolBar" %>
<table class="ToolBar">
    <tr>
        <td class="Caption"><asp:Label ID="lblCaption" runat="server" /></td>
        <td id="tclAdd" runat="server"><asp:Button ID="btnAdd" runat="server" Text="Add" CausesValidation="false" OnClick="btnAdd_Click" /></td>
        <td id="tclEdit" runat="server"><asp:Button ID="btnEdit" runat="server" Text="Edit" CausesValidation="false" OnClick="btnEdit_Click" /></td>
        <td id="tclSave" runat="server"><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" /></td>
        <td id="tclDelete" runat="server"><asp:Button ID="btnDelete" runat="server" Text="Delete" CausesValidation="false" OnClick="btnDelete_Click" /></td>
        <td id="tclFind" runat="server"><asp:Button ID="btnFind" runat="server" Text="Find" CausesValidation="false" OnClick="btnFind_Click" /></td>
        <td id="tclHelp" runat="server"><asp:Button ID="btnHelp" runat="server" Text="Help" CausesValidation="false" OnClick="btnHelp_Click" /></td>
        <td id="tclPrint" runat="server"><asp:Button ID="btnPrint" runat="server" Text="Print" CausesValidation="false" OnClick="btnPrint_Click" /></td>
        <td id="tclRefresh" runat="server"><asp:Button ID="btnRefresh" runat="server" Text="Refresh" CausesValidation="false" OnClick="btnRefresh_Click" /></td>
        <td id="tclExit" runat="server"><asp:Button ID="btnExit" runat="server" Text="Exit" CausesValidation="false" OnClick="btnExit_Click" /></td>
    </tr>
    <tr>
        <td colspan="10">
            <asp:ListBox ID="lstRecordList" runat="server" SelectionMode="Multiple" Rows="6" Visible="false" />
            Comments <asp:TextBox ID="txtComments" runat="server" MaxLength="255" />
        </td>
    </tr>
</table>
