/*
 * Gathers the thirteen tables as sets of one Entity Framework context and maps them onto the
 * existing "public" schema. Table names stay equal to class names, every key is declared by hand,
 * and the two foreign keys whose names EF cannot match are wired explicitly.
 */
namespace SistemaCtrlDoctos {
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration.Conventions;

    public class Control_DocumentosEntities : DbContext {
        /// <summary>
        /// With a null initializer, EF never creates, seeds or checks the database, so the tables
        /// must already exist and match this model. The static constructor sets this once, before
        /// any context is built.
        /// </summary>
        static Control_DocumentosEntities() {
            Database.SetInitializer<Control_DocumentosEntities>(null);
        }

        /// <summary>
        /// With "name=", EF must find a connection string of that name in the application
        /// configuration, or construction throws.
        /// </summary>
        public Control_DocumentosEntities() : base("name=Control_DocumentosEntities") {
        }

        public virtual DbSet<tUsuarios> tUsuarios { get; set; }

        public virtual DbSet<tTiposUsuario> tTiposUsuario { get; set; }

        public virtual DbSet<tCategoriasDocumentos> tCategoriasDocumentos { get; set; }

        public virtual DbSet<tNoticias> tNoticias { get; set; }

        public virtual DbSet<tPaginas_Relacionadas> tPaginas_Relacionadas { get; set; }

        public virtual DbSet<tDocumentos> tDocumentos { get; set; }

        public virtual DbSet<tSolicitudes> tSolicitudes { get; set; }

        public virtual DbSet<tSeguimientosDocumento> tSeguimientosDocumento { get; set; }

        public virtual DbSet<tEstatusDocumento> tEstatusDocumento { get; set; }

        public virtual DbSet<tHistorialDescargas> tHistorialDescargas { get; set; }

        public virtual DbSet<tTiposRecordatorios> tTiposRecordatorios { get; set; }

        public virtual DbSet<tRecordatorios> tRecordatorios { get; set; }

        public virtual DbSet<tDestinatariosRecordatorios> tDestinatariosRecordatorios { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder) {
            modelBuilder.HasDefaultSchema("public");
            // Keeps each table name equal to its class name, so tDocumentos maps to table
            // "tDocumentos" and not to a pluralized form.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // EF only infers keys named Id or class name plus Id, such as tUsuariosId, so
            // IdUsuario must be declared. A lone int key is taken as database-generated, so
            // inserts let the database assign it.
            modelBuilder.Entity<tUsuarios>().HasKey(k => k.IdUsuario);
            modelBuilder.Entity<tTiposUsuario>().HasKey(k => k.IdTipoUsuario);
            modelBuilder.Entity<tCategoriasDocumentos>().HasKey(k => k.IdCategoria);
            modelBuilder.Entity<tNoticias>().HasKey(k => k.IdNoticia);
            modelBuilder.Entity<tPaginas_Relacionadas>().HasKey(k => k.IdPagina);
            modelBuilder.Entity<tDocumentos>().HasKey(k => k.IdDocumento);
            modelBuilder.Entity<tSolicitudes>().HasKey(k => k.IdSolicitud);
            modelBuilder.Entity<tSeguimientosDocumento>().HasKey(k => k.IdSeguimiento);
            modelBuilder.Entity<tEstatusDocumento>().HasKey(k => k.IdEstatusDoc);
            modelBuilder.Entity<tHistorialDescargas>().HasKey(k => k.IdDescarga);
            modelBuilder.Entity<tTiposRecordatorios>().HasKey(k => k.IdTipoRecordatorio);
            modelBuilder.Entity<tRecordatorios>().HasKey(k => k.IdRecordatorio);
            modelBuilder.Entity<tDestinatariosRecordatorios>().HasKey(k => k.IdDestinatario);
            //Llaves foráneas que no siguen la convención de nombres
            modelBuilder.Entity<tUsuarios>().HasOptional(u => u.tCategoriasDocumentos).WithMany().HasForeignKey(u => u.IdProceso);
            // Required, so each request's IdEstatus must name an existing status. WithMany() with
            // no argument adds no collection on tEstatusDocumento.
            modelBuilder.Entity<tSolicitudes>().HasRequired(s => s.tEstatusDocumento).WithMany().HasForeignKey(s => s.IdEstatus);
        }
    }
}
