using renrelio.vbecs.Common;

namespace VBECS.Tests
{
    /// <summary>
    /// Points the stored procedures at the local MariaDB database that db/setup.sh loads.
    /// </summary>
    public static class Db
    {
        public static void Configure()
        {
            StoredProcedure.ProviderName = "MySqlConnector";
            StoredProcedure.ConnectionString = System.Environment.GetEnvironmentVariable("VBECS_TEST_DB")
                ?? "Server=localhost;Database=dbo;User ID=vbecs;Password=vbecs;GuidFormat=Char36";
        }
    }
}
