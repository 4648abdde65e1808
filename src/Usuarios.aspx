<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Usuarios.aspx.cs" Inherits="SistemaCtrlDoctos.Usuarios" ClientIDMode="Static" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Usuarios</title>
    <script type="text/javascript">
        //Carga en el formulario el usuario al que se le dio doble clic
        function editarUsuario(id) {
            PageMethods.datosUsuario(id, function (datos) {
                var campos = ['txtIdUsuario', 'txtNombreCompleto', 'txtNombreUsuario', 'ddlTiposUsuarios', 'txtEmail', 'ddlProcesos'];
                for (var i = 0; i < campos.length; i++)
                    document.getElementById(campos[i]).value = datos[i];
                document.getElementById('chkCambiarPwd').checked = false;
                cambiarPwd();
            });
            return false;
        }

        //La contraseña de un usuario existente solo se cambia si se marca la casilla
        function cambiarPwd() {
            var bloquear = document.getElementById('txtIdUsuario').value != '0' && !document.getElementById('chkCambiarPwd').checked;
            document.getElementById('txtPassword').disabled = document.getElementById('txtPasswordRep').disabled = bloquear;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <h1>Usuarios</h1>
        <asp:GridView ID="gvUsuarios" runat="server" DataSourceID="SDSUsuarios" OnRowDataBound="gvUsuarios_RowDataBound" />
        <asp:SqlDataSource ID="SDSUsuarios" runat="server" ProviderName="Npgsql" ConnectionString="<%$ ConnectionStrings:Control_DocumentosEntities %>"
            SelectCommand='SELECT u."IdUsuario", u."NombreCompleto" AS "Nombre", u."NombreUsuario" AS "RFC", u."Email" AS "Correo", t."DescripcionTipoUsuario" AS "Tipo"
                FROM "tUsuarios" u JOIN "tTiposUsuario" t ON t."IdTipoUsuario" = u."IdTipoUsuario" WHERE NOT u."Eliminado" ORDER BY u."NombreCompleto"' />
        <asp:TextBox ID="txtIdUsuario" runat="server" Text="0" style="display:none" />
        <p>Nombre completo: <asp:TextBox ID="txtNombreCompleto" runat="server" /></p>
        <p>RFC: <asp:TextBox ID="txtNombreUsuario" runat="server" /></p>
        <p>Tipo de usuario: <asp:DropDownList ID="ddlTiposUsuarios" runat="server" /></p>
        <p>Proceso: <asp:DropDownList ID="ddlProcesos" runat="server" /></p>
        <p>Correo: <asp:TextBox ID="txtEmail" runat="server" /></p>
        <p><asp:CheckBox ID="chkCambiarPwd" runat="server" Text="Cambiar contraseña" onclick="cambiarPwd()" /></p>
        <p>Contraseña: <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
        <p>Repetir contraseña: <asp:TextBox ID="txtPasswordRep" runat="server" TextMode="Password" />
            <asp:CompareValidator ID="cvPassword" runat="server" ControlToValidate="txtPasswordRep" ControlToCompare="txtPassword" ErrorMessage="Las contraseñas no coinciden." /></p>
        <asp:Button ID="btnGuardar" runat="server" Text="Guardar" OnClick="btnGuardar_Click" />
    </form>
</body>
</html>
