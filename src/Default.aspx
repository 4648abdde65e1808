<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="SistemaCtrlDoctos.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Sistema de Control de Documentos</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h1>Sistema de Control de Documentos</h1>
        <p><asp:Label ID="lblUsuario" runat="server" /></p>
        <p>Usuario: <asp:TextBox ID="txtUsuario" runat="server" /></p>
        <p>Contraseña: <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
        <asp:Button ID="btnEntrar" runat="server" Text="Entrar" OnClick="btnEntrar_Click" />
    </form>
</body>
</html>
