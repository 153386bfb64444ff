using renrelio.vbecs.Common;

// The tests share the rows of one database, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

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
