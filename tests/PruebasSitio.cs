/*
 * Drives the running site over HTTP. Redirects are not followed, so the tests can read Location
 * headers. The handler keeps cookies, so the login session carries across calls within one test,
 * and xUnit gives each test its own instance and thus a fresh session. Forms are posted after
 * scraping the page's hidden fields, so WebForms accepts the postback.
 */
namespace SistemaCtrlDoctos.Pruebas {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Text.RegularExpressions;
    using Xunit;

    //Pruebas por HTTP contra el sitio que inicia iniciar.sh
    public class PruebasSitio {
        /// <summary>
        /// With AllowAutoRedirect off, a redirect comes back as the response itself, with its
        /// target in Headers.Location.
        /// </summary>
        private readonly HttpClient cliente = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };

        private HttpResponseMessage Obtener(string pagina) => cliente.GetAsync(pagina).Result;

        //Envía el formulario de la página con sus campos ocultos más los dados
        private HttpResponseMessage Enviar(string pagina, params string[] campos) {
            string html = Obtener(pagina).Content.ReadAsStringAsync().Result;
            var datos = Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
                .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Value)).ToList();
            // campos alternates name and value: "txtUsuario", "admin" becomes one field.
            for (int i = 0; i < campos.Length; i += 2) datos.Add(new KeyValuePair<string, string>(campos[i], campos[i + 1]));
            return cliente.PostAsync(pagina, new FormUrlEncodedContent(datos)).Result;
        }

        /// <summary>
        /// The button's name and value are included so the server raises its click handler.
        /// </summary>
        private HttpResponseMessage Entrar(string usuario, string password) =>
            Enviar("Default.aspx", "txtUsuario", usuario, "txtPassword", password, "btnEntrar", "Entrar");

        /// <summary>
        /// The rfc value doubles as the login name and the local part of the email; the password is
        /// always "clave".
        /// </summary>
        private string Guardar(string id, string nombre, string rfc, string tipo) =>
            Enviar("Usuarios.aspx", "txtIdUsuario", id, "txtNombreCompleto", nombre, "txtNombreUsuario", rfc, "ddlTiposUsuarios", tipo,
                "ddlProcesos", "2", "txtEmail", rfc + "@localhost", "txtPassword", "clave", "txtPasswordRep", "clave", "btnGuardar", "Guardar").Content.ReadAsStringAsync().Result;

        [Fact]
        public void InicioDeSesionYAcceso() {
            // Without a session, Usuarios.aspx redirects to the login page.
            Assert.EndsWith("/Default.aspx", Obtener("Usuarios.aspx").Headers.Location.ToString());
            Assert.Contains("alert('Usuario o contraseña incorrectos.');", Entrar("admin", "mala").Content.ReadAsStringAsync().Result);
            // A correct login answers with a redirect, and the cookie from it keeps the session
            // for the next requests.
            Assert.EndsWith("/Usuarios.aspx", Entrar("admin", "admin123").Headers.Location.ToString());
            Assert.Contains("admin - Representante de la Dirección", Obtener("Default.aspx").Content.ReadAsStringAsync().Result);
            Assert.Contains("<td>admin</td>", Obtener("Usuarios.aspx").Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void AdministrarUsuarios() {
            // Ticks make the RFC new on every run, so the first save is not rejected as a
            // duplicate.
            string rfc = "R" + DateTime.Now.Ticks;
            Entrar("admin", "admin123");
            string respuesta = Guardar("0", "Nuevo Usuario", rfc, "3");
            Assert.Contains("alert('Registro guardado exitosamente.');", respuesta);
            // The new user's id is read from the first cell of its row in the returned table.
            string id = Regex.Match(respuesta, "<td>(\\d+)</td><td>Nuevo Usuario</td><td>" + rfc).Groups[1].Value;
            Assert.Contains("alert('RFC ya registrado...');", Guardar("0", "Otro", rfc, "3"));
            Assert.Contains("<td>" + id + "</td><td>Nombre Cambiado</td>", Guardar(id, "Nombre Cambiado", rfc, "3"));
            // The page method is called with JSON, and the ASP.NET response wraps its result in a
            // "d" property.
            var json = new StringContent("{\"idUsuario\":" + id + "}", Encoding.UTF8, "application/json");
            // The fields come back in order: id, name, RFC, type "3", email and process "2".
            Assert.Equal("{\"d\":[\"" + id + "\",\"Nombre Cambiado\",\"" + rfc + "\",\"3\",\"" + rfc + "@localhost\",\"2\"]}",
                cliente.PostAsync("Usuarios.aspx/datosUsuario", json).Result.Content.ReadAsStringAsync().Result);
            //Un usuario que no es RD no entra a Usuarios.aspx
            Assert.EndsWith("/Usuarios.aspx", Entrar(rfc, "clave").Headers.Location.ToString());
            Assert.EndsWith("/Default.aspx", Obtener("Usuarios.aspx").Headers.Location.ToString());
            //Ni sus datos por el método de la página
            json = new StringContent("{\"idUsuario\":1}", Encoding.UTF8, "application/json");
            // Because the session now belongs to the new user, the method returns null even for an
            // existing id.
            Assert.Equal("{\"d\":null}", cliente.PostAsync("Usuarios.aspx/datosUsuario", json).Result.Content.ReadAsStringAsync().Result);
        }
    }
}
