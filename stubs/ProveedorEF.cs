// Sustituto: proveedor mínimo de Entity Framework 6 para PostgreSQL sobre Npgsql.
// Ningún registro de paquetes de aquí sirve un proveedor EF6 para PostgreSQL; este traduce
// solo los árboles de comandos que producen las consultas LINQ, Find, la carga diferida y
// SaveChanges de SistemaCtrlDoctos (ver README).
namespace ProveedorEF {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.Linq;
    using Npgsql;

    public class ServiciosNpgsql : DbProviderServices {
        public static readonly ServiciosNpgsql Instancia = new ServiciosNpgsql();

        /// <summary>
        /// Ignores the connection and always returns "15". The EF6 Npgsql provider instead builds
        /// its token from the server version it reads over the connection.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) {
            return "15";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) {
            return new Manifiesto();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree) {
            GeneradorSql generador = new GeneradorSql();
            NpgsqlCommand comando = new NpgsqlCommand(generador.Generar(commandTree));
            foreach (var p in commandTree.Parameters)
                comando.Parameters.Add(GeneradorSql.Parametro(p.Key, p.Value, null));
            comando.Parameters.AddRange(generador.Constantes.ToArray());
            return CreateCommandDefinition(comando);
        }
    }

    // Tipos de PostgreSQL que usa el esquema; cada tipo EDM se guarda en el de su misma clase primitiva.
    class Manifiesto : DbXmlEnabledProviderManifest {
        /// <summary>
        /// Declares only five store types, far fewer than the EF6 Npgsql provider manifest.
        /// </summary>
        const string Xml = @"<ProviderManifest Namespace=""Npgsql"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest""><Types>
<Type Name=""bool"" PrimitiveTypeKind=""Boolean""/><Type Name=""int4"" PrimitiveTypeKind=""Int32""/>
<Type Name=""text"" PrimitiveTypeKind=""String""><FacetDescriptions><MaxLength Constant=""true"" DefaultValue=""1073741823""/><Unicode Constant=""true"" DefaultValue=""true""/><FixedLength Constant=""true"" DefaultValue=""false""/></FacetDescriptions></Type>
<Type Name=""bytea"" PrimitiveTypeKind=""Binary""><FacetDescriptions><MaxLength Constant=""true"" DefaultValue=""1073741823""/><FixedLength Constant=""true"" DefaultValue=""false""/></FacetDescriptions></Type>
<Type Name=""timestamp"" PrimitiveTypeKind=""DateTime""><FacetDescriptions><Precision Constant=""true"" DefaultValue=""6""/></FacetDescriptions></Type>
</Types></ProviderManifest>";

        public Manifiesto() : base(System.Xml.XmlReader.Create(new System.IO.StringReader(Xml))) {
        }

        protected override System.Xml.XmlReader GetDbInformation(string informationType) {
            return null;
        }

        public override TypeUsage GetEdmType(TypeUsage storeType) {
            return TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind));
        }

        /// <summary>
        /// Takes the first declared type of the same primitive kind. A property of any kind not
        /// declared above, such as decimal, long or Guid, makes First throw
        /// InvalidOperationException, whereas the EF6 Npgsql provider maps those kinds.
        /// </summary>
        public override TypeUsage GetStoreType(TypeUsage edmType) {
            PrimitiveTypeKind clase = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            return TypeUsage.CreateDefaultTypeUsage(GetStoreTypes().First(t => t.PrimitiveTypeKind == clase));
        }
    }

    // Arma una sola sentencia SELECT cláusula por cláusula; solo envuelve en subconsulta
    // cuando el orden de las cláusulas de SQL lo exige, para que ORDER BY quede por fuera.
    class GeneradorSql {
        class Consulta {
            public string Desde, Donde, Columnas, Agrupar, Orden, Limite;
            public object Fila;     // alias de la tabla, o diccionario variable -> fila en una unión

            public bool Sencilla => Donde == null && Columnas == null && Agrupar == null && Orden == null && Limite == null;

            public override string ToString() {
                return "SELECT " + (Columnas ?? "*") + " FROM " + Desde + (Donde == null ? "" : " WHERE " + Donde)
                    + (Agrupar == null ? "" : " GROUP BY " + Agrupar) + (Orden == null ? "" : " ORDER BY " + Orden)
                    + (Limite == null ? "" : " LIMIT " + Limite);
            }
        }

        static readonly Dictionary<DbExpressionKind, string> Operadores = new Dictionary<DbExpressionKind, string> {
            { DbExpressionKind.Equals, "=" }, { DbExpressionKind.NotEquals, "<>" }, { DbExpressionKind.LessThan, "<" },
            { DbExpressionKind.LessThanOrEquals, "<=" }, { DbExpressionKind.GreaterThan, ">" },
            { DbExpressionKind.GreaterThanOrEquals, ">=" }, { DbExpressionKind.And, "AND" }, { DbExpressionKind.Or, "OR" } };

        public readonly List<NpgsqlParameter> Constantes = new List<NpgsqlParameter>();
        readonly Dictionary<string, object> variables = new Dictionary<string, object>();
        int alias;

        public static NpgsqlParameter Parametro(string nombre, TypeUsage tipo, object valor) {
            DbType dbTipo = (DbType)Enum.Parse(typeof(DbType), ((PrimitiveType)tipo.EdmType).PrimitiveTypeKind.ToString());
            return new NpgsqlParameter(nombre, dbTipo) { Value = valor ?? DBNull.Value };
        }

        static string Q(string nombre) {
            return "\"" + nombre + "\"";
        }

        public string Generar(DbCommandTree arbol) {
            switch (arbol) {
                case DbQueryCommandTree q:
                    return Relacion(q.Query).ToString();
                case DbInsertCommandTree i:
                    return "INSERT INTO " + Objetivo(i.Target) + " (" + string.Join(", ", i.SetClauses.Select(c => Columna(c)))
                        + ") VALUES (" + string.Join(", ", i.SetClauses.Select(c => Expr(((DbSetClause)c).Value))) + ")" + Retorno(i.Returning);
                case DbUpdateCommandTree u:
                    return "UPDATE " + Objetivo(u.Target) + " SET " + string.Join(", ", u.SetClauses.Select(c => Columna(c) + " = " + Expr(((DbSetClause)c).Value)))
                        + " WHERE " + Expr(u.Predicate) + Retorno(u.Returning);
                case DbDeleteCommandTree d:
                    return "DELETE FROM " + Objetivo(d.Target) + " WHERE " + Expr(d.Predicate);
            }
            throw new NotSupportedException(arbol.CommandTreeKind.ToString());
        }

        string Objetivo(DbExpressionBinding objetivo) {
            variables[objetivo.VariableName] = Q(objetivo.VariableName);
            return Tabla(((DbScanExpression)objetivo.Expression).Target) + " AS " + Q(objetivo.VariableName);
        }

        static string Tabla(EntitySetBase conjunto) {
            return Q(conjunto.Schema) + "." + Q(conjunto.Table ?? conjunto.Name);
        }

        static string Columna(DbModificationClause clausula) {
            return Q(((DbPropertyExpression)((DbSetClause)clausula).Property).Property.Name);
        }

        string Retorno(DbExpression retorno) {
            return retorno == null ? "" : " RETURNING " + Lista(retorno);
        }

        string Lista(DbExpression proyeccion) {
            if (!(proyeccion is DbNewInstanceExpression n))
                return Expr(proyeccion) + ".*";
            var propiedades = ((RowType)n.ResultType.EdmType).Properties;
            return string.Join(", ", n.Arguments.Select((a, i) => Expr(a) + " AS " + Q(propiedades[i].Name)));
        }

        Consulta Envolver(Consulta c) {
            string nuevo = Q("s" + ++alias);
            return new Consulta { Desde = "(" + c + ") AS " + nuevo, Fila = nuevo };
        }

        // Traduce la entrada de un enlace y liga su variable a las filas que resultan.
        Consulta Enlace(DbExpressionBinding enlace, Func<Consulta, bool> envolverSi) {
            Consulta c = Relacion(enlace.Expression);
            if (envolverSi(c))
                c = Envolver(c);
            variables[enlace.VariableName] = c.Fila;
            return c;
        }

        Consulta Relacion(DbExpression e) {
            Consulta c;
            switch (e) {
                case DbScanExpression s:
                    string nuevo = Q("t" + ++alias);
                    return new Consulta { Desde = Tabla(s.Target) + " AS " + nuevo, Fila = nuevo };
                case DbFilterExpression f:
                    c = Enlace(f.Input, x => x.Columnas != null || x.Limite != null);
                    c.Donde = c.Donde == null ? Expr(f.Predicate) : "(" + c.Donde + " AND " + Expr(f.Predicate) + ")";
                    return c;
                case DbProjectExpression p:
                    c = Enlace(p.Input, x => x.Columnas != null);
                    c.Columnas = Lista(p.Projection);
                    return c;
                case DbSortExpression o:
                    c = Enlace(o.Input, x => x.Columnas != null || x.Limite != null);
                    c.Orden = string.Join(", ", o.SortOrder.Select(k => Expr(k.Expression) + (k.Ascending ? "" : " DESC")));
                    return c;
                case DbLimitExpression l:
                    c = Relacion(l.Argument);
                    if (c.Limite != null)
                        c = Envolver(c);
                    c.Limite = Expr(l.Limit);
                    return c;
                case DbGroupByExpression g:
                    c = Relacion(g.Input.Expression);
                    if (c.Columnas != null || c.Limite != null)
                        c = Envolver(c);
                    variables[g.Input.VariableName] = variables[g.Input.GroupVariableName] = c.Fila;
                    var nombres = ((RowType)((CollectionType)g.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    var columnas = g.Keys.Select(Expr).Concat(g.Aggregates.Select(Agregado)).ToList();
                    c.Columnas = string.Join(", ", columnas.Select((col, i) => col + " AS " + Q(nombres[i].Name)));
                    if (g.Keys.Count > 0)
                        c.Agrupar = string.Join(", ", g.Keys.Select(Expr));
                    return c;
                case DbJoinExpression j:
                    Consulta izq = Lado(j.Left), der = Lado(j.Right);
                    string tipo = j.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : j.ExpressionKind == DbExpressionKind.LeftOuterJoin ? " LEFT OUTER JOIN " : " FULL OUTER JOIN ";
                    return new Consulta {
                        Desde = izq.Desde + tipo + der.Desde + " ON " + Expr(j.JoinCondition),
                        Fila = new Dictionary<string, object> { { j.Left.VariableName, izq.Fila }, { j.Right.VariableName, der.Fila } }
                    };
            }
            // Skip, Distinct, set operations, apply and the other relational kinds not handled
            // above throw NotSupportedException in this stub. The EF6 Npgsql provider translates
            // them.
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }

        Consulta Lado(DbExpressionBinding enlace) {
            Consulta c = Enlace(enlace, x => !x.Sencilla);
            if (c.Fila is Dictionary<string, object>)
                c.Desde = "(" + c.Desde + ")";
            return c;
        }

        string Agregado(DbAggregate agregado) {
            string funcion = ((DbFunctionAggregate)agregado).Function.Name.ToUpperInvariant();
            string texto = funcion + "(" + (((DbFunctionAggregate)agregado).Distinct ? "DISTINCT " : "") + Expr(agregado.Arguments[0]) + ")";
            return funcion == "COUNT" ? "CAST(" + texto + " AS int4)" : texto;
        }

        // Una expresión que nombra una fila devuelve su alias o su diccionario; las demás, su texto SQL.
        object Valor(DbExpression e) {
            switch (e) {
                case DbVariableReferenceExpression v:
                    return variables[v.VariableName];
                case DbPropertyExpression p:
                    object fila = Valor(p.Instance);
                    return fila is Dictionary<string, object> d ? d[p.Property.Name] : fila + "." + Q(p.Property.Name);
                case DbBinaryExpression b when Operadores.ContainsKey(e.ExpressionKind):
                    return "(" + Expr(b.Left) + " " + Operadores[e.ExpressionKind] + " " + Expr(b.Right) + ")";
                case DbNotExpression n:
                    return "(NOT " + Expr(n.Argument) + ")";
                case DbIsNullExpression n:
                    return "(" + Expr(n.Argument) + " IS NULL)";
                case DbNullExpression _:
                    return "NULL";
                case DbParameterReferenceExpression p:
                    return "@" + p.ParameterName;
                case DbConstantExpression k:
                    NpgsqlParameter parametro = Parametro("k" + Constantes.Count, k.ResultType, k.Value);
                    Constantes.Add(parametro);
                    return "@" + parametro.ParameterName;
                case DbCaseExpression c:
                    return "(CASE" + string.Concat(c.When.Select((w, i) => " WHEN " + Expr(w) + " THEN " + Expr(c.Then[i]))) + " ELSE " + Expr(c.Else) + " END)";
            }
            // Arithmetic, LIKE, function calls, casts and the other scalar kinds not handled above
            // throw NotSupportedException here. As a result, LINQ such as string Contains or date
            // functions fails, while the EF6 Npgsql provider translates them.
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }

        string Expr(DbExpression e) {
            return (string)Valor(e);
        }
    }
}
