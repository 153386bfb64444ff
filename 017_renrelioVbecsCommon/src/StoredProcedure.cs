using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace renrelio.vbecs.Common
{
    /// <summary>
    /// Runs a stored procedure through the ADO.NET provider named by ProviderName
    /// (System.Data.SqlClient in production) on the database of ConnectionString. Another provider
    /// gets the name without SQL Server's schema prefix "dbo.", so the call runs in that database.
    /// </summary>
    public static class StoredProcedure
    {
        static StoredProcedure()
        {
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlClientFactory.Instance);
            DbProviderFactories.RegisterFactory("MySqlConnector", MySqlConnector.MySqlConnectorFactory.Instance);
        }

        public static string ProviderName { get; set; } = "System.Data.SqlClient";

        public static string ConnectionString { get; set; }

        public static DataTable GetDataTable(string storedProcedureName, SqlParameter[] parameters)
        {
            using (var connection = open())
            using (var command = create_command(connection, storedProcedureName, parameters))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable(storedProcedureName);
                table.Load(reader);
                return table;
            }
        }

        /// <summary>
        /// Returns the number of rows the procedure changed.
        /// </summary>
        public static int ExecuteNonQuery(string storedProcedureName, SqlParameter[] parameters)
        {
            using (var connection = open())
            using (var command = create_command(connection, storedProcedureName, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the procedures in one transaction and returns the table of each; an error in any
        /// of them rolls all of them back.
        /// </summary>
        public static DataTable[] GetDataTables(IList<KeyValuePair<string, SqlParameter[]>> calls)
        {
            var tables = new DataTable[calls.Count];
            using (var connection = open())
            using (var transaction = connection.BeginTransaction())
            {
                for (int i = 0; i < calls.Count; i++)
                {
                    using (var command = create_command(connection, calls[i].Key, calls[i].Value))
                    {
                        command.Transaction = transaction;
                        using (var reader = command.ExecuteReader())
                        {
                            tables[i] = new DataTable(calls[i].Key);
                            tables[i].Load(reader);
                        }
                    }
                }
                transaction.Commit();
            }
            return tables;
        }

        private static DbConnection open()
        {
            var connection = DbProviderFactories.GetFactory(ProviderName).CreateConnection();
            connection.ConnectionString = ConnectionString;
            connection.Open();
            return connection;
        }

        private static DbCommand create_command(DbConnection connection, string storedProcedureName, SqlParameter[] parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = ProviderName != "System.Data.SqlClient" && storedProcedureName.StartsWith("dbo.") ? storedProcedureName.Substring(4) : storedProcedureName;
            command.CommandType = CommandType.StoredProcedure;
            foreach (var parameter in parameters)
            {
                var p = command.CreateParameter();
                p.ParameterName = parameter.ParameterName;
                p.DbType = parameter.DbType;
                p.Value = parameter.Value ?? System.DBNull.Value;
                command.Parameters.Add(p);
            }
            return command;
        }
    }
}
