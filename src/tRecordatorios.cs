/*
 * Holds a reminder for a user, of a reminder type given by id. It has a subject, a message, an
 * active flag, recurrence settings kept as free text, and an optional attached file with its name
 * and MIME type. None of its ids has a navigation property, so EF models no relationship;
 * tDestinatariosRecordatorios rows refer back to it by the same IdRecordatorio.
 */
namespace SistemaCtrlDoctos {
    public class tRecordatorios {
        private int idRecordatorio;

        private int idUsuario;

        private int idTipoRecordatorio;

        private string asunto;

        private string frecuencia;

        private string diaRecurrencia;

        private string mensaje;

        private bool activa;

        private byte[] adjunto;

        private string nombreAdjunto;

        private string mimeAdjunto;

        public int IdRecordatorio {
            get => this.idRecordatorio;

            set => this.idRecordatorio = value;
        }

        public int IdUsuario {
            get => this.idUsuario;

            set => this.idUsuario = value;
        }

        public int IdTipoRecordatorio {
            get => this.idTipoRecordatorio;

            set => this.idTipoRecordatorio = value;
        }

        public string Asunto {
            get => this.asunto;

            set => this.asunto = value;
        }

        /// <summary>
        /// Frecuencia and DiaRecurrencia are unconstrained strings, so any code that reads them
        /// must cope with any text, including null.
        /// </summary>
        public string Frecuencia {
            get => this.frecuencia;

            set => this.frecuencia = value;
        }

        public string DiaRecurrencia {
            get => this.diaRecurrencia;

            set => this.diaRecurrencia = value;
        }

        public string Mensaje {
            get => this.mensaje;

            set => this.mensaje = value;
        }

        public bool Activa {
            get => this.activa;

            set => this.activa = value;
        }

        /// <summary>
        /// Like tDocumentos.Formato, the attachment bytes load with every query that materializes
        /// the whole reminder.
        /// </summary>
        public byte[] Adjunto {
            get => this.adjunto;

            set => this.adjunto = value;
        }

        public string NombreAdjunto {
            get => this.nombreAdjunto;

            set => this.nombreAdjunto = value;
        }

        public string MimeAdjunto {
            get => this.mimeAdjunto;

            set => this.mimeAdjunto = value;
        }
    }
}
