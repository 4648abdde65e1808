/*
 * Holds a news item: a title, its text, an image as bytes that may be null, its author and its
 * publication time. IdUsuario has the same name as the tUsuarios key, so EF takes it as the
 * foreign key behind the tUsuarios navigation. Because it is a non-nullable int, an author is
 * required.
 */
namespace SistemaCtrlDoctos {
    public class tNoticias {
        private int idNoticia;

        private string titulo;

        private string contenido;

        private byte[] imagen;

        private int idUsuario;

        private System.DateTime fechaPublicacion;

        private tUsuarios usuario;

        public int IdNoticia {
            get => this.idNoticia;

            set => this.idNoticia = value;
        }

        public string Titulo {
            get => this.titulo;

            set => this.titulo = value;
        }

        public string Contenido {
            get => this.contenido;

            set => this.contenido = value;
        }

        public byte[] Imagen {
            get => this.imagen;

            set => this.imagen = value;
        }

        public int IdUsuario {
            get => this.idUsuario;

            set => this.idUsuario = value;
        }

        public System.DateTime FechaPublicacion {
            get => this.fechaPublicacion;

            set => this.fechaPublicacion = value;
        }

        /// <summary>
        /// Virtual, so proxies load the author lazily on first access.
        /// </summary>
        public virtual tUsuarios tUsuarios {
            get => this.usuario;

            set => this.usuario = value;
        }
    }
}
