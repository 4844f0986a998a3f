<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="InstrumentConfig.aspx.cs" Inherits="InstrumentConfig" %>
<%@ Register Src="~/iERPToolBar.ascx" TagName="iERPToolBar" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Instrument Configuration</title>
    <script type="text/javascript" src="Scripts/iERP.js"></script>
</head>
<body>
    <form id="Form1" runat="server">
        <ajaxToolkit:ToolkitScriptManager ID="ToolkitScriptManager1" runat="server" />
        <asp:UpdatePanel ID="uplChildBody" runat="server">
            <ContentTemplate>
                <div id="divMainBody" runat="server">
                    <div id="divHeader" runat="server">
                        <uc1:iERPToolBar ID="iERPToolBar1" runat="server" />
                    </div>
                    <asp:HiddenField ID="hdnRecordKeyId" runat="server" Value="0" />
                    <asp:HiddenField ID="hdnRecordIds" runat="server" />
                    <asp:HiddenField ID="hdnUserId" runat="server" />
                    <asp:HiddenField ID="hdnBusinessUnitId" runat="server" />
                    <asp:HiddenField ID="hdnBranchId" runat="server" />
                    <asp:HiddenField ID="hdnEquipmentId" runat="server" />
                    <asp:HiddenField ID="hdnOldEquipmentId" runat="server" />
                    <asp:HiddenField ID="hdnEquipmentType" runat="server" />
                    <asp:HiddenField ID="hdnOldEquipmentType" runat="server" />
                    <asp:HiddenField ID="hdnstatus" runat="server" />
                    <asp:HiddenField ID="hdnLoginComments" runat="server" />
                    <asp:HiddenField ID="hdnAccessUserName" runat="server" />
                    <asp:HiddenField ID="hdnEquipmentPLCCode" runat="server" />
                    <asp:HiddenField ID="hdnEquipmentPLCTotalSensor" runat="server" />
                    <asp:HiddenField ID="hdnEquipmentPLCVersion" runat="server" />
                    <asp:HiddenField ID="hdnBiometricIPAddress" runat="server" />
                    <asp:HiddenField ID="hdnAccessUserCode" runat="server" />
                    <asp:HiddenField ID="hdnBreakCheck" runat="server" Value="0" />
                    <div id="divChildBody" runat="server">
                        <table>
                            <tr><td class="Label">Equipment Name</td><td><asp:TextBox ID="txtEquipmentName" runat="server" MaxLength="100" /></td></tr>
                            <tr><td class="Label">Status</td><td><asp:TextBox ID="txtStatus" runat="server" ReadOnly="true" /></td></tr>
                            <tr><td class="Label">Equipment Address</td><td>
                                <asp:TextBox ID="txtEquipmentId1" runat="server" MaxLength="3" Width="30" />.<asp:TextBox ID="txtEquipmentId2" runat="server" MaxLength="3" Width="30" />.<asp:TextBox ID="txtEquipmentId3" runat="server" MaxLength="3" Width="30" />.<asp:TextBox ID="txtEquipmentId4" runat="server" MaxLength="3" Width="30" />
                                <asp:ImageButton ID="imgbtnCheckAvailable" runat="server" AlternateText="Check Available" CausesValidation="false" OnClick="imgbtnCheckAvailable_Click" />
                                <div id="divCheckInstrument" runat="server" visible="false">
                                    <img id="imgLoading" runat="server" alt="Checking..." /> Checking equipment...
                                    <asp:ImageButton ID="imgbtnBreakCheck" runat="server" AlternateText="Break" CausesValidation="false" OnClick="imgbtnimgbtnBreakCheck_Click" />
                                </div>
                                <asp:Timer ID="tmrCheckInstrument" runat="server" Interval="2000" Enabled="false" OnTick="tmrCheckInstrument_OnTick" />
                            </td></tr>
                            <tr><td class="Label">Log Rate (minutes)</td><td><asp:DropDownList ID="cmbEquipmnetLogRate" runat="server"><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="15">15</asp:ListItem><asp:ListItem Value="30">30</asp:ListItem><asp:ListItem Value="60">60</asp:ListItem></asp:DropDownList></td></tr>
                            <tr><td class="Label">Active Channel</td><td><asp:DropDownList ID="cmbActiveChannel" runat="server"><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="11">11</asp:ListItem><asp:ListItem Value="12">12</asp:ListItem><asp:ListItem Value="13">13</asp:ListItem><asp:ListItem Value="14">14</asp:ListItem><asp:ListItem Value="15">15</asp:ListItem><asp:ListItem Value="16">16</asp:ListItem></asp:DropDownList></td></tr>
                            <tr><td class="Label">Equipment Type</td><td><asp:TextBox ID="txtEquipmentType" runat="server" ReadOnly="true" /><asp:DropDownList ID="cmbEquipmentType" runat="server" Visible="false" /></td></tr>
                            <tr><td class="Label">Door Access</td><td><asp:DropDownList ID="cmbDoorAccessType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbDoorAccessType_SelectedIndexChanged"><asp:ListItem Value="N">None</asp:ListItem><asp:ListItem Value="P">Proximity</asp:ListItem><asp:ListItem Value="B">Biometric</asp:ListItem></asp:DropDownList></td></tr>
                        </table>
                        <asp:Panel ID="pnlDoorAccess" runat="server">
                            <asp:Panel ID="pnlBiometricIpAddress" runat="server">
                                Biometric Address
                                <asp:TextBox ID="txtBiometricIPAddress1" runat="server" MaxLength="3" Width="30" />.<asp:TextBox ID="txtBiometricIPAddress2" runat="server" MaxLength="3" Width="30" />.<asp:TextBox ID="txtBiometricIPAddress3" runat="server" MaxLength="3" Width="30" />.<asp:TextBox ID="txtBiometricIPAddress4" runat="server" MaxLength="3" Width="30" />
                                Banner Text <asp:TextBox ID="txtBiometricBannerText" runat="server" MaxLength="100" />
                            </asp:Panel>
                            User Name Display <asp:CheckBox ID="chkDoorAccessUserNameDisplay" runat="server" Text="Disabled" AutoPostBack="true" OnCheckedChanged="chkDoorAccessUserNameDisplay_CheckedChanged" />
                                <asp:Panel ID="pnlaccessUseCode1" runat="server">
                                    User 1 <asp:TextBox ID="txtaccessUseName1" runat="server" MaxLength="50" /><asp:HiddenField ID="hdnaccessUseName1" runat="server" />
                                    Code <asp:TextBox ID="txtaccessUseCode1" runat="server" MaxLength="10" /><asp:HiddenField ID="hdnaccessUseCode1" runat="server" />
                                </asp:Panel>
                                <asp:Panel ID="pnlaccessUseCode2" runat="server">
                                    User 2 <asp:TextBox ID="txtaccessUseName2" runat="server" MaxLength="50" /><asp:HiddenField ID="hdnaccessUseName2" runat="server" />
                                    Code <asp:TextBox ID="txtaccessUseCode2" runat="server" MaxLength="10" /><asp:HiddenField ID="hdnaccessUseCode2" runat="server" />
                                </asp:Panel>
                                <asp:Panel ID="pnlaccessUseCode3" runat="server">
                                    User 3 <asp:TextBox ID="txtaccessUseName3" runat="server" MaxLength="50" /><asp:HiddenField ID="hdnaccessUseName3" runat="server" />
                                    Code <asp:TextBox ID="txtaccessUseCode3" runat="server" MaxLength="10" /><asp:HiddenField ID="hdnaccessUseCode3" runat="server" />
                                </asp:Panel>
                                <asp:Panel ID="pnlaccessUseCode4" runat="server">
                                    User 4 <asp:TextBox ID="txtaccessUseName4" runat="server" MaxLength="50" /><asp:HiddenField ID="hdnaccessUseName4" runat="server" />
                                    Code <asp:TextBox ID="txtaccessUseCode4" runat="server" MaxLength="10" /><asp:HiddenField ID="hdnaccessUseCode4" runat="server" />
                                </asp:Panel>
                                <asp:Panel ID="pnlaccessUseCode5" runat="server">
                                    User 5 <asp:TextBox ID="txtaccessUseName5" runat="server" MaxLength="50" /><asp:HiddenField ID="hdnaccessUseName5" runat="server" />
                                    Code <asp:TextBox ID="txtaccessUseCode5" runat="server" MaxLength="10" /><asp:HiddenField ID="hdnaccessUseCode5" runat="server" />
                                </asp:Panel>
                                <asp:Panel ID="pnlaccessUseCode6" runat="server">
                                    User 6 <asp:TextBox ID="txtaccessUseName6" runat="server" MaxLength="50" /><asp:HiddenField ID="hdnaccessUseName6" runat="server" />
                                    Code <asp:TextBox ID="txtaccessUseCode6" runat="server" MaxLength="10" /><asp:HiddenField ID="hdnaccessUseCode6" runat="server" />
                                </asp:Panel>
                        </asp:Panel>
                        <asp:Literal ID="LitDetails" runat="server" />
                    </div>
                </div>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
