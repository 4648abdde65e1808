/*
 * Checks reminder types and reminders through ClsTransacciones inside requests signed in as user
 * 1. Recipients are sent as a comma-separated string of user ids. datosRecordatorio returns, by
 * position: name, frequency, "si"/"no" for an attachment, message, recipients, a type id and a
 * day.
 */
namespace SistemaCtrlDoctos.Pruebas {
    using System.Linq;
    using System.Text;
    using System.Web.UI.WebControls;
    using Xunit;

    public class PruebasRecordatorios {
        [Fact]
        public void TiposDeRecordatorio() {
            Contexto.Iniciar(1);
            var objT = new ClsTransacciones();
            // Id 0 creates the type; the id is then read back with Max and used to rename it.
            Assert.True(objT.guardarTipo(0, "Auditoría"));
            int id = new Control_DocumentosEntities().tTiposRecordatorios.Max(t => t.IdTipoRecordatorio);
            Assert.True(objT.guardarTipo(id, "Auditoría interna"));
            // The third entry of infoTipo is null for this type.
            Assert.Equal(new[] { id.ToString(), "Auditoría interna", null }, new ClsTransacciones().infoTipo(id));
            DropDownList ddlTipoBusqueda = new DropDownList(), ddlTipoRecordatorio = new DropDownList();
            // Both lists are filled from the same data, including a pre-existing "General" type
            // with value 1.
            objT.fillDropsTiposRecordatorios(ddlTipoBusqueda, ddlTipoRecordatorio);
            foreach (var ddl in new[] { ddlTipoBusqueda, ddlTipoRecordatorio }) {
                Assert.Equal("General", ddl.Items.FindByValue("1").Text);
                Assert.Equal("Auditoría interna", ddl.Items.FindByValue(id.ToString()).Text);
            }
        }

        [Fact]
        public void Recordatorios() {
            var adjunto = Contexto.Iniciar(1, "acta.txt", Encoding.ASCII.GetBytes("acta"), "text/plain");
            var objT = new ClsTransacciones();
            objT.guardarUsuario(0, "Abel Alba", "AAAA", "x", 2, "aa@localhost", 0);
            var ddlCorreos = new DropDownList();
            // The list shows full names as text and user ids as values.
            objT.fillDropCorreos(ref ddlCorreos);
            var nombres = ddlCorreos.Items.Cast<ListItem>().Select(i => i.Text).ToList();
            //Por nombre: el nuevo va antes que el administrador
            Assert.True(nombres.IndexOf("Abel Alba") < nombres.IndexOf("Administrador del Sistema"));
            // "1" is the administrator, plus the id of the user just created.
            string usuarios = "1," + ddlCorreos.Items.FindByText("Abel Alba").Value;
            Assert.True(objT.guardarRecordatorio(0, "Junta", "Semanal", adjunto, "Mensaje", usuarios, 1, "Lunes"));
            int id = new Control_DocumentosEntities().tRecordatorios.Max(r => r.IdRecordatorio);
            // "si" appears because a file was uploaded with the reminder.
            Assert.Equal(new[] { "Junta", "Semanal", "si", "Mensaje", usuarios, "1", "Lunes" }, objT.datosRecordatorio(id));
            objT.descargarAdjunto(id);
            // Unlike document formats, the attachment is downloaded under its uploaded name
            // "acta.txt".
            Contexto.ComprobarDescarga("text/plain", "acta.txt", "acta");
            // After one call on a newly saved reminder, Activa reads false.
            objT.ActivarDesactivar(id);
            Assert.False(new Control_DocumentosEntities().tRecordatorios.Find(id).Activa);
            // Removing the attachment changes the third entry to "no" but keeps the reminder,
            // which is deleted only at 384.
            objT.eliminarAdjunto(id);
            Assert.Equal("no", new ClsTransacciones().datosRecordatorio(id)[2]);
            objT.eliminarRecordatorio(id);
            Assert.Null(new Control_DocumentosEntities().tRecordatorios.Find(id));
        }

        [Fact]
        public void EdicionDestinatarios() {
            // An empty file name with zero bytes is treated as having no attachment.
            var sinAdjunto = Contexto.Iniciar(1, "", new byte[0]);
            var objT = new ClsTransacciones();
            objT.guardarUsuario(0, "Beto Bravo", "BABB", "x", 2, "bb@localhost", 0);
            string usuarios = new Control_DocumentosEntities().tUsuarios.Max(u => u.IdUsuario).ToString();
            Assert.True(objT.guardarRecordatorio(0, "Revisión", "Mensual", sinAdjunto, "", "1", 1, "15"));
            int id = new Control_DocumentosEntities().tRecordatorios.Max(r => r.IdRecordatorio);
            //Los destinatarios se reemplazan y un recordatorio diario no lleva día
            Assert.True(objT.guardarRecordatorio(id, "Revisión", "Diario", sinAdjunto, "", usuarios, 1, "15"));
            var datos = new ClsTransacciones().datosRecordatorio(id);
            // The frequency changed to "Diario", and the recipients are now only the new user,
            // dropping "1".
            Assert.Equal(new[] { "Diario", "no", usuarios }, new[] { datos[1], datos[2], datos[4] });
            // The day "15" was passed again but is not kept for a daily reminder.
            Assert.Null(datos[6]);
            //Sin destinatarios también se guarda
            Assert.True(objT.guardarRecordatorio(id, "Sin destinatarios", "Diario", sinAdjunto, "", "", 1, ""));
            // The Where keeps positions 0 and 4, the name and the recipients.
            Assert.Equal(new[] { "Sin destinatarios", "" }, new ClsTransacciones().datosRecordatorio(id).Where((d, i) => i == 0 || i == 4));
        }
    }
}
