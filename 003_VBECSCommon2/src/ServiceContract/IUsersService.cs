/*
 * Declares the user administration operations: role and user reads, a lookup of a user Guid by
 * logon id, and one Handle overload per user command, each returning DtoUnassigned.
 */
using System;
using System.Collections.Generic;
using VBECS.Common2.Dto.ClientContext;
using VBECS.Common2.Dto.User;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.Message;

namespace VBECS.Common2.ServiceContract
{
    public interface IUsersService
    {
        IEnumerable<UserRoleDto> GetUsersRoles();

        /// <summary>
        /// The caller supplies the VistA and Windows user lists; the result joins them with the
        /// VBECS user records.
        /// </summary>
        IEnumerable<UserAdministrationDto> GetUsersForAdministration(IList<VistaUserDto> vistaUsers, IList<PrincipalDto> windowsUsers);

        UserEditDto GetUserForAdministration(Guid id, VistaUserDto vistaUser);

        /// <summary>
        /// Wrapped in DtoGeneric with a nullable Guid, so a logon id with no user can come back as
        /// null.
        /// </summary>
        DtoGeneric<Guid?> FindGuidUserByLogonId(string logonId);

        DtoUnassigned Handle(UndefineUserCommand command);

        DtoUnassigned Handle(SyncWithAdRecordCommand command);

        DtoUnassigned Handle(DefineVbecsUserCommand command);

        DtoUnassigned Handle(AssingUserWindowsMappingCommand command);

        DtoUnassigned Handle(AssignNewUserInitialsCommand command);

        DtoUnassigned Handle(ChangeUserDivisionalAccessCommand command);

        DtoUnassigned Handle(SyncUserWithVistADataCommand command);
    }
}
