using System;
using System.Collections.Generic;
using VBECS.Common2.Dto.User;

namespace VBECS.Domain.RepositoryContracts
{
    /// <summary>
    /// The VBECS users as the users administration reads and changes them.
    /// </summary>
    public interface IVbecsUserAdministrationRepository : IVbecsUserRepository
    {
        IEnumerable<UserRoleDto> GetUsersRoles();

        /// <summary>
        /// Any record with this Windows login, defined or not (a defined one first); null if none.
        /// </summary>
        Guid? FindGuidUserByLogonId(string logonId);

        AdminUserAttributes GetUser(Guid id);

        IList<UserDivisionRole> GetDivisionRoles(Guid id);

        void Define(Guid id, string ntLoginId, string name, string initials, string email, string duz, string vistAUserName);

        /// <summary>
        /// Null arguments leave their column as it is; divisionCodes drops the roles of other divisions.
        /// </summary>
        void Update(Guid id, byte[] expectedVersion, string ntLoginId = null, string name = null, string initials = null, string email = null,
            string duz = null, string vistAUserName = null, IEnumerable<string> divisionCodes = null);

        void Undefine(Guid id, byte[] expectedVersion);

        void SetDivisionRole(Guid id, string divisionCode, UserRoleTypeEnum role);
    }
}
