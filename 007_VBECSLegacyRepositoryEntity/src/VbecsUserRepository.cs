/*
 * User administration over the user stored procedures. All three user reads go through get_users,
 * which calls one procedure filtered by an optional guid or login and pairs each user's DUZ with
 * its attributes. GetUsersForAdministration then filters by defined state and by DUZ in memory.
 * The writes share the guid, text and version helpers, so every procedure gets the id, text values
 * and version under the same names and types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using renrelio.vbecs.Common;
using VBECS.Common2.Dto.User;
using VBECS.Domain.RepositoryContracts;
using SqlParameter = System.Data.SqlClient.SqlParameter;

namespace VBECS.LegacyRepository
{
    /// <summary>
    /// The VBECS users, their divisional roles and the role list, over the users stored procedures.
    /// </summary>
    public class VbecsUserRepository : IVbecsUserAdministrationRepository
    {
        /// <summary>
        /// Defined (active) users only; VistAUserName is left null, the database knowing only the offline name.
        /// </summary>
        public IEnumerable<UserAdministrationDto> GetUsersForAdministration(IList<string> duzs)
        {
            // get_users runs with no filter, so every user row is loaded and the DUZ list is
            // applied in memory. For example, duzs ["12"] keeps only active rows whose DUZ is
            // exactly "12".
            return get_users(null, null).Where(x => x.Item2.IsActive && (duzs == null || duzs.Contains(x.Item1)))
                .Select(x => new UserAdministrationDto(null, x.Item1, x.Item2)).ToList();
        }

        public IEnumerable<UserRoleDto> GetUsersRoles()
        {
            return StoredProcedure.GetDataTable("dbo.spGetUserRoles", new SqlParameter[0]).Rows.Cast<DataRow>()
                .Select(r => new UserRoleDto((UserRoleTypeEnum)StDbNullConvert.ToInt32(r["UserRoleId"]), StDbNullConvert.ToString(r["UserRoleName"]), StDbNullConvert.ToInt32(r["SortOrder"])))
                .ToList();
        }

        public Guid? FindGuidUserByLogonId(string logonId)
        {
            // Takes the id of the first row returned, so the procedure's row order decides between
            // several records with one login.
            return get_users(null, logonId).Select(x => (Guid?)x.Item2.Id).FirstOrDefault();
        }

        public AdminUserAttributes GetUser(Guid id)
        {
            // Null when no row has this id.
            return get_users(id, null).Select(x => x.Item2).FirstOrDefault();
        }

        public IList<UserDivisionRole> GetDivisionRoles(Guid id)
        {
            // Only the role and the division code are filled; the other two UserDivisionRole
            // values are left null.
            return StoredProcedure.GetDataTable("dbo.spGetVbecsUserDivisionRoles", new[] { guid(id) }).Rows.Cast<DataRow>()
                .Select(r => new UserDivisionRole((UserRoleTypeEnum)StDbNullConvert.ToInt32(r["UserRoleId"]), null, StDbNullConvert.ToString(r["DivisionCode"]), null))
                .ToList();
        }

        public void Define(Guid id, string ntLoginId, string name, string initials, string email, string duz, string vistAUserName)
        {
            StoredProcedure.ExecuteNonQuery("dbo.spDefineVbecsUser", new[] { guid(id), text("@ntloginid", ntLoginId), text("@newname", name),
                text("@initials", initials), text("@email", email), text("@duz", duz), text("@vistaname", vistAUserName) });
        }

        public void Update(Guid id, byte[] expectedVersion, string ntLoginId = null, string name = null, string initials = null, string email = null,
            string duz = null, string vistAUserName = null, IEnumerable<string> divisionCodes = null)
        {
            // Division codes are joined with commas: ["589","612"] becomes "589,612". An empty
            // list sends an empty string, while null sends null.
            StoredProcedure.ExecuteNonQuery("dbo.spUpdateVbecsUser", new[] { guid(id), text("@ntloginid", ntLoginId), text("@newname", name),
                text("@initials", initials), text("@email", email), text("@duz", duz), text("@vistaname", vistAUserName),
                text("@divisioncodes", divisionCodes == null ? null : string.Join(",", divisionCodes)), version(expectedVersion) });
        }

        public void Undefine(Guid id, byte[] expectedVersion)
        {
            StoredProcedure.ExecuteNonQuery("dbo.spUndefineVbecsUser", new[] { guid(id), version(expectedVersion) });
        }

        public void SetDivisionRole(Guid id, string divisionCode, UserRoleTypeEnum role)
        {
            // The role is sent as its integer enum value.
            StoredProcedure.ExecuteNonQuery("dbo.spSetVbecsUserDivisionRole", new[] { guid(id), text("@division", divisionCode),
                new SqlParameter("@roleid", SqlDbType.Int) { Value = (int)role } });
        }

        private static IEnumerable<Tuple<string, AdminUserAttributes>> get_users(Guid? id, string logonId)
        {
            // Both filters are always sent, null when unused; ToList reads the table once so
            // callers can enumerate the result freely.
            var dt = StoredProcedure.GetDataTable("dbo.spGetVbecsUsers", new[] { new SqlParameter("@userguid", SqlDbType.UniqueIdentifier) { Value = id }, text("@ntloginid", logonId) });
            // Item1 of each tuple is the DUZ, kept outside AdminUserAttributes; the active flag
            // comes from the record status code.
            return dt.Rows.Cast<DataRow>().Select(r => Tuple.Create(StDbNullConvert.ToString(r["UserDUZ"]), new AdminUserAttributes(
                StDbNullConvert.ToGuid(r["VbecsUserGuid"]), StDbNullConvert.ToString(r["UserNTLoginID"]), StDbNullConvert.ToString(r["UserName"]),
                StDbNullConvert.ToString(r["UserInitials"]), Utility.GetIsActiveStatusByStatusCode(r["RecordStatusCode"]), StDbNullConvert.ToString(r["UserEmail"]),
                StDbNullConvert.ToString(r["VistAUserName"]), StDbNullConvert.ToRowversion(r["RowVersion"])))).ToList();
        }

        private static SqlParameter guid(Guid id) => new SqlParameter("@userguid", SqlDbType.UniqueIdentifier) { Value = id };

        private static SqlParameter text(string name, string value) => new SqlParameter(name, SqlDbType.VarChar) { Value = value };

        private static SqlParameter version(byte[] value) => new SqlParameter("@expectedversion", SqlDbType.VarBinary) { Value = value };
    }
}
