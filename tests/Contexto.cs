//Las pruebas comparten HttpContext.Current y la base: una a la vez
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SistemaCtrlDoctos.Pruebas {
    using System;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.Hosting;
    using System.Web.SessionState;

    //Petición en proceso con sesión, como la que reciben las páginas; con archivo, su cuerpo es multipart
    class Contexto : SimpleWorkerRequest {
        private readonly byte[] cuerpo;

        //La configuración se lee como en el sitio: Web.config de la carpeta de la aplicación
        static Contexto() {
            // The application path is the test output folder with a trailing slash, so Web.config
            // is read from there
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory + "/");
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
        }

        //Lo que la petición escribe en la respuesta: encabezados y cuerpo
        public static StringWriter Salida;

        /// <summary>
        /// Each request replaces Salida, so ComprobarDescarga only sees the output of the latest
        /// request
        /// </summary>
        private Contexto(byte[] cuerpo) : base("Default.aspx", "", Salida = new StringWriter()) {
            this.cuerpo = cuerpo;
        }

        //La respuesta de una descarga lleva el tipo, el nombre del archivo y su contenido
        public static void ComprobarDescarga(string mime, string nombreArchivo, string contenido) {
            string salida = Salida.ToString();
            Xunit.Assert.Contains("Content-Type: " + mime, salida);
            Xunit.Assert.Contains("filename=" + nombreArchivo, salida);
            // The body is written after the headers, so the file content must be the end of the
            // output
            Xunit.Assert.EndsWith(contenido, salida);
        }

        /// <summary>
        /// A body exists only when a file is uploaded, so only uploads are POST
        /// </summary>
        public override string GetHttpVerbName() => cuerpo == null ? "GET" : "POST";

        public override byte[] GetPreloadedEntityBody() => cuerpo;

        /// <summary>
        /// The whole body is handed over in memory; nothing is read from a stream
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() => true;

        public override void SendKnownResponseHeader(int index, string value) => Salida.WriteLine(GetKnownResponseHeaderName(index) + ": " + value);

        public override void SendUnknownResponseHeader(string name, string value) => Salida.WriteLine(name + ": " + value);

        public override void SendResponseFromMemory(byte[] data, int length) => Salida.Write(Encoding.UTF8.GetString(data, 0, length));

        public override string GetKnownRequestHeader(int index) {
            // The boundary must match the "--lim" markers built in Iniciar
            if (index == HeaderContentType) return "multipart/form-data; boundary=lim";
            // Null when there is no body, so no length is reported for GET
            if (index == HeaderContentLength) return cuerpo?.Length.ToString();
            return base.GetKnownRequestHeader(index);
        }

        //Inicia una petición del usuario dado; devuelve el archivo subido si se da su contenido
        public static HttpPostedFile Iniciar(object idUsuario, string nombreArchivo = null, byte[] contenido = null, string mime = "application/pdf") {
            byte[] cuerpo = null;
            if (contenido != null) {
                var ms = new MemoryStream();
                // The field is named "archivo"; the blank line ends the part headers and the
                // content follows
                byte[] cabecera = Encoding.UTF8.GetBytes("--lim\r\nContent-Disposition: form-data; name=\"archivo\"; filename=\"" + nombreArchivo + "\"\r\nContent-Type: " + mime + "\r\n\r\n");
                ms.Write(cabecera, 0, cabecera.Length);
                ms.Write(contenido, 0, contenido.Length);
                // "--lim--" closes the form
                byte[] fin = Encoding.UTF8.GetBytes("\r\n--lim--\r\n");
                ms.Write(fin, 0, fin.Length);
                cuerpo = ms.ToArray();
            }
            var ctx = new HttpContext(new Contexto(cuerpo));
            // A new, empty in-process session for every request; nothing carries over except the
            // id set next
            SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // A null id acts as a request with nobody logged in
            ctx.Session["IdUsuario"] = idUsuario;
            // Code under test reads HttpContext.Current, so this request must be installed before
            // calling it
            HttpContext.Current = ctx;
            // The body has a single part, so the upload is always Files[0]; empty content still
            // yields a file with an empty name
            return contenido == null ? null : ctx.Request.Files[0];
        }
    }
}
