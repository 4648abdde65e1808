/*
 * Provides the data and workflow layer for a document-control web application through Entity
 * Framework, ASP.NET session state and SMTP mail. Login stores the user id in
 * Session["IdUsuario"], and most write methods later read that key to stamp the acting user. A
 * document revision moves through a request (tSolicitudes) and its tracking rows
 * (tSeguimientosDocumento). Each tracking row updates the request's status, sends a notification
 * email and, for the key O, can make older approved requests obsolete. Methods share one context
 * and commit through SaveChanges, so ids of new rows are read from the context's Local cache after
 * saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

namespace SistemaCtrlDoctos {

/// <summary>
/// Exposes login, users, news, related pages, documents and requests, reminders and file downloads,
/// all backed by one shared context and the current HttpContext.
/// </summary>
public class ClsTransacciones {

    /// <summary>
    /// One context per instance, shared by every method except DesplegarPDF; ultimoDocumento,
    /// ultimaSolicitud and ultimoRecordatorio rely on it tracking the rows this same instance just
    /// saved.
    /// </summary>
    private Control_DocumentosEntities db = new Control_DocumentosEntities();

    /// <summary>
    /// Returns true only when a non-deleted user with this exact name exists and the SHA1 hash of
    /// the given password equals the stored Password string; any exception during lookup also
    /// yields false.
    /// </summary>
    public bool validarUsuario(string usuario, string password) {

        bool resultado;

        try {

            tUsuarios dbUser = (from f in db.tUsuarios
                                where f.NombreUsuario == usuario && f.Eliminado == false
                                select f).FirstOrDefault();

            if (dbUser != null) {

                string passwordEncriptado = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(password, "SHA1");
                if (passwordEncriptado == dbUser.Password) {

                    // Session["IdUsuario"] is the key every later write reads to know who acted,
                    // so it must be set before the cookie makes the user look authenticated.
                    System.Web.HttpContext.Current.Session["IdUsuario"] = dbUser.IdUsuario;
                    // The false argument issues a non-persistent cookie that is not kept past the
                    // browser session.
                    System.Web.Security.FormsAuthentication.SetAuthCookie(dbUser.NombreUsuario, false);
                    resultado = true;

                } else
                    resultado = false;

            } else
                resultado = false;

        }
        catch (Exception) {

            resultado = false;
        }

        return resultado;
    }

    /// <summary>
    /// Returns [user name, type description, type key]; with no null check, an id with no row
    /// throws to the caller.
    /// </summary>
    public string[] infoUsuarioDisplay(int idUsuario) {

        tUsuarios varUsuario = db.tUsuarios.Find(idUsuario);

        return new string[] { varUsuario.NombreUsuario, varUsuario.tTiposUsuario.DescripcionTipoUsuario, varUsuario.tTiposUsuario.Clave};

    }

    /// <summary>
    /// Returns [id, full name, user name, type id, email, process id]; a null IdProceso becomes an
    /// empty string through ToString.
    /// </summary>
    public string[] infoUsuarioEdicion(int idUsuario) {

        tUsuarios varUsuario = db.tUsuarios.Find(idUsuario);

        return new string[] { varUsuario.IdUsuario.ToString(), varUsuario.NombreCompleto, varUsuario.NombreUsuario, varUsuario.IdTipoUsuario.ToString(), varUsuario.Email, varUsuario.IdProceso.ToString() };

    }

    /// <summary>
    /// Inserts when idUsuario is 0 and updates otherwise; returns false on any exception, including
    /// an unknown type id seen by esSubDirector.
    /// </summary>
    public bool guardarUsuario(int idUsuario, string nombreCompleto, string nombreUsuario, string password, int tipoUsuario, string email, int idProceso) {

        try {

            // The boolean result is ignored; the call matters only because, when the name belongs
            // to a deleted user, it swaps idUsuario for that user's id so the old row is revived
            // and updated rather than a duplicate name inserted.
            usuarioExistente(nombreUsuario, ref idUsuario);

            tUsuarios dbUser = db.tUsuarios.Create();

            if (idUsuario != 0)
                dbUser = db.tUsuarios.Find(idUsuario);

            dbUser.NombreCompleto = nombreCompleto;
            dbUser.NombreUsuario = nombreUsuario;

            // An empty password leaves the stored hash untouched, which lets an edit keep the
            // current password.
            if (password != "") {
                dbUser.Password = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(password, "SHA1");
            }

            dbUser.IdTipoUsuario = tipoUsuario;
            dbUser.Email = email;
            dbUser.Eliminado = false;

            // Only users whose type key is SD keep a process id; every other type is saved with
            // IdProceso null, which correosPorTipoUsuario later matches against a document's
            // category.
            if (esSubDirector(tipoUsuario))
                dbUser.IdProceso = idProceso;
            else
                dbUser.IdProceso = null;

            if (idUsuario != 0)
                db.Entry(dbUser).State = System.Data.Entity.EntityState.Modified;
            else
                db.tUsuarios.Add(dbUser);

            SaveChanges();

            return true;
        }
        catch (Exception) {
            return false;
        }
    }

    /// <summary>
    /// Finds the user type by id and tests its Clave against SD; an unknown id makes Find return
    /// null and the property access throw.
    /// </summary>
    private bool esSubDirector(int idTipoUsuario) {

        string claveTipoUsuario = db.tTiposUsuario.Find(idTipoUsuario).Clave;

        if (claveTipoUsuario == "SD")
            return true;
        else
            return false;
    }

    public List<tTiposUsuario> listaTiposUsuario() {

        return db.tTiposUsuario.ToList();
    }

    /// <summary>
    /// Reads tCategoriasDocumentos, the same table as listaCategorias, so a user's process id is a
    /// category id.
    /// </summary>
    public List<tCategoriasDocumentos> listaProcesos() {

        return db.tCategoriasDocumentos.ToList();
    }

    /// <summary>
    /// True only when the first user row with this name is not deleted; a deleted or missing user
    /// gives false, while any exception gives true.
    /// </summary>
    public bool usuarioExistente(string usuario) {

        try {
            tUsuarios dbUser = (from f in db.tUsuarios
                                where f.NombreUsuario == usuario
                                select f).FirstOrDefault();

            if (dbUser != null) {

                if (dbUser.Eliminado == false)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        catch (Exception) {

            return true;
        }

    }

    /// <summary>
    /// Same test as the single-argument overload, but when the name belongs to a deleted user it
    /// also writes that user's id into idUsuario; an active or missing user leaves idUsuario
    /// unchanged.
    /// </summary>
    public bool usuarioExistente(string usuario, ref int idUsuario) {

        try {
            tUsuarios dbUser = (from f in db.tUsuarios
                                where f.NombreUsuario == usuario
                                select f).FirstOrDefault();

            if (dbUser != null) {

                if (dbUser.Eliminado == false)
                    return true;
                else {
                    idUsuario = dbUser.IdUsuario;
                    return false;
                }
            }
            else
                return false;
        }

        catch (Exception) {

            return true;
        }
    }

    /// <summary>
    /// Binds all non-deleted users, ordered by full name, with IdUsuario as value and
    /// NombreCompleto as text.
    /// </summary>
    public void fillDropCorreos(ref DropDownList ddlCorreos) {

        ddlCorreos.DataSource = db.tUsuarios.Where(w => w.Eliminado == false)
                                                .OrderBy(o => o.NombreCompleto)
                                                .ToList();
        ddlCorreos.DataValueField = "IdUsuario";
        ddlCorreos.DataTextField = "NombreCompleto";
        ddlCorreos.DataBind();
    }

    /// <summary>
    /// Builds at most five entries for the newest news items, taking the highest IdNoticia values
    /// first.
    /// </summary>
    public string[] listadoNoticias() {

        var dbListado = db.tNoticias.Select(s => new { s.IdNoticia, s.Titulo })
                                    .OrderByDescending(o => o.IdNoticia)
                                    .ToList();
        // The whole projected list is loaded before trimming, so the cut to five happens in
        // memory.
        if (dbListado.Count > 5)
            dbListado = dbListado.Take(5).ToList();

        string[] datos = new string[dbListado.Count];

        for (int i = 0; i < dbListado.Count; i++) {
            // Each entry is "id=title=Leer Más", for example id 12 titled Aviso gives
            // "12=Aviso=Leer Más".
            datos[i] = dbListado[i].IdNoticia + "="	+	dbListado[i].Titulo	+	"="	+	"Leer Más";
        }

        return datos;
      }

    /// <summary>
    /// Returns [id, title, content, author full name, date as dd/MM/yyyy]; when no row matches, all
    /// five slots stay null.
    /// </summary>
    public string[] infoNoticia(int idNoticia) {

        tNoticias dbNoticia = db.tNoticias.Where(f => f.IdNoticia == idNoticia).FirstOrDefault();
        string[] datos = new string[5];

        if (dbNoticia != null) {
            datos[0] = dbNoticia.IdNoticia.ToString();
            datos[1] = dbNoticia.Titulo;
            datos[2] = dbNoticia.Contenido;
            datos[3] = dbNoticia.tUsuarios.NombreCompleto;
            datos[4] = dbNoticia.FechaPublicacion.ToString("dd/MM/yyyy");
        }

        return datos;
    }

    /// <summary>
    /// Returns the stored image bytes, which may be null; an unknown id throws because Find returns
    /// null.
    /// </summary>
    public byte[] imagenNoticia(int id) {

        byte[] dbImagen = db.tNoticias.Find(id).Imagen;
        return dbImagen;
    }

    /// <summary>
    /// Inserts when idNoticia is 0 and updates otherwise; returns false on any exception, including
    /// a null imagen.
    /// </summary>
    public bool guardarNoticia(int idNoticia, string titulo, string contenido, HttpPostedFile imagen) {

        try {
            tNoticias dbNoticia = db.tNoticias.Create();

            if (idNoticia != 0) {
                dbNoticia = db.tNoticias.Find(idNoticia);
            }

            dbNoticia.Titulo = titulo;
            dbNoticia.Contenido = contenido;

            // With no uploaded file the current image is kept, so editing text alone does not
            // erase it.
            if (imagen.ContentLength > 0) {
                int len = imagen.ContentLength;
                byte[] arrImagen = new byte[len];
                imagen.InputStream.Read(arrImagen, 0, len);
                dbNoticia.Imagen = arrImagen;
            }

            // Author and publication date are overwritten on every save, so an edited item shows
            // the editor and today's date.
            dbNoticia.IdUsuario = Convert.ToInt16(HttpContext.Current.Session["IdUsuario"]);
            dbNoticia.FechaPublicacion = DateTime.Now.Date;

            if (idNoticia != 0) {
                db.Entry(dbNoticia).State = System.Data.Entity.EntityState.Modified;
            }
            else {
                db.tNoticias.Add(dbNoticia);
            }

            SaveChanges();

            return true;
        }
        catch (Exception) {
            return false;
        }
    }

    /// <summary>
    /// Returns [id, page name, link]; the loop writes the same three slots on each pass, so the
    /// result matches one pass.
    /// </summary>
    public string[] infoPagina(int idPagina) {

        tPaginas_Relacionadas dbPagina = db.tPaginas_Relacionadas.Find(idPagina);

        string[] datos = new string[3];
        for (int i = 0; i < datos.Length; i++) {
            datos[0] = dbPagina.IdPagina.ToString();
            datos[1] = dbPagina.NombrePagina;
            datos[2] = dbPagina.Hipervinculo;
        }

        return datos;
    }

    /// <summary>
    /// Returns one "link=name" string per related page, in the order the query yields them.
    /// </summary>
    public string[] listadoPaginas() {

        var dbListado = db.tPaginas_Relacionadas
                                    .ToList();
        string[] datos = new string[dbListado.Count];

        for (int i = 0; i < datos.Length; i++) {
            datos[i] = dbListado[i].Hipervinculo  + "=" + dbListado[i].NombrePagina;
        }
        return datos;
    }

    /// <summary>
    /// Inserts when idPagina is 0 and updates otherwise, stamping the session user; returns false
    /// on any exception.
    /// </summary>
    public bool guardarPagina(int idPagina, string nombrePagina, string hipervinculo) {

        try {

            tPaginas_Relacionadas dbPagina = db.tPaginas_Relacionadas.Create();

            if (idPagina != 0) {
                dbPagina = db.tPaginas_Relacionadas.Find(idPagina);
            }

            dbPagina.NombrePagina = nombrePagina;
            dbPagina.Hipervinculo = hipervinculo;
            dbPagina.IdUsuario = Convert.ToInt16(HttpContext.Current.Session["IdUsuario"]);

            if (idPagina != 0) {
                db.Entry(dbPagina).State = System.Data.Entity.EntityState.Modified;
            }
            else {
                db.tPaginas_Relacionadas.Add(dbPagina);
            }

            SaveChanges();

            return true;
        }
        catch (Exception) {
            return false;
        }
    }

    public List<tCategoriasDocumentos> listaCategorias() {

        return db.tCategoriasDocumentos.ToList();
    }

    /// <summary>
    /// Returns [id, code, name, next revision, category id] for the first document whose code
    /// matches exactly, or five null slots when none does.
    /// </summary>
    public string[] datosDocumentoPorCodigo(string codigo) {

        // All documents are loaded and then filtered in memory, so the comparison uses C# string
        // equality.
        var documentos = db.tDocumentos.Select(d => d).ToList();
        documentos = documentos.Where(w => w.CodigoDocumento == codigo).ToList();
        string[] datos = new string[5];

        if (documentos.Count > 0) {
            datos[0] = documentos[0].IdDocumento.ToString();
            datos[1] = documentos[0].CodigoDocumento;
            datos[2] = documentos[0].NombreDocumento;
            datos[3] = NoRevision(documentos[0].IdDocumento);
            datos[4] = documentos[0].IdCategoria.ToString();
        }

        return datos;
    }

    /// <summary>
    /// Finds requests for this document whose status key is A and returns the highest NoRevision
    /// plus one, e.g. approved revisions 0 and 2 give "3"; with none, it returns the Spanish
    /// message text instead of a number.
    /// </summary>
    private string NoRevision(int idDocumento) {

        var solicitudAprobada = db.tSolicitudes.Where(w => w.tEstatusDocumento.Clave == "A" && w.IdDocumento == idDocumento);

        if (solicitudAprobada.Count() > 0) {
            int nextRev = solicitudAprobada.Max(m => m.NoRevision) + 1;
            return nextRev.ToString();
        } else
            return "No existe una versión autorizada.";
    }

    /// <summary>
    /// Returns [request id, document code, document name, category name, revision, comments] for a
    /// tracking row; a null Comentarios or unknown id throws.
    /// </summary>
    public string[] datosSeguimiento(int idSeguimiento) {

        tSeguimientosDocumento dbSeguimiento = db.tSeguimientosDocumento.Find(idSeguimiento);

        return new string[]{dbSeguimiento.IdSolicitud.ToString(), dbSeguimiento.tSolicitudes.tDocumentos.CodigoDocumento, dbSeguimiento.tSolicitudes.tDocumentos.NombreDocumento,
                                dbSeguimiento.tSolicitudes.tDocumentos.tCategoriasDocumentos.NombreCategoria, dbSeguimiento.tSolicitudes.NoRevision.ToString(), dbSeguimiento.Comentarios.ToString()};
    }

    /// <summary>
    /// Creates a revision request with status key PRCD, first creating the document when
    /// idDocumento is 0; returns false if document creation fails or anything throws.
    /// </summary>
    public bool crearSolicitud(int idDocumento, string codigo, string nombre, int noRevision, int idCategoria, HttpPostedFile documento) {

        try {

            if (idDocumento == 0) {
                if (!guardarDocumento(codigo, nombre, idCategoria))
                    return false;
                // Read only after guardarDocumento has saved, because the database-generated key
                // is only set on the tracked entity after SaveChanges.
                idDocumento = ultimoDocumento();
            }

            tSolicitudes dbSolicitud = db.tSolicitudes.Create();
            System.IO.Stream fs = documento.InputStream;
            System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
            // Reads the whole upload into memory using the stream length as the byte count.
            byte[] bytes = br.ReadBytes((Int32)fs.Length);

            dbSolicitud.IdDocumento = idDocumento;
            dbSolicitud.Documento = bytes;
            dbSolicitud.IdEstatus = getIdEstatus("PRCD");
            dbSolicitud.NoRevision = noRevision;
            dbSolicitud.IdUsuario = Convert.ToInt32(HttpContext.Current.Session["IdUsuario"]);
            dbSolicitud.FechaSolicitud = DateTime.Now;

            db.tSolicitudes.Add(dbSolicitud);

            // Must run before ultimaSolicitud so the new request has its generated IdSolicitud.
            SaveChanges();

            // Writes the first tracking row, which also re-applies the PRCD status and emails the
            // CD and RD users; its result is ignored, so true is returned even if this step fails.
            guardarSeguimiento(ultimaSolicitud(), "PRCD", "");

            return true;
        }
        catch (Exception) {

            return false;
        }


    }

    /// <summary>
    /// Inserts a document that is not marked Derogado and returns true, or false on any exception,
    /// including a null name.
    /// </summary>
    public bool guardarDocumento(string codigo, string nombre, int idCategoria) {

        try {

            // Slashes and backslashes become dashes, e.g. "Manual A/B" becomes "Manual A-B";
            // DesplegarPDF later uses the name as part of a file path.
            nombre = nombre.Replace('\\', '-');
            nombre = nombre.Replace('/', '-');

            tDocumentos dbDocumento = db.tDocumentos.Create();
            dbDocumento.CodigoDocumento = codigo;
            dbDocumento.NombreDocumento = nombre;
            dbDocumento.IdCategoria = idCategoria;
            dbDocumento.Derogado = false;

            db.tDocumentos.Add(dbDocumento);

            SaveChanges();

            return true;

        }
        catch (Exception) {

            return false;
        }

    }

    /// <summary>
    /// Updates name and category with the same slash replacement and clears Derogado; an unknown id
    /// does nothing.
    /// </summary>
    public void actualizarDocumento(int idDocumento, string nombreDocumento, int idCategoria) {

        tDocumentos dbDocumento = db.tDocumentos.Find(idDocumento);

        if (dbDocumento != null) {
            dbDocumento.NombreDocumento = nombreDocumento.Replace('\\', '-').Replace('/', '-');
            dbDocumento.IdCategoria = idCategoria;
            dbDocumento.Derogado = false;
            db.Entry(dbDocumento).State = System.Data.Entity.EntityState.Modified;
            SaveChanges();
        }
    }

    //El registro recién agregado en este contexto, no el último de otro usuario
    private int ultimoDocumento() {
        // Takes the highest IdDocumento among all entities this context tracks, including ones
        // loaded by earlier queries; Max throws on an empty Local set.
        return db.tDocumentos.Local.Max(m => m.IdDocumento);
    }

    //El registro recién agregado en este contexto, no el último de otro usuario
    private int ultimaSolicitud() {
        // Same approach for requests; Max throws when the context tracks no requests.
        return db.tSolicitudes.Local.Max(m => m.IdSolicitud);
    }

    /// <summary>
    /// Saves a tracking row stamped with the session user and now, then pushes its status onto the
    /// request, which sends mail and may cascade obsolescence.
    /// </summary>
    public bool guardarSeguimiento(int idSolicitud, string estatus, string comentarios) {

        try {
            tSeguimientosDocumento dbSeguimiento = db.tSeguimientosDocumento.Create();

            dbSeguimiento.IdSolicitud = idSolicitud;
            dbSeguimiento.IdUsuario = Convert.ToInt32(HttpContext.Current.Session["IdUsuario"]);
            // An estatus string that getIdEstatus does not recognise yields status id 0.
            dbSeguimiento.IdEstatusDoc = getIdEstatus(estatus);
            dbSeguimiento.FechaModificacion = DateTime.Now;
            dbSeguimiento.Comentarios = comentarios;

            db.tSeguimientosDocumento.Add(dbSeguimiento);

            SaveChanges();

            // Runs inside the try, so a failure here returns false even though the tracking row is
            // already saved.
            cambioEstatusSolicitud(idSolicitud, dbSeguimiento.IdEstatusDoc, dbSeguimiento);

            return true;
        }
        catch (Exception) {
            return false;
        }

    }

    /// <summary>
    /// Maps an action string to a status id; strings must match the case labels exactly, and
    /// unmatched strings return 0.
    /// </summary>
    private int getIdEstatus(string estatus) {

        int idUsuario = Convert.ToInt32(HttpContext.Current.Session["IdUsuario"]);
        int idEstatus = 0;
        switch (estatus) {

            // The label includes its leading space; the status chosen depends on the session
            // user's type key, CD giving PASD and SD giving PAAD, while any other type leaves 0.
            case " Aprobar":

                string tipoUsuario = db.tUsuarios.Find(idUsuario).tTiposUsuario.Clave;

                if (tipoUsuario == "CD") {
                    // FirstOrDefault returns null when the key has no status row, and reading
                    // IdEstatusDoc then throws; the same holds for every case below.
                    idEstatus = db.tEstatusDocumento.Where(f => f.Clave == "PASD").FirstOrDefault().IdEstatusDoc;
                } else if (tipoUsuario == "SD") {
                    idEstatus = db.tEstatusDocumento.Where(f => f.Clave == "PAAD").FirstOrDefault().IdEstatusDoc;
                }

                break;

            case " Autorizar":
                idEstatus = db.tEstatusDocumento.Where(f => f.Clave == "A").FirstOrDefault().IdEstatusDoc;
                break;

            case "Rechazar":
                idEstatus = db.tEstatusDocumento.Where(f => f.Clave == "R").FirstOrDefault().IdEstatusDoc;
                break;

            case "Obsoleto":
                idEstatus = db.tEstatusDocumento.Where(f => f.Clave == "O").FirstOrDefault().IdEstatusDoc;
                break;

            case "PRCD":
                idEstatus = db.tEstatusDocumento.Where(f => f.Clave == "PRCD").FirstOrDefault().IdEstatusDoc;
                break;
        }
        return idEstatus;
    }

    /// <summary>
    /// Sets the request status and saves before sending mail, so the email body reads the new
    /// status; mail goes out for every status, and only key O triggers documentoObsoleto.
    /// </summary>
    public void cambioEstatusSolicitud(int idSolicitud, int idEstatusDoc, tSeguimientosDocumento varSeguimiento) {

        tSolicitudes dbSolicitud = db.tSolicitudes.Find(idSolicitud);
        dbSolicitud.IdEstatus = idEstatusDoc;
        db.Entry(dbSolicitud).State = System.Data.Entity.EntityState.Modified;
        SaveChanges();

        //Manda correo avisando del Estatus Actual de la Solicitud.
        SendEmail(dbSolicitud.tEstatusDocumento.Clave, varSeguimiento);

        //Comprueba que el estatus sea Obsoleto y marca la otra solicitud con este estatus
        if (db.tEstatusDocumento.Find(idEstatusDoc).Clave == "O")
            documentoObsoleto(dbSolicitud.IdDocumento);

    }

    /// <summary>
    /// Among this document's requests with key A, marks the second-to-last in the order the query
    /// returns them as Obsoleto; nothing happens with fewer than two.
    /// </summary>
    private void documentoObsoleto(int idDoc) {

        var solicitudes = db.tSolicitudes.Where(w => w.IdDocumento == idDoc).ToList();
        if (solicitudes.Count > 0) {
            solicitudes = solicitudes.Where(w => w.tEstatusDocumento.Clave == "A").ToList();
            if (solicitudes.Count > 1) {
                // This goes through guardarSeguimiento and back into cambioEstatusSolicitud with
                // key O, so it recurses and re-queries until fewer than two approved requests
                // remain, e.g. approved A1, A2, A3 leads to A2 then A1 becoming obsolete.
                guardarSeguimiento(solicitudes[solicitudes.Count - 2].IdSolicitud, "Obsoleto", "Obsoleto por nueva revisón");
            }
        }
    }

    /// <summary>
    /// Looks only at the document's request with the highest IdSolicitud; returns false if that
    /// status key is anything but A, O or R, and true when it is closed or no request exists.
    /// </summary>
    public bool solicitudCerrada(int idDocumento) {

        var solicitudes = db.tSolicitudes.Where(w => w.IdDocumento == idDocumento);

        if (solicitudes.Count() > 0) {
            int idSolicitud = solicitudes.Max(m => m.IdSolicitud);
            var solicitud = db.tSolicitudes.Find(idSolicitud);
            if (solicitud.tEstatusDocumento.Clave != "A" && solicitud.tEstatusDocumento.Clave != "O" &&
                solicitud.tEstatusDocumento.Clave != "R") {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Stores the uploaded file as the document's format with its MIME type and extension; an
    /// unknown id does nothing.
    /// </summary>
    public void guardarFormatoAdjunto(int idDocumento, HttpPostedFile formato) {

        var documento = db.tDocumentos.Find(idDocumento);

        if (documento != null) {

            System.IO.Stream fs = formato.InputStream;
            System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
            byte[] bytes = br.ReadBytes((Int32)fs.Length);

            documento.Formato = bytes;
            documento.MimeFormato = formato.ContentType;
            // The extension is the text after the last dot, e.g. "informe.v2.docx" gives "docx"; a
            // name with no dot is stored whole.
            documento.ExtensionFormato = formato.FileName.Split('.')[formato.FileName.Split('.').Length - 1];

            db.Entry(documento).State = System.Data.Entity.EntityState.Modified;

            SaveChanges();
        }
    }

    /// <summary>
    /// Clears all three format fields together, so descargarFormato then writes nothing.
    /// </summary>
    public void eliminarFormatoAdjunto(int idDocumento) {

        var documento = db.tDocumentos.Find(idDocumento);

        if (documento != null) {

            documento.Formato = null;
            documento.MimeFormato = null;
            documento.ExtensionFormato = null;

            db.Entry(documento).State = System.Data.Entity.EntityState.Modified;

            SaveChanges();
        }
    }

    /// <summary>
    /// Writes a request's bytes to a PDF under the application folder and returns its relative URL.
    /// </summary>
    public string DesplegarPDF(int idSolicitud) {

        // A separate local context hides the field, so entities read here are not tracked by the
        // shared one.
        Control_DocumentosEntities db = new Control_DocumentosEntities();

        tSolicitudes dbSolicitud = db.tSolicitudes.Find(idSolicitud);
        // registrarDescarga reads this session key later, so this call must come first.
        HttpContext.Current.Session["idDoc"] = dbSolicitud.IdDocumento;
        byte[] bytes = dbSolicitud.Documento;

        string physicalPath = HttpContext.Current.Request.PhysicalApplicationPath + "PDFTemp/";
        // The name looks like "Manual- Rev. 3.pdf", built from the document name and revision.
        String strFileName = dbSolicitud.tDocumentos.NombreDocumento + "- Rev. " +dbSolicitud.NoRevision+ ".pdf";

        // The whole PDFTemp folder is deleted and recreated on each call, removing every file
        // previously written there.
        if (System.IO.Directory.Exists(physicalPath))
        {
            System.IO.Directory.Delete(physicalPath,true);
        }
        System.IO.Directory.CreateDirectory(physicalPath);

        if (System.IO.File.Exists(physicalPath + strFileName))
            System.IO.File.Delete(physicalPath + strFileName);

        //Crear archivo
        System.IO.FileStream fs = System.IO.File.Create(physicalPath + strFileName);
        System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);
        bw.Write(bytes);
        bw.Flush();
        bw.Close();
        fs.Close();

        // The URL climbs two folders, so it resolves only from pages two levels below the
        // application root.
        return "../../PDFTemp/" + strFileName;

    }

    /// <summary>
    /// Adds recipients to mm according to the new status key, starting from all non-deleted users.
    /// </summary>
    private void correosPorTipoUsuario(string claveEstatus, ref System.Net.Mail.MailMessage mm, int idSolicitud) {

        var correos = db.tUsuarios.Where(w => w.Eliminado == false).Select(s => new { s.Email, s.tTiposUsuario.Clave, s.IdProceso}).ToList();
        int idProceso = 0;

        switch (claveEstatus) {

            case "PRCD":
                // PRCD notifies users whose type key is CD or RD.
                correos  = correos.Where(w => w.Clave == "CD" || w.Clave == "RD").ToList();	//Mandar correo a Coordinador de la Calidad
                break;

            case "PAAD":
                // PAAD notifies users whose type key is AD or RD.
                correos = correos.Where(w => w.Clave == "AD" || w.Clave == "RD").ToList();		//Mandar correo a Administrador
                break;

            case "PASD":
                // PASD notifies SD or RD users whose IdProceso equals the document's category id;
                // RD users with another or null process are excluded here.
                idProceso = db.tSolicitudes.Find(idSolicitud).tDocumentos.IdCategoria;
                correos = correos.Where(w => w.IdProceso == idProceso && (w.Clave == "SD" || w.Clave == "RD")).ToList();	//Mandar correo a SD correspondiente
                break;

            // R notifies active users whose email appears on any tracking row of this request.
            case "R":	//Mandar correo a los usuarios involucrados tanto como el que revisó como SD y CD
                var correosSeguimiento = this.correosSeguimiento(idSolicitud);
                correos = correos.Where(w => correosSeguimiento.Contains(w.Email)).ToList();
                break;

        }

        //Remueve repetidos
        List<string> correosDuplicados = correos.Select(s => s.Email).ToList();
        // Other keys, such as A or O, apply no filter, so every active user is kept; Distinct
        // removes repeats within this list only, and null emails are skipped.
        List<string> correosFinales = correosDuplicados.Distinct().ToList();
        foreach (string correo in correosFinales) {
            if (correo != null)
                mm.To.Add(correo);
        }

    }

    /// <summary>
    /// Returns the author email of every tracking row for the request, repeats and nulls included.
    /// </summary>
    private List<string> correosSeguimiento(int idSolicitud) {
        return db.tSeguimientosDocumento.Where(w => w.IdSolicitud == idSolicitud).Select(s => s.tUsuarios.Email).ToList();
    }

    /// <summary>
    /// Builds and sends an HTML notice; any exception is swallowed, so a mail failure never undoes
    /// or fails the status change already saved.
    /// </summary>
    private void SendEmail(string claveEstatus, tSeguimientosDocumento varSeguimiento) {
        try {

            //obtiene configuración de Web.config
            string correoRemitente = System.Configuration.ConfigurationManager.AppSettings["correoRemitente"];
            string passwordRemitente = System.Configuration.ConfigurationManager.AppSettings["passwordRemitente"];

            // Sender, password, host, SSL flag and port all come from appSettings.
            System.Net.Mail.MailMessage mm = new System.Net.Mail.MailMessage();
            //Asunto
            mm.Subject = "Cambio de Estatus. Documento: " + varSeguimiento.tSolicitudes.tDocumentos.NombreDocumento.ToUpper();
            //Mandar como:
            mm.From = new System.Net.Mail.MailAddress(correoRemitente, "Sistema de Gestión de la Calidad");
            //Para:
            if(varSeguimiento.tSolicitudes.tUsuarios.Email != null)
                mm.To.Add(varSeguimiento.tSolicitudes.tUsuarios.Email);
            // Before the role-based list is added, the requester and the author of this tracking
            // row are added as recipients when they have emails.
            if(varSeguimiento.tUsuarios.Email != null)
                mm.To.Add(varSeguimiento.tUsuarios.Email);
            //Correos por tipo de usuario
            correosPorTipoUsuario(claveEstatus, ref mm, varSeguimiento.IdSolicitud);

            //Cuerpo 
            string body = "<h1><strong>Informe de Seguimiento</strong></h1>";
            body += "<p><strong>Código:</strong> " + varSeguimiento.tSolicitudes.tDocumentos.CodigoDocumento + "</p>";
            body += "<p><strong>Documento:</strong> " + varSeguimiento.tSolicitudes.tDocumentos.NombreDocumento.ToUpper() + ". Revisión No. " + varSeguimiento.tSolicitudes.NoRevision + "</p>";
            body += "<p><strong>Estatus Actual:</strong> " + varSeguimiento.tSolicitudes.tEstatusDocumento.DescripcionEstatus +  "</p>";
            body += "<p><strong>Modificado por:</strong> " + varSeguimiento.tUsuarios.NombreCompleto + "</p>";
            // Format D is the long date pattern of the current culture.
            body += "<p><strong>Fecha de Modificación:</strong> " + varSeguimiento.FechaModificacion.ToString("D") + "</p>";
            body += "<p><strong>Comentarios:</strong> ";
            // Empty comments print "Ninguno."; null comments append nothing.
            body += varSeguimiento.Comentarios == "" ? "Ninguno." : varSeguimiento.Comentarios;
            body += "</p>";
            mm.Body = body;
            mm.IsBodyHtml = true;

            //instancia el cliente smtp
            System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient();
            //configura el cliente
            smtp.Host = System.Configuration.ConfigurationManager.AppSettings["servidorCorreo"];
            // A missing sslCorreo or puertoCorreo setting converts to false or 0 rather than
            // throwing here.
            smtp.EnableSsl = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["sslCorreo"]);
            System.Net.NetworkCredential NetworkCred = new System.Net.NetworkCredential(correoRemitente, passwordRemitente);
            smtp.Credentials = NetworkCred;
            smtp.Port = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["puertoCorreo"]);
            //enviar mail
            smtp.Send(mm);
        }
        catch (Exception) {
        }
    }

    /// <summary>
    /// Logs a download for the session user and the document that DesplegarPDF put in
    /// Session["idDoc"].
    /// </summary>
    public void registrarDescarga() {

        // Unboxing casts throw if either session key is missing, so DesplegarPDF must run first in
        // the same session.
        int idUsuario = (int)HttpContext.Current.Session["IdUsuario"];
        int idDoc = (int)HttpContext.Current.Session["idDoc"];

        tHistorialDescargas dbHistorial = db.tHistorialDescargas.Create();
        dbHistorial.IdUsuario = idUsuario;
        dbHistorial.IdDocumento = idDoc;
        dbHistorial.FechaDescarga = DateTime.Now;

        db.tHistorialDescargas.Add(dbHistorial);

        SaveChanges();
    }

    /// <summary>
    /// Binds the same reminder-type list to both drop-downs, with Descripcion as text and
    /// IdTipoRecordatorio as value.
    /// </summary>
    public void fillDropsTiposRecordatorios(DropDownList ddlTipoBusqueda, DropDownList ddlTipoRecordatorio) {

        ddlTipoBusqueda.DataSource = ddlTipoRecordatorio.DataSource = listaTiposRecordatorios();
        ddlTipoBusqueda.DataTextField = ddlTipoRecordatorio.DataTextField = "Descripcion";
        ddlTipoBusqueda.DataValueField = ddlTipoRecordatorio.DataValueField = "IdTipoRecordatorio";
        ddlTipoBusqueda.DataBind();
        ddlTipoRecordatorio.DataBind();
    }

    private List<tTiposRecordatorios> listaTiposRecordatorios() {

        return db.tTiposRecordatorios.ToList();
    }

    public string[] infoTipo(int idTipo) {

        tTiposRecordatorios dbTipo = db.tTiposRecordatorios.Find(idTipo);

        // Returns [id, description, null]; the third slot is never filled.
        string[] datos = new string[3];
        for (int i = 0; i < datos.Length; i++) {
            datos[0] = dbTipo.IdTipoRecordatorio.ToString();
            datos[1] = dbTipo.Descripcion;
        }

        return datos;
    }

    /// <summary>
    /// Inserts when idTipo is 0 and updates otherwise; returns false on any exception.
    /// </summary>
    public bool guardarTipo(int idTipo, string descripcionTipoRecordatorio) {

        try {
            tTiposRecordatorios dbTipo = db.tTiposRecordatorios.Create();

            if (idTipo != 0) {
                dbTipo = db.tTiposRecordatorios.Find(idTipo);
            }

            dbTipo.Descripcion = descripcionTipoRecordatorio;

            if (idTipo != 0) {
                db.Entry(dbTipo).State = System.Data.Entity.EntityState.Modified;
            }
            else {
                db.tTiposRecordatorios.Add(dbTipo);
            }

            SaveChanges();

            return true;
        }
        catch (Exception) {
            return false;
        }
    }

    /// <summary>
    /// Returns [subject, frequency, has attachment, message, recipient ids, type id, recurrence
    /// day], or seven null slots when the id has no row.
    /// </summary>
    public string[] datosRecordatorio(int idRecordatorio) {

        tRecordatorios dbRecordatorio = db.tRecordatorios.Find(idRecordatorio);
        string[] datos = new string[7];

        if (dbRecordatorio != null) {
            datos[0] = dbRecordatorio.Asunto;
            datos[1] = dbRecordatorio.Frecuencia;
            // "si" only when Adjunto is non-null and non-empty, so a cleared attachment reports
            // "no".
            datos[2] = dbRecordatorio.Adjunto != null ? dbRecordatorio.Adjunto.Length > 0 ? "si" : "no" : "no";
            datos[3] = dbRecordatorio.Mensaje;

            List<int> listaUsuarios = db.tDestinatariosRecordatorios.Where(w => w.IdRecordatorio == idRecordatorio).Select(s => s.IdUsuario).ToList();
            if (listaUsuarios.Count > 0) {
                foreach (int t in listaUsuarios) {
                    datos[4] += t + ",";
                }
                // Drops the trailing comma, e.g. ids 4, 7 and 9 become "4,7,9".
                datos[4] = datos[4].Remove(datos[4].Length - 1);
            }
            else {
                datos[4] = "";
            }

            datos[5] = dbRecordatorio.IdTipoRecordatorio.ToString();
            datos[6] = dbRecordatorio.DiaRecurrencia;
        }

        return datos;
    }

    /// <summary>
    /// Saves the reminder as active and owned by the session user, then replaces its recipients;
    /// returns false on any exception.
    /// </summary>
    public bool guardarRecordatorio(int idRecordatorio, string asunto, string frecuencia, HttpPostedFile adjunto, string mensaje, string usuarios, int idTipoRecordatorio, string diaRecurrencia) {

        try {

            //Guarda los datos de los recordatorios
            tRecordatorios dbRecordatorio = db.tRecordatorios.Create();

            if (idRecordatorio != 0) {
                dbRecordatorio = db.tRecordatorios.Find(idRecordatorio);
            }

            dbRecordatorio.IdUsuario = (int)HttpContext.Current.Session["IdUsuario"];
            dbRecordatorio.Asunto = asunto;
            dbRecordatorio.Frecuencia = frecuencia;
            dbRecordatorio.Mensaje = mensaje;
            dbRecordatorio.Activa = true;
            dbRecordatorio.IdTipoRecordatorio = idTipoRecordatorio;
            // Daily reminders store no recurrence day; every other frequency keeps diaRecurrencia.
            dbRecordatorio.DiaRecurrencia = frecuencia != "Diario" ? diaRecurrencia : null;

            // Without a new upload the existing attachment, name and MIME type are kept.
            if (adjunto.ContentLength > 0) {
                System.IO.Stream fs = adjunto.InputStream;
                System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
                byte[] bytes = br.ReadBytes((Int32)fs.Length);
                dbRecordatorio.Adjunto = bytes;
                dbRecordatorio.NombreAdjunto = adjunto.FileName;
                dbRecordatorio.MimeAdjunto = adjunto.ContentType;
            }

            if (idRecordatorio != 0)
                db.Entry(dbRecordatorio).State = System.Data.Entity.EntityState.Modified;
            else
                db.tRecordatorios.Add(dbRecordatorio);

            // Must save first so a new reminder has its generated id for ultimoRecordatorio.
            SaveChanges();

            //guarda los usuarios a quien irá destinado el correo.
            guardarDestinatariosRecordatorios(idRecordatorio == 0 ? ultimoRecordatorio() : idRecordatorio, usuarios);

            return true;
        }
        catch (Exception) {
            return false;
        }

    }

    /// <summary>
    /// Replaces the reminder's recipients with the ids in a comma list; "3,,5" gives users 3 and 5.
    /// </summary>
    private void guardarDestinatariosRecordatorios(int idRecordatorio, string usuarios) {

        // Old recipients are deleted and saved before parsing, so a non-numeric id in the list
        // throws after they are already gone.
        eliminarDestinatariosRecordatorios(idRecordatorio);

        string[] lista = usuarios.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lista.Length; i++) {
            tDestinatariosRecordatorios dbDestinatario = db.tDestinatariosRecordatorios.Create();
            dbDestinatario.IdRecordatorio = idRecordatorio;
            dbDestinatario.IdUsuario = Convert.ToInt32(lista[i]);
            db.tDestinatariosRecordatorios.Add(dbDestinatario);
        }

        SaveChanges();

    }

    /// <summary>
    /// Removes every recipient row of the reminder one by one; SaveChanges runs even when there
    /// were none.
    /// </summary>
    private void eliminarDestinatariosRecordatorios(int idRecordatorio) {

        List<int> destinatarios = db.tDestinatariosRecordatorios.Where(w => w.IdRecordatorio == idRecordatorio).Select(s => s.IdDestinatario).ToList();
        if (destinatarios.Count > 0) {
            foreach (int d in destinatarios) {
                tDestinatariosRecordatorios dbDestinatario = db.tDestinatariosRecordatorios.Find(d);
                db.tDestinatariosRecordatorios.Remove(dbDestinatario);
            }
        }
        SaveChanges();

    }

    //El registro recién agregado en este contexto, no el último de otro usuario
    private int ultimoRecordatorio() {
        // Takes the highest reminder id this context tracks; Max throws when none are tracked.
        return db.tRecordatorios.Local.Max(m => m.IdRecordatorio);
    }

    /// <summary>
    /// Flips Activa, so calling twice restores the original value.
    /// </summary>
    public void ActivarDesactivar(int idRecordatorio) {

        tRecordatorios dbRecordatorio = db.tRecordatorios.Find(idRecordatorio);

        dbRecordatorio.Activa = !dbRecordatorio.Activa;

        db.Entry(dbRecordatorio).State = System.Data.Entity.EntityState.Modified;

        SaveChanges();
    }

    /// <summary>
    /// Deletes the reminder row; an unknown id leaves Remove with a null entity.
    /// </summary>
    public void eliminarRecordatorio(int idRecordatorio) {

        tRecordatorios dbRecordatorio = db.tRecordatorios.Find(idRecordatorio);

        db.tRecordatorios.Remove(dbRecordatorio);

        SaveChanges();
    }

    /// <summary>
    /// Streams the reminder's attachment as a download with its stored name and MIME type.
    /// </summary>
    public void descargarAdjunto(int idRecordatorio) {

        tRecordatorios dbRecordatorio = db.tRecordatorios.Find(idRecordatorio);
        String strFileName = dbRecordatorio.NombreAdjunto;
        String strMime = dbRecordatorio.MimeAdjunto;
        byte[] bytes = dbRecordatorio.Adjunto;
        HttpContext.Current.Response.AddHeader("Content-type", strMime);
        HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment; filename=" + strFileName);
        HttpContext.Current.Response.BinaryWrite(bytes);
        HttpContext.Current.Response.Flush();
        // Response.End stops further processing of the request, so nothing in the caller after
        // this call runs.
        HttpContext.Current.Response.End();

    }

    /// <summary>
    /// Streams the request's document format as "name.extension"; nothing is written when no format
    /// is stored.
    /// </summary>
    public void descargarFormato(int idSolicitud) {

        tSolicitudes dbSolicitud = db.tSolicitudes.Find(idSolicitud);
        tDocumentos dbDocumento = db.tDocumentos.Find(dbSolicitud.IdDocumento);

        if (dbDocumento.Formato != null) {
            String strFileName = dbDocumento.NombreDocumento;
            String strMime = dbDocumento.MimeFormato;
            byte[] bytes = dbDocumento.Formato;
            HttpContext.Current.Response.AddHeader("Content-type", strMime);
            HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment; filename=" + strFileName + "." + dbDocumento.ExtensionFormato);
            HttpContext.Current.Response.BinaryWrite(bytes);
            HttpContext.Current.Response.Flush();
            HttpContext.Current.Response.End();
        }

    }

    /// <summary>
    /// Clears only the bytes; NombreAdjunto and MimeAdjunto stay, while datosRecordatorio then
    /// reports "no".
    /// </summary>
    public void eliminarAdjunto(int idRecordatorio) {

        tRecordatorios dbRecordatorio = db.tRecordatorios.Find(idRecordatorio);

        dbRecordatorio.Adjunto = null;

        db.Entry(dbRecordatorio).State = System.Data.Entity.EntityState.Modified;

        SaveChanges();

    }

    /// <summary>
    /// Single commit point used by every write method, saving all pending changes in the shared
    /// context.
    /// </summary>
    public void SaveChanges() {
        db.SaveChanges();
    }

}

}
