/*
 * Describes one kind of reminder: an id, a description and the reminders of that kind, a set the
 * constructor starts as an empty HashSet so it can be added to right away.
 */
namespace SistemaCtrlDoctos {
    using System.Collections.Generic;
    
    public class tTiposRecordatorios {
        private int idTipoRecordatorio;

        private string descripcion;

        private ICollection<tRecordatorios> recordatorios;

        public tTiposRecordatorios() {
            this.tRecordatorios = new HashSet<tRecordatorios>();
        }

        public int IdTipoRecordatorio {
            get => this.idTipoRecordatorio;

            set => this.idTipoRecordatorio = value;
        }

        public string Descripcion {
            get => this.descripcion;

            set => this.descripcion = value;
        }

        public virtual ICollection<tRecordatorios> tRecordatorios {
            get => this.recordatorios;

            set => this.recordatorios = value;
        }
    }
}
