/*
 * Runs the user administration page, open only to a session user whose type key is "RD"; any other
 * request is sent to Default.aspx. On the first load it fills the type and process dropdowns.
 * Double-clicking a grid row calls the client function editarUsuario, and the static datosUsuario
 * method applies the same "RD" rule before returning editing data. Saving creates a user when
 * txtIdUsuario is "0" and updates one otherwise, then reports the outcome in an alert.
 */
namespace SistemaCtrlDoctos {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    
    
    public class Usuarios : System.Web.UI.Page {
        protected global::System.Web.UI.WebControls.GridView gvUsuarios;

        protected global::System.Web.UI.WebControls.SqlDataSource SDSUsuarios;

        protected global::System.Web.UI.WebControls.TextBox txtIdUsuario;

        protected global::System.Web.UI.WebControls.TextBox txtNombreCompleto;

        protected global::System.Web.UI.WebControls.TextBox txtNombreUsuario;

        protected global::System.Web.UI.WebControls.DropDownList ddlTiposUsuarios;

        protected global::System.Web.UI.WebControls.DropDownList ddlProcesos;

        protected global::System.Web.UI.WebControls.TextBox txtEmail;

        protected global::System.Web.UI.WebControls.TextBox txtPassword;

        protected global::System.Web.UI.WebControls.TextBox txtPasswordRep;

        protected global::System.Web.UI.WebControls.CheckBox chkCambiarPwd;

        protected global::System.Web.UI.WebControls.Button btnGuardar;

        /// <summary>
        /// Used here only to load the session user and read its type key.
        /// </summary>
        private Control_DocumentosEntities db = new Control_DocumentosEntities();

        private ClsTransacciones objT = new ClsTransacciones();

        /// <summary>
        /// Response.Redirect with one argument ends the response, so a rejected request does not
        /// reach the later steps.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            if (Session["IdUsuario"] == null || string.Equals(Session["IdUsuario"].ToString(), string.Empty)) {
                Response.Redirect("Default.aspx");
            }
            else {
                if (db.tUsuarios.Find(Session["IdUsuario"]).tTiposUsuario.Clave != "RD") {
                    Response.Redirect("Default.aspx");
                }
            }
            // Filled only on the first request; on postbacks, view state keeps the items and the
            // user's selection.
            if (!IsPostBack) {
                this.ddlTiposUsuarios.DataSource = objT.listaTiposUsuario();
                this.ddlTiposUsuarios.DataTextField = "DescripcionTipoUsuario";
                this.ddlTiposUsuarios.DataValueField = "IdTipoUsuario";
                this.ddlProcesos.DataSource = objT.listaProcesos();
                this.ddlProcesos.DataTextField = "NombreCategoria";
                this.ddlProcesos.DataValueField = "IdCategoria";
                this.ddlTiposUsuarios.DataBind();
                this.ddlProcesos.DataBind();
            }
        }
        
        [System.Web.Services.WebMethod(EnableSession = true)]
        public static string[] datosUsuario(int idUsuario) {
            // A static method cannot use the page's objT, so it builds its own. The cast requires
            // the session value to be stored as an int. A null return means access was refused.
            ClsTransacciones objT = new ClsTransacciones();
            //Como en Page_Load, solo un usuario RD
            if (HttpContext.Current.Session["IdUsuario"] == null || objT.infoUsuarioDisplay((int)HttpContext.Current.Session["IdUsuario"])[2] != "RD") {
                return null;
            }
            return objT.infoUsuarioEdicion(idUsuario);
        }
        
        protected void gvUsuarios_RowDataBound(object sender, GridViewRowEventArgs e) {
            if (e.Row.RowType == DataControlRowType.DataRow) {
                // Only data rows get the handler. The first cell's text goes into a quoted script
                // argument: a cell "15" gives return editarUsuario('15');.
                e.Row.Attributes["ondblclick"] = "return editarUsuario('" + e.Row.Cells[0].Text + "');";
            }
        }
        
        protected void btnGuardar_Click(object sender, EventArgs e) {
            string strMsg;
            
            // The duplicate-name check runs only for a new record (id "0"); edits skip it.
            if (objT.usuarioExistente(this.txtNombreUsuario.Text) && this.txtIdUsuario.Text == "0") {
                strMsg = "alert('RFC ya registrado...');";
            }
            else {
                // Convert.ToInt16 throws on a non-numeric id or type value, or one above 32767.
                // The bool from guardarUsuario picks which of the two texts is shown.
                strMsg = "alert('" 
                            + (objT.guardarUsuario(Convert.ToInt16(this.txtIdUsuario.Text), 
                                this.txtNombreCompleto.Text, this.txtNombreUsuario.Text, 
                                this.txtPassword.Text, Convert.ToInt16(this.ddlTiposUsuarios.SelectedValue), 
                                this.txtEmail.Text, Convert.ToInt32(this.ddlProcesos.SelectedValue)) ? "Registro guardado exitosamente." : "No se pudo procesar la solicitud.") + "');";
            }
            // The final true makes ASP.NET add the script tags.
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "alert", strMsg, true);
            this.gvUsuarios.DataBind();
        }
    }
}
