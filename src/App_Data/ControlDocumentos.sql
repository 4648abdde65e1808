-- Esquema y datos iniciales de Control_Documentos para PostgreSQL
CREATE TABLE "tCategoriasDocumentos" ("IdCategoria" serial PRIMARY KEY, "NombreCategoria" text);
CREATE TABLE "tTiposUsuario" ("IdTipoUsuario" serial PRIMARY KEY, "DescripcionTipoUsuario" text, "Clave" text);
CREATE TABLE "tUsuarios" ("IdUsuario" serial PRIMARY KEY, "NombreCompleto" text, "NombreUsuario" text, "Password" text,
    "IdTipoUsuario" int NOT NULL REFERENCES "tTiposUsuario", "Email" text, "Eliminado" boolean NOT NULL,
    "IdProceso" int REFERENCES "tCategoriasDocumentos");
CREATE TABLE "tNoticias" ("IdNoticia" serial PRIMARY KEY, "Titulo" text, "Contenido" text, "Imagen" bytea,
    "IdUsuario" int NOT NULL REFERENCES "tUsuarios", "FechaPublicacion" timestamp NOT NULL);
CREATE TABLE "tPaginas_Relacionadas" ("IdPagina" serial PRIMARY KEY, "NombrePagina" text, "Hipervinculo" text,
    "IdUsuario" int NOT NULL REFERENCES "tUsuarios");
CREATE TABLE "tDocumentos" ("IdDocumento" serial PRIMARY KEY, "CodigoDocumento" text, "NombreDocumento" text,
    "IdCategoria" int NOT NULL REFERENCES "tCategoriasDocumentos", "Derogado" boolean NOT NULL, "Formato" bytea,
    "MimeFormato" text, "ExtensionFormato" text);
CREATE TABLE "tEstatusDocumento" ("IdEstatusDoc" serial PRIMARY KEY, "Clave" text, "DescripcionEstatus" text);
CREATE TABLE "tSolicitudes" ("IdSolicitud" serial PRIMARY KEY, "IdDocumento" int NOT NULL REFERENCES "tDocumentos",
    "IdEstatus" int NOT NULL REFERENCES "tEstatusDocumento", "NoRevision" int NOT NULL, "Documento" bytea,
    "IdUsuario" int NOT NULL REFERENCES "tUsuarios", "FechaSolicitud" timestamp NOT NULL);
CREATE TABLE "tSeguimientosDocumento" ("IdSeguimiento" serial PRIMARY KEY, "IdSolicitud" int NOT NULL REFERENCES "tSolicitudes",
    "IdUsuario" int NOT NULL REFERENCES "tUsuarios", "IdEstatusDoc" int NOT NULL REFERENCES "tEstatusDocumento",
    "FechaModificacion" timestamp NOT NULL, "Comentarios" text);
CREATE TABLE "tHistorialDescargas" ("IdDescarga" serial PRIMARY KEY, "IdUsuario" int NOT NULL REFERENCES "tUsuarios",
    "IdDocumento" int NOT NULL REFERENCES "tDocumentos", "FechaDescarga" timestamp NOT NULL);
CREATE TABLE "tTiposRecordatorios" ("IdTipoRecordatorio" serial PRIMARY KEY, "Descripcion" text);
CREATE TABLE "tRecordatorios" ("IdRecordatorio" serial PRIMARY KEY, "IdUsuario" int NOT NULL REFERENCES "tUsuarios",
    "IdTipoRecordatorio" int NOT NULL REFERENCES "tTiposRecordatorios", "Asunto" text, "Frecuencia" text,
    "DiaRecurrencia" text, "Mensaje" text, "Activa" boolean NOT NULL, "Adjunto" bytea, "NombreAdjunto" text, "MimeAdjunto" text);
CREATE TABLE "tDestinatariosRecordatorios" ("IdDestinatario" serial PRIMARY KEY,
    "IdRecordatorio" int NOT NULL REFERENCES "tRecordatorios" ON DELETE CASCADE, "IdUsuario" int NOT NULL REFERENCES "tUsuarios");

INSERT INTO "tTiposUsuario" ("DescripcionTipoUsuario", "Clave") VALUES ('Representante de la Dirección', 'RD'),
    ('Coordinador de la Calidad', 'CD'), ('Subdirector', 'SD'), ('Administrador', 'AD');
INSERT INTO "tEstatusDocumento" ("Clave", "DescripcionEstatus") VALUES ('PRCD', 'Pendiente de revisión del Coordinador de la Calidad'),
    ('PASD', 'Pendiente de aprobación del Subdirector'), ('PAAD', 'Pendiente de autorización del Administrador'),
    ('A', 'Autorizado'), ('R', 'Rechazado'), ('O', 'Obsoleto');
INSERT INTO "tCategoriasDocumentos" ("NombreCategoria") VALUES ('Dirección'), ('Académico'), ('Planeación y Vinculación'), ('Administración');
INSERT INTO "tTiposRecordatorios" ("Descripcion") VALUES ('General');
-- Usuario RD inicial: admin / admin123 (SHA1 como lo guarda FormsAuthentication)
INSERT INTO "tUsuarios" ("NombreCompleto", "NombreUsuario", "Password", "IdTipoUsuario", "Email", "Eliminado")
    VALUES ('Administrador del Sistema', 'admin', 'F865B53623B121FD34EE5426C792E5C33AF8C227', 1, 'admin@localhost', false);
