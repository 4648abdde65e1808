/*
 * Describes a user type with an id, a description and a key, plus the users of that type, a set
 * the constructor starts empty.
 */
namespace SistemaCtrlDoctos {
    using System.Collections.Generic;
    
    public class tTiposUsuario {
        private int idTipoUsuario;

        private string descripcionTipoUsuario;

        private string clave;

        private ICollection<tUsuarios> usuarios;

        public tTiposUsuario() {
            this.tUsuarios = new HashSet<tUsuarios>();
        }

        public int IdTipoUsuario {
            get => this.idTipoUsuario;

            set => this.idTipoUsuario = value;
        }

        public string DescripcionTipoUsuario {
            get => this.descripcionTipoUsuario;

            set => this.descripcionTipoUsuario = value;
        }

        /// <summary>
        /// The Usuarios page compares this key with "RD" to decide who may manage users.
        /// </summary>
        public string Clave {
            get => this.clave;

            set => this.clave = value;
        }

        public virtual ICollection<tUsuarios> tUsuarios {
            get => this.usuarios;

            set => this.usuarios = value;
        }
    }
}
