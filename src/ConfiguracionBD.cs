namespace SistemaCtrlDoctos {
    //Registra Npgsql y el proveedor de Entity Framework para PostgreSQL (stubs/) bajo el nombre "Npgsql"
    public class ConfiguracionBD : System.Data.Entity.DbConfiguration {
        public ConfiguracionBD() {
            SetProviderFactory("Npgsql", Npgsql.NpgsqlFactory.Instance);
            SetProviderServices("Npgsql", ProveedorEF.ServiciosNpgsql.Instancia);
        }
    }
}
