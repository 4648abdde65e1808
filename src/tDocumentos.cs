/*
 * Holds one document: its code, its name, a derogated flag, the file bytes with their MIME type
 * and extension, and its category. IdCategoria has the same name as the category key, so EF uses
 * it as the foreign key behind the tCategoriasDocumentos navigation. Because it is a non-nullable
 * int, the relationship is required.
 */
namespace SistemaCtrlDoctos {
    public class tDocumentos {
        private int idDocumento;

        private string codigoDocumento;

        private string nombreDocumento;

        private int idCategoria;

        private bool derogado;

        private byte[] formato;

        private string mimeFormato;

        private string extensionFormato;

        private tCategoriasDocumentos categoriasDocumentos;

        public int IdDocumento {
            get => this.idDocumento;

            set => this.idDocumento = value;
        }

        public string CodigoDocumento {
            get => this.codigoDocumento;

            set => this.codigoDocumento = value;
        }

        public string NombreDocumento {
            get => this.nombreDocumento;

            set => this.nombreDocumento = value;
        }

        public int IdCategoria {
            get => this.idCategoria;

            set => this.idCategoria = value;
        }

        public bool Derogado {
            get => this.derogado;

            set => this.derogado = value;
        }

        /// <summary>
        /// The file bytes are an ordinary column, so every query that materializes whole documents
        /// reads every file.
        /// </summary>
        public byte[] Formato {
            get => this.formato;

            set => this.formato = value;
        }

        public string MimeFormato {
            get => this.mimeFormato;

            set => this.mimeFormato = value;
        }

        public string ExtensionFormato {
            get => this.extensionFormato;

            set => this.extensionFormato = value;
        }

        /// <summary>
        /// Virtual, so EF's proxy can load the category on first access while the context is still
        /// open.
        /// </summary>
        public virtual tCategoriasDocumentos tCategoriasDocumentos {
            get => this.categoriasDocumentos;

            set => this.categoriasDocumentos = value;
        }
    }
}
