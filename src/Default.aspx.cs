/*
 * Login page. On load, if the session holds IdUsuario, it shows that user's details in the label.
 * On the button click, it checks the entered credentials through ClsTransacciones. A valid login
 * redirects to Usuarios.aspx, and a failed one queues a browser alert.
 */
namespace SistemaCtrlDoctos {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    
    
    public class Default : System.Web.UI.Page {
        protected global::System.Web.UI.WebControls.Label lblUsuario;

        protected global::System.Web.UI.WebControls.TextBox txtUsuario;

        protected global::System.Web.UI.WebControls.TextBox txtPassword;

        protected global::System.Web.UI.WebControls.Button btnEntrar;

        private ClsTransacciones objT = new ClsTransacciones();

        protected void Page_Load(object sender, EventArgs e) {
            if (Session["IdUsuario"] != null) {
                string[] datos = objT.infoUsuarioDisplay(Convert.ToInt32(Session["IdUsuario"]));
                // Only the first two entries are joined. For the administrator the site tests
                // expect "admin - Representante de la Dirección"; the third entry, "RD", is not
                // shown.
                this.lblUsuario.Text = datos[0] + " - " + datos[1];
            }
        }
        
        protected void btnEntrar_Click(object sender, EventArgs e) {
            // On success, validarUsuario stores the user's id in Session["IdUsuario"], which
            // Page_Load and other pages read afterwards.
            if (objT.validarUsuario(this.txtUsuario.Text, this.txtPassword.Text)) {
                Response.Redirect("Usuarios.aspx");
            }
            else {
                // The page is not redirected here, so the response still carries this script; the
                // site tests look for it in the returned HTML.
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alert", "alert('Usuario o contraseña incorrectos.');", true);
            }
        }
    }
}
