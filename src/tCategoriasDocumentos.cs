/*
 * Maps one document category row: its key IdCategoria, which tDocumentos matches by name as its
 * foreign key, and its name.
 */
namespace SistemaCtrlDoctos {
    public class tCategoriasDocumentos {
        private int idCategoria;

        private string nombreCategoria;

        public int IdCategoria {
            get => this.idCategoria;

            set => this.idCategoria = value;
        }

        public string NombreCategoria {
            get => this.nombreCategoria;

            set => this.nombreCategoria = value;
        }
    }
}
