<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="default.aspx.cs" Inherits="Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Sign In</title>
</head>
<body>
    <form id="Form1" runat="server">
        <div class="Login">
            <table>
                <tr><td>User Name</td><td><asp:TextBox ID="txtUserName" runat="server" MaxLength="50" /></td></tr>
                <tr><td>Password</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" MaxLength="50" /></td></tr>
                <tr><td></td><td><asp:Button ID="btnLogin" runat="server" Text="Sign In" OnClick="btnLogin_Click" /></td></tr>
            </table>
        </div>
    </form>
</body>
</html>
