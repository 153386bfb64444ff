// Stands in for Active Directory (System.DirectoryServices.AccountManagement), which cannot be had
// here: the members of a group, read from directory.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ActiveDirectory
{
    public class DirectoryAccount
    {
        public string SamAccountName { get; set; }
        public string Domain { get; set; }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string DisplayName => GivenName + " " + Surname;
        public string EmailAddress { get; set; }
        public string Description { get; set; }
    }

    public static class DirectoryGroups
    {
        /// <summary>
        /// The accounts of the group (name matched ignoring case); an unknown group throws, as the directory does.
        /// </summary>
        public static IList<DirectoryAccount> GetMembers(string groupName)
        {
            var rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "directory.txt"))
                .Where(x => x.Trim().Length > 0 && !x.StartsWith("#")).Select(x => x.Split('|')).ToList();
            if (!rows.Any(r => string.Equals(r[0], groupName, StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException($"No group '{groupName}' was found in the directory.");
            return rows.Where(r => string.Equals(r[0], groupName, StringComparison.OrdinalIgnoreCase))
                .Select(r => new DirectoryAccount { Domain = r[1], SamAccountName = r[2], GivenName = r[3], Surname = r[4], EmailAddress = r[5], Description = r[6] })
                .ToList();
        }
    }
}
