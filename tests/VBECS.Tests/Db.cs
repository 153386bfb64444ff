using renrelio.vbecs.Common;
using VBECS.AdminShell;

// The tests share the rows of one database, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VBECS.Tests
{
    /// <summary>
    /// Points the stored procedures at the database that the administration client's settings file names
    /// (loaded by db/setup.sh).
    /// </summary>
    public static class Db
    {
        public static ShellSettings Settings => ShellSettings.Load("VBECS.AdminShell.settings.json");

        public static void Configure()
        {
            var settings = Settings;
            StoredProcedure.ProviderName = settings.DbProvider;
            StoredProcedure.ConnectionString = settings.DbConnectionString;
        }
    }
}
