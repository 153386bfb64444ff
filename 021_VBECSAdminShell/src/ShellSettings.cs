using System;
using System.IO;
using System.Text.Json;

namespace VBECS.AdminShell
{
    /// <summary>
    /// The client's settings file: the database, the VistA stand-in's data file, the environment; file names are taken from the program's folder.
    /// </summary>
    public class ShellSettings
    {
        public string DbProvider { get; set; }
        public string DbConnectionString { get; set; }
        public string VistADataFile { get; set; }
        public string UsersAdGroupName { get; set; }
        public string AdminUserGuideUrl { get; set; }

        public static ShellSettings Load(string fileName)
        {
            var settings = JsonSerializer.Deserialize<ShellSettings>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, fileName)));
            settings.VistADataFile = Path.Combine(AppContext.BaseDirectory, settings.VistADataFile);
            settings.AdminUserGuideUrl = Path.Combine(AppContext.BaseDirectory, settings.AdminUserGuideUrl);
            return settings;
        }
    }
}
