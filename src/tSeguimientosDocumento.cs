/*
 * Records one tracking entry for a request: the user who changed it, the status it moved to, the
 * time, and any comments. IdSolicitud and IdUsuario share the names of the tSolicitudes and
 * tUsuarios keys, so EF uses them as the foreign keys of the two navigations. As non-nullable
 * ints, both links are required.
 */
namespace SistemaCtrlDoctos {
    public class tSeguimientosDocumento {
        private int idSeguimiento;

        private int idSolicitud;

        private int idUsuario;

        /// <summary>
        /// No navigation property uses this id, so EF keeps it as a plain column and forms no link
        /// to tEstatusDocumento, even though the name matches that key.
        /// </summary>
        private int idEstatusDoc;

        private System.DateTime fechaModificacion;

        private string comentarios;

        private tSolicitudes solicitud;

        private tUsuarios usuario;

        public int IdSeguimiento {
            get => this.idSeguimiento;

            set => this.idSeguimiento = value;
        }

        public int IdSolicitud {
            get => this.idSolicitud;

            set => this.idSolicitud = value;
        }

        public int IdUsuario {
            get => this.idUsuario;

            set => this.idUsuario = value;
        }

        public int IdEstatusDoc {
            get => this.idEstatusDoc;

            set => this.idEstatusDoc = value;
        }

        public System.DateTime FechaModificacion {
            get => this.fechaModificacion;

            set => this.fechaModificacion = value;
        }

        public string Comentarios {
            get => this.comentarios;

            set => this.comentarios = value;
        }

        public virtual tSolicitudes tSolicitudes {
            get => this.solicitud;

            set => this.solicitud = value;
        }

        public virtual tUsuarios tUsuarios {
            get => this.usuario;

            set => this.usuario = value;
        }
    }
}
