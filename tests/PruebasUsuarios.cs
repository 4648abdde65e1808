/*
 * Checks login through ClsTransacciones.validarUsuario inside a simulated request with an empty
 * session. A failed check leaves Session["IdUsuario"] null, and a success stores the user's id
 * there.
 */
namespace SistemaCtrlDoctos.Pruebas {
    using System.Web;
    using Xunit;

    public class PruebasUsuarios {
        [Fact]
        public void InicioDeSesion() {
            Contexto.Iniciar(null);
            var objT = new ClsTransacciones();
            Assert.False(objT.validarUsuario("admin", "otra"));
            Assert.Null(HttpContext.Current.Session["IdUsuario"]);
            Assert.True(objT.validarUsuario("admin", "admin123"));
            // The id is stored as an int, so a boxed 1 compares equal.
            Assert.Equal(1, HttpContext.Current.Session["IdUsuario"]);
            Assert.Equal(new[] { "admin", "Representante de la Dirección", "RD" }, objT.infoUsuarioDisplay(1));
        }

        [Fact]
        public void UsuarioEliminadoNoEntra() {
            Contexto.Iniciar(null);
            var db = new Control_DocumentosEntities();
            // The password is stored as FormsAuthentication's SHA1 hash of "clave", the same
            // password tried below.
            db.tUsuarios.Add(new tUsuarios { NombreCompleto = "Baja", NombreUsuario = "baja", IdTipoUsuario = 2, Email = "baja@localhost", Eliminado = true,
                Password = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile("clave", "SHA1") });
            db.SaveChanges();
            // With the password matching, the refusal comes from the row being marked Eliminado.
            Assert.False(new ClsTransacciones().validarUsuario("baja", "clave"));
            Assert.Null(HttpContext.Current.Session["IdUsuario"]);
        }
    }
}
