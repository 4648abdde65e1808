/*
 * Links a reminder id to a user id. With no navigation properties, EF models no relationship, so
 * callers must look up both rows themselves.
 */
namespace SistemaCtrlDoctos {
    public class tDestinatariosRecordatorios {
        private int idDestinatario;

        private int idRecordatorio;

        private int idUsuario;

        public int IdDestinatario {
            get => this.idDestinatario;

            set => this.idDestinatario = value;
        }

        public int IdRecordatorio {
            get => this.idRecordatorio;

            set => this.idRecordatorio = value;
        }

        public int IdUsuario {
            get => this.idUsuario;

            set => this.idUsuario = value;
        }
    }
}
