<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="logout.aspx.cs" Inherits="Admin_LogOut" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Log Out</title>
</head>
<body>
    <form id="Form1" runat="server"></form>
</body>
</html>
