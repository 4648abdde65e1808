/*
 * Checks news items and related pages through ClsTransacciones, each inside a request signed in as
 * user 1. News images are sent as uploaded files built by Contexto. Saves with id 0 create rows,
 * and saves with an existing id edit them.
 */
namespace SistemaCtrlDoctos.Pruebas {
    using System;
    using System.Linq;
    using Xunit;

    public class PruebasNoticias {
        [Fact]
        public void Noticias() {
            var imagen = Contexto.Iniciar(1, "foto.png", new byte[] { 1, 2, 3 }, "image/png");
            var objT = new ClsTransacciones();
            Assert.True(objT.guardarNoticia(0, "Auditoría", "Contenido", imagen));
            // Each list entry has the form "id=title=Leer Más", so splitting on '=' gives the id
            // first.
            string[] primera = objT.listadoNoticias()[0].Split('=');
            Assert.Equal(new[] { "Auditoría", "Leer Más" }, primera.Skip(1));
            int id = int.Parse(primera[0]);
            // The author comes from the session user's full name, and the date is the current day
            // formatted as dd/MM/yyyy.
            Assert.Equal(new[] { id.ToString(), "Auditoría", "Contenido", "Administrador del Sistema", DateTime.Now.ToString("dd/MM/yyyy") }, objT.infoNoticia(id));
            Assert.Equal(new byte[] { 1, 2, 3 }, objT.imagenNoticia(id));
        }

        [Fact]
        public void EdicionSinImagenYCincoMasRecientes() {
            Contexto.Iniciar(1);
            var objT = new ClsTransacciones();
            // Each save gets its own request carrying a one-byte image equal to its number, which
            // makes the edit at 325 traceable.
            for (int i = 1; i <= 6; i++) objT.guardarNoticia(0, "Noticia " + i, "", Contexto.Iniciar(1, "foto.png", new byte[] { (byte)i }, "image/png"));
            string[] listado = objT.listadoNoticias();
            // Of six saved, only the five newest are listed, newest first.
            Assert.Equal(new[] { "Noticia 6", "Noticia 5", "Noticia 4", "Noticia 3", "Noticia 2" }, listado.Select(l => l.Split('=')[1]));
            int id = int.Parse(listado[0].Split('=')[0]);
            //Editada sin imagen conserva la que tenía
            Assert.True(objT.guardarNoticia(id, "Editada", "Nuevo", Contexto.Iniciar(1, "", new byte[0])));
            Assert.Equal("Editada", objT.infoNoticia(id)[1]);
            // Byte 6 is the image of "Noticia 6", the item edited.
            Assert.Equal(new byte[] { 6 }, new ClsTransacciones().imagenNoticia(id));
        }

        [Fact]
        public void PaginasRelacionadas() {
            Contexto.Iniciar(1);
            var objT = new ClsTransacciones();
            Assert.True(objT.guardarPagina(0, "Norma ISO", "http://iso.local/9001"));
            Assert.Contains("http://iso.local/9001=Norma ISO", objT.listadoPaginas());
            int id = new Control_DocumentosEntities().tPaginas_Relacionadas.Max(p => p.IdPagina);
            Assert.True(objT.guardarPagina(id, "Norma ISO 9001", "http://iso.local/9001-2015"));
            Assert.Equal(new[] { id.ToString(), "Norma ISO 9001", "http://iso.local/9001-2015" }, new ClsTransacciones().infoPagina(id));
        }
    }
}
