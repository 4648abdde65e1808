/*
 * Records which user downloaded which document and when. The ids are plain ints with no navigation
 * properties, so EF models no relationship. A FechaDescarga that is never set keeps
 * default(DateTime), 0001-01-01, and is saved as that value.
 */
namespace SistemaCtrlDoctos {
    public class tHistorialDescargas {
        private int idDescarga;

        private int idUsuario;

        private int idDocumento;

        private System.DateTime fechaDescarga;

        public int IdDescarga {
            get => this.idDescarga;

            set => this.idDescarga = value;
        }

        public int IdUsuario {
            get => this.idUsuario;

            set => this.idUsuario = value;
        }

        public int IdDocumento {
            get => this.idDocumento;

            set => this.idDocumento = value;
        }

        public System.DateTime FechaDescarga {
            get => this.fechaDescarga;

            set => this.fechaDescarga = value;
        }
    }
}
