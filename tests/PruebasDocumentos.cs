/*
 * Exercises document requests, their review workflow, the mail it sends, formats and PDF display
 * directly through ClsTransacciones. Contexto.Iniciar sets up a request whose session belongs to
 * the given user. The helpers create rows and then read back the newest id with Max, which holds
 * only because tests run one at a time.
 */
namespace SistemaCtrlDoctos.Pruebas {
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Xunit;

    public class PruebasDocumentos {
        /// <summary>
        /// The content is checked byte for byte against what the database stores and what
        /// DesplegarPDF writes.
        /// </summary>
        private static readonly byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4 prueba");

        //Da de alta un usuario del tipo dado (2 CD, 3 SD, 4 AD) y devuelve su id
        private static int NuevoUsuario(int tipo, int idProceso) {
            // Saving the user runs inside a request signed in as user 1.
            Contexto.Iniciar(1);
            // Each call uses a new random name, so reruns against the same database do not repeat
            // it.
            string nombre = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
            new ClsTransacciones().guardarUsuario(0, nombre, nombre, "x", tipo, nombre + "@localhost", idProceso);
            return new Control_DocumentosEntities().tUsuarios.Max(u => u.IdUsuario);
        }

        //Solicitud con el PDF hecha por el administrador (id 1); devuelve su id
        private static int Solicitar(int idDocumento, string codigo, int noRevision, int idCategoria) {
            var archivo = Contexto.Iniciar(1, "doc.pdf", pdf);
            // The path "Proc/Doc\DOC-A" is later returned as "Proc-Doc-DOC-A": both kinds of
            // separator become hyphens.
            Assert.True(new ClsTransacciones().crearSolicitud(idDocumento, codigo, "Proc/Doc\\" + codigo, noRevision, idCategoria, archivo));
            return new Control_DocumentosEntities().tSolicitudes.Max(s => s.IdSolicitud);
        }

        //Registra el seguimiento como el usuario dado; devuelve la clave del nuevo estatus de la solicitud
        private static string Seguimiento(int idUsuario, int idSolicitud, string estatus) {
            Contexto.Iniciar(idUsuario);
            Assert.True(new ClsTransacciones().guardarSeguimiento(idSolicitud, estatus, "Revisado"));
            // A new context is used so the status is read from the database rather than from an
            // earlier cached entity.
            return new Control_DocumentosEntities().tSolicitudes.Find(idSolicitud).tEstatusDocumento.Clave;
        }

        private static string Correo(int idUsuario) => new Control_DocumentosEntities().tUsuarios.Find(idUsuario).Email;

        [Fact]
        public void DocumentosYSolicitudes() {
            // Document id 0 makes crearSolicitud create the document too; its new id is read back
            // from the request.
            int idSolicitud = Solicitar(0, "DOC-A", 0, 1);
            var solicitud = new Control_DocumentosEntities().tSolicitudes.Find(idSolicitud);
            Assert.Equal(pdf, solicitud.Documento);
            Assert.Equal("PRCD", solicitud.tEstatusDocumento.Clave);
            Assert.Single(solicitud.tSeguimientosDocumento);
            int id = solicitud.IdDocumento;
            var objT = new ClsTransacciones();
            Assert.Equal(new[] { id.ToString(), "DOC-A", "Proc-Doc-DOC-A", "No existe una versión autorizada.", "1" }, objT.datosDocumentoPorCodigo("DOC-A"));
            Assert.False(objT.solicitudCerrada(id));
            objT.actualizarDocumento(id, "Manual/1", 2);
            // Skip(2) followed by i != 1 keeps the original positions 2 and 4. The path becomes
            // "Manual-1", and the last entry changes from 1 to the 2 passed to
            // actualizarDocumento.
            Assert.Equal(new[] { "Manual-1", "2" }, new ClsTransacciones().datosDocumentoPorCodigo("DOC-A").Skip(2).Where((d, i) => i != 1));

            // The format is downloaded by request id. Its file name is built from the document
            // path "Manual-1" plus ".docx", not from "formato.v2.docx".
            objT.guardarFormatoAdjunto(id, Contexto.Iniciar(1, "formato.v2.docx", Encoding.ASCII.GetBytes("formato"), "application/msword"));
            objT.descargarFormato(idSolicitud);
            Contexto.ComprobarDescarga("application/msword", "Manual-1.docx", "formato");
            objT.eliminarFormatoAdjunto(id);
            var documento = new Control_DocumentosEntities().tDocumentos.Find(id);
            // The ?? chain is null only if the content, MIME type and extension were all cleared.
            Assert.Null(documento.Formato ?? (object)documento.MimeFormato ?? documento.ExtensionFormato);
        }

        [Fact]
        public void FlujoDeRevisionConCorreos() {
            // Only the third-type user gets a process id, 3; the others get 0.
            int cd = NuevoUsuario(2, 0), sd = NuevoUsuario(3, 3), ad = NuevoUsuario(4, 0);
            // The mailbox opens before the request, so the creation mail is Destinatarios[0],
            // followed by one mail per follow-up.
            using (var buzon = new BuzonSmtp()) {
                int idSolicitud = Solicitar(0, "DOC-B", 0, 3);
                // Each follow-up moves the status on: PRCD to PASD, then PAAD, then A.
                Assert.Equal("PASD", Seguimiento(cd, idSolicitud, " Aprobar"));
                Assert.Equal("PAAD", Seguimiento(sd, idSolicitud, " Aprobar"));
                Assert.Equal("A", Seguimiento(ad, idSolicitud, " Autorizar"));
                // There are four mails, one for the request and one for each of the three
                // follow-ups. Their subject upper-cases the path, as in PROC-DOC-DOC-B.
                Assert.Equal(Enumerable.Repeat("Cambio de Estatus. Documento: PROC-DOC-DOC-B", 4), buzon.Asuntos);
                //Solicitante y revisor, más los que toca avisar según el nuevo estatus
                Assert.Superset(new[] { "admin@localhost", Correo(cd) }.ToHashSet(), buzon.Destinatarios[0].ToHashSet());
                // Only this mail is compared exactly; the others use Superset and may include
                // further addresses.
                Assert.Equal(new[] { "admin@localhost", Correo(cd), Correo(sd) }.ToHashSet(), buzon.Destinatarios[1].ToHashSet());
                Assert.Superset(new[] { "admin@localhost", Correo(sd), Correo(ad) }.ToHashSet(), buzon.Destinatarios[2].ToHashSet());
                Assert.DoesNotContain(Correo(cd), buzon.Destinatarios[2]);
                Assert.Superset(new[] { "admin@localhost", Correo(cd), Correo(sd), Correo(ad) }.ToHashSet(), buzon.Destinatarios[3].ToHashSet());
            }
        }

        [Fact]
        public void RechazoObsoletoYRevisiones() {
            int cd = NuevoUsuario(2, 0);
            // This request is made before the mailbox opens, so Single sees only the rejection
            // mail.
            int idRechazada = Solicitar(0, "DOC-C", 0, 4);
            using (var buzon = new BuzonSmtp()) {
                Assert.Equal("R", Seguimiento(cd, idRechazada, "Rechazar"));
                Assert.Equal(new[] { "admin@localhost", Correo(cd) }.ToHashSet(), buzon.Destinatarios.Single().ToHashSet());
            }
            int idDocumento = new Control_DocumentosEntities().tSolicitudes.Find(idRechazada).IdDocumento;
            // After a rejection the document counts as closed; the freshly created document in
            // DocumentosYSolicitudes is not.
            Assert.True(new ClsTransacciones().solicitudCerrada(idDocumento));

            // Passing the existing document id adds a new request to the same document instead of
            // creating another.
            int anterior = Solicitar(idDocumento, "DOC-C", 0, 4);
            Seguimiento(1, anterior, " Autorizar");
            int vigente = Solicitar(idDocumento, "DOC-C", 1, 4);
            Seguimiento(1, vigente, " Autorizar");
            // With revisions 0 and 1 both authorized, the fourth entry of the document data reads
            // "2".
            Assert.Equal("2", new ClsTransacciones().datosDocumentoPorCodigo("DOC-C")[3]);
            //Otra solicitud marcada obsoleta deja obsoleta la autorizada anterior
            Assert.Equal("O", Seguimiento(1, Solicitar(idDocumento, "DOC-C", 2, 4), "Obsoleto"));
            var db = new Control_DocumentosEntities();
            Assert.Equal("O", db.tSolicitudes.Find(anterior).tEstatusDocumento.Clave);
            Assert.Equal("A", db.tSolicitudes.Find(vigente).tEstatusDocumento.Clave);

            // The newest follow-up on the current request is the one recorded by Seguimiento at
            // 270.
            int idSeguimiento = db.tSeguimientosDocumento.Where(s => s.IdSolicitud == vigente).Max(s => s.IdSeguimiento);
            // The last entry is the "Revisado" comment that Seguimiento passes to
            // guardarSeguimiento.
            Assert.Equal(new[] { vigente.ToString(), "DOC-C", "Proc-Doc-DOC-C", "Administración", "1", "Revisado" }, new ClsTransacciones().datosSeguimiento(idSeguimiento));
        }

        [Fact]
        public void VerPdfYRegistrarDescarga() {
            int idSolicitud = Solicitar(0, "DOC-D", 3, 2);
            Contexto.Iniciar(1);
            var objT = new ClsTransacciones();
            // Revision 3 appears in the file name as "- Rev. 3". The URL returned is relative, two
            // levels up, while the file itself lands in PDFTemp under the application base.
            Assert.Equal("../../PDFTemp/Proc-Doc-DOC-D- Rev. 3.pdf", objT.DesplegarPDF(idSolicitud));
            Assert.Equal(pdf, File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PDFTemp/Proc-Doc-DOC-D- Rev. 3.pdf")));
            // registrarDescarga takes no arguments, yet the record carries user 1 and this
            // request's document, so it is called after DesplegarPDF here.
            objT.registrarDescarga();
            var descarga = new Control_DocumentosEntities().tHistorialDescargas.OrderByDescending(d => d.IdDescarga).First();
            Assert.Equal(new[] { 1, new Control_DocumentosEntities().tSolicitudes.Find(idSolicitud).IdDocumento }, new[] { descarga.IdUsuario, descarga.IdDocumento });
        }
    }
}
