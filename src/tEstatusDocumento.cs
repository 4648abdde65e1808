/*
 * Describes one document status with a key, a short code and a description. tSolicitudes points
 * here through IdEstatus, which the context maps by hand because that name differs from
 * IdEstatusDoc.
 */
namespace SistemaCtrlDoctos {
    public class tEstatusDocumento {
        private int idEstatusDoc;

        private string clave;

        private string descripcionEstatus;

        public int IdEstatusDoc {
            get => this.idEstatusDoc;

            set => this.idEstatusDoc = value;
        }

        public string Clave {
            get => this.clave;

            set => this.clave = value;
        }

        public string DescripcionEstatus {
            get => this.descripcionEstatus;

            set => this.descripcionEstatus = value;
        }
    }
}
