<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CompanyInformation.aspx.cs" Inherits="CompanyInformation" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Company Information</title>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>Company Information</h3>
        <asp:Label ID="lblApplicationVersion" runat="server" />
        <ul>
            <li><a href="InstrumentConfig.aspx?PgAccess=1111&amp;MNN=Instrument%20Configuration&amp;SearchCode=EquipmentMasterSearch">Instrument Configuration</a></li>
            <li><a href="manualmkt.aspx?PgAccess=1111&amp;MDN=Manual%20MKT">Manual MKT</a></li>
            <li><a href="logout.aspx">Log Out</a></li>
        </ul>
    </form>
</body>
</html>
