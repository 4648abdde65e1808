/*
 * Holds a related link: a display name, a hyperlink and a user id. IdUsuario has no navigation
 * property, so EF builds no relationship and nothing in the model checks it against tUsuarios.
 */
namespace SistemaCtrlDoctos {
    public class tPaginas_Relacionadas {
        private int idPagina;

        private string nombrePagina;

        private string hipervinculo;

        private int idUsuario;

        public int IdPagina {
            get => this.idPagina;

            set => this.idPagina = value;
        }

        public string NombrePagina {
            get => this.nombrePagina;

            set => this.nombrePagina = value;
        }

        public string Hipervinculo {
            get => this.hipervinculo;

            set => this.hipervinculo = value;
        }

        public int IdUsuario {
            get => this.idUsuario;

            set => this.idUsuario = value;
        }
    }
}
