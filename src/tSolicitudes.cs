/*
 * Holds one request row: its ids, revision number, file bytes and request date, with links to the
 * related document, status and user, and a set of follow-up records.
 */
namespace SistemaCtrlDoctos {
    using System;
    using System.Collections.Generic;
    
    public class tSolicitudes {
        private int idSolicitud;

        private int idDocumento;

        private int idEstatus;

        private int noRevision;

        /// <summary>
        /// The property returns and stores this array reference as is, so callers share the same
        /// bytes.
        /// </summary>
        private byte[] documento;

        private int idUsuario;

        private System.DateTime fechaSolicitud;

        /// <summary>
        /// Backing field for the tDocumentos link; IdDocumento is a separate int, and nothing in
        /// this class keeps the two in step.
        /// </summary>
        private tDocumentos documentos;

        private tEstatusDocumento estatusDocumento;

        private ICollection<tSeguimientosDocumento> seguimientosDocumento;

        private tUsuarios usuario;

        /// <summary>
        /// The follow-up set starts as an empty HashSet, so a new request can be added to without a
        /// null check. The public setter can still replace it, including with null.
        /// </summary>
        public tSolicitudes() {
            this.tSeguimientosDocumento = new HashSet<tSeguimientosDocumento>();
        }

        public int IdSolicitud {
            get => this.idSolicitud;

            set => this.idSolicitud = value;
        }

        public int IdDocumento {
            get => this.idDocumento;

            set => this.idDocumento = value;
        }

        public int IdEstatus {
            get => this.idEstatus;

            set => this.idEstatus = value;
        }

        public int NoRevision {
            get => this.noRevision;

            set => this.noRevision = value;
        }

        public byte[] Documento {
            get => this.documento;

            set => this.documento = value;
        }

        public int IdUsuario {
            get => this.idUsuario;

            set => this.idUsuario = value;
        }

        public System.DateTime FechaSolicitud {
            get => this.fechaSolicitud;

            set => this.fechaSolicitud = value;
        }

        public virtual tDocumentos tDocumentos {
            get => this.documentos;

            set => this.documentos = value;
        }

        public virtual tEstatusDocumento tEstatusDocumento {
            get => this.estatusDocumento;

            set => this.estatusDocumento = value;
        }

        public virtual ICollection<tSeguimientosDocumento> tSeguimientosDocumento {
            get => this.seguimientosDocumento;

            set => this.seguimientosDocumento = value;
        }

        public virtual tUsuarios tUsuarios {
            get => this.usuario;

            set => this.usuario = value;
        }
    }
}
