/*
 * Holds one user account: login and identity fields, type, e-mail, a deletion flag and an optional
 * process id. It also links to the user's type, to a category and to seven collections of related
 * records. The constructor gives each of the seven collections an empty HashSet, so a new user
 * never starts with a null collection. The two single-object links, tTiposUsuario and
 * tCategoriasDocumentos, start null.
 */
namespace SistemaCtrlDoctos {
    using System;
    using System.Collections.Generic;
    
    public class tUsuarios {
        private int idUsuario;

        private string nombreCompleto;

        private string nombreUsuario;

        private string password;

        private int idTipoUsuario;

        private string email;

        /// <summary>
        /// Plain flag that defaults to false; nothing in these classes reads it.
        /// </summary>
        private bool eliminado;

        /// <summary>
        /// Nullable, unlike IdTipoUsuario, so a user can exist with no process value. The Usuarios
        /// page sends the process dropdown's value to the save as an Int32.
        /// </summary>
        private Nullable<int> idProceso;

        private tCategoriasDocumentos categoriasDocumentos;

        private ICollection<tDestinatariosRecordatorios> destinatariosRecordatorios;

        private ICollection<tHistorialDescargas> historialDescargas;

        private ICollection<tNoticias> noticias;

        private ICollection<tPaginas_Relacionadas> paginasRelacionadas;

        private ICollection<tRecordatorios> recordatorios;

        private ICollection<tSeguimientosDocumento> seguimientosDocumento;

        private ICollection<tSolicitudes> solicitudes;

        private tTiposUsuario tipoUsuario;

        /// <summary>
        /// The setters stay public, so other code can later replace any of these sets, including
        /// with null.
        /// </summary>
        public tUsuarios() {
            this.tDestinatariosRecordatorios = new HashSet<tDestinatariosRecordatorios>();
            this.tHistorialDescargas = new HashSet<tHistorialDescargas>();
            this.tNoticias = new HashSet<tNoticias>();
            this.tPaginas_Relacionadas = new HashSet<tPaginas_Relacionadas>();
            this.tRecordatorios = new HashSet<tRecordatorios>();
            this.tSeguimientosDocumento = new HashSet<tSeguimientosDocumento>();
            this.tSolicitudes = new HashSet<tSolicitudes>();
        }

        /// <summary>
        /// The Usuarios page passes Session["IdUsuario"] to Find to load the logged-in user by this
        /// key.
        /// </summary>
        public int IdUsuario {
            get => this.idUsuario;

            set => this.idUsuario = value;
        }

        public string NombreCompleto {
            get => this.nombreCompleto;

            set => this.nombreCompleto = value;
        }

        public string NombreUsuario {
            get => this.nombreUsuario;

            set => this.nombreUsuario = value;
        }

        /// <summary>
        /// Stored and returned as given; this class does not change the value.
        /// </summary>
        public string Password {
            get => this.password;

            set => this.password = value;
        }

        /// <summary>
        /// Plain key value; the tTiposUsuario object below is separate, and setting one does not
        /// update the other here.
        /// </summary>
        public int IdTipoUsuario {
            get => this.idTipoUsuario;

            set => this.idTipoUsuario = value;
        }

        public string Email {
            get => this.email;

            set => this.email = value;
        }

        public bool Eliminado {
            get => this.eliminado;

            set => this.eliminado = value;
        }

        public Nullable<int> IdProceso {
            get => this.idProceso;

            set => this.idProceso = value;
        }

        public virtual tCategoriasDocumentos tCategoriasDocumentos {
            get => this.categoriasDocumentos;

            set => this.categoriasDocumentos = value;
        }

        public virtual ICollection<tDestinatariosRecordatorios> tDestinatariosRecordatorios {
            get => this.destinatariosRecordatorios;

            set => this.destinatariosRecordatorios = value;
        }

        public virtual ICollection<tHistorialDescargas> tHistorialDescargas {
            get => this.historialDescargas;

            set => this.historialDescargas = value;
        }

        public virtual ICollection<tNoticias> tNoticias {
            get => this.noticias;

            set => this.noticias = value;
        }

        public virtual ICollection<tPaginas_Relacionadas> tPaginas_Relacionadas {
            get => this.paginasRelacionadas;

            set => this.paginasRelacionadas = value;
        }

        public virtual ICollection<tRecordatorios> tRecordatorios {
            get => this.recordatorios;

            set => this.recordatorios = value;
        }

        public virtual ICollection<tSeguimientosDocumento> tSeguimientosDocumento {
            get => this.seguimientosDocumento;

            set => this.seguimientosDocumento = value;
        }

        public virtual ICollection<tSolicitudes> tSolicitudes {
            get => this.solicitudes;

            set => this.solicitudes = value;
        }

        /// <summary>
        /// The Usuarios page reads Clave through this link to grant or refuse access.
        /// </summary>
        public virtual tTiposUsuario tTiposUsuario {
            get => this.tipoUsuario;

            set => this.tipoUsuario = value;
        }
    }
}
