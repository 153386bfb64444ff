/*
 * Builds the user administration views from the VBECS users in the repository and the VistA users
 * passed in, and applies user commands. Reads match VistA and VBECS users by DUZ and match
 * division roles by division code. Most commands are single repository calls that pass the
 * command's expected version. Defining a user and assigning new initials first raise
 * UsersInitialsChangedEvent and write only after every handler returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VBECS.Common2.Dto.ClientContext;
using VBECS.Common2.Dto.User;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Domain.Events;
using VBECS.Domain.RepositoryContracts;

namespace VBECS.Domain.AppServices
{
    /// <summary>
    /// VBECS users administration. The VistA and Windows users are read by the client and passed in.
    /// </summary>
    public class UsersService : IUsersService
    {
        private readonly IVbecsUserAdministrationRepository _repository;
        private readonly DomainEvents _domainEvents;

        public UsersService(IVbecsUserAdministrationRepository repository, DomainEvents domainEvents)
        {
            _repository = repository;
            _domainEvents = domainEvents;
        }

        public IEnumerable<UserRoleDto> GetUsersRoles() => _repository.GetUsersRoles();

        /// <summary>
        /// One row per VistA user (with its defined VBECS user, if any), then one per defined VBECS
        /// user whose DUZ no VistA user has (VistAUserName null).
        /// </summary>
        public IEnumerable<UserAdministrationDto> GetUsersForAdministration(IList<VistaUserDto> vistaUsers, IList<PrincipalDto> windowsUsers)
        {
            var vbecsUsers = _repository.GetUsersForAdministration(null).ToList();
            // Example: VistA DUZs 1 and 2 with VBECS DUZs 2 and 3 give rows 1 (no VBECS
            // attributes), 2 (with the attributes of VBECS user 2), then VBECS user 3 as it
            // stands.
            return vistaUsers.Select(v => new UserAdministrationDto(v.Name, v.Duz, vbecsUsers.FirstOrDefault(u => u.Duz == v.Duz)?.UserAttributes))
                .Concat(vbecsUsers.Where(u => vistaUsers.All(v => v.Duz != u.Duz))).ToList();
        }

        /// <summary>
        /// One role per VistA division of the user, None where he has no access.
        /// </summary>
        public UserEditDto GetUserForAdministration(Guid id, VistaUserDto vistaUser)
        {
            // An unknown id throws NotFound before the roles are read.
            var user = _repository.GetUser(id) ?? throw new BusinessException(BusinessExceptionEnum.NotFound, $"No VBECS user was found by provided Guid [{id}]");
            var roles = _repository.GetDivisionRoles(id);
            // Division codes come from the VistA user, not from the stored roles, so a stored role
            // for a division the VistA user lacks is left out. Example: codes A and B with a
            // stored role only for "a" give that role for A and None for B.
            return new UserEditDto(id, user.UserNTLoginID, user.Initials, vistaUser.DivisionCodes.Select(code =>
                new UserDivisionRole(roles.FirstOrDefault(r => string.Equals(r.DivisionCode, code, StringComparison.OrdinalIgnoreCase))?.RoleId ?? UserRoleTypeEnum.None, null, code, null)).ToList());
        }

        public DtoGeneric<Guid?> FindGuidUserByLogonId(string logonId) => new DtoGeneric<Guid?>(_repository.FindGuidUserByLogonId(logonId));

        public DtoUnassigned Handle(UndefineUserCommand command)
        {
            _repository.Undefine(command.Id, command.ExpectedVersion);
            return new DtoUnassigned();
        }

        public DtoUnassigned Handle(SyncWithAdRecordCommand command)
        {
            // The named arguments change only the name and the email; the other fields are left as
            // they are.
            _repository.Update(command.Id, command.ExpectedVersion, name: command.Name, email: command.Email);
            return new DtoUnassigned();
        }

        public DtoUnassigned Handle(DefineVbecsUserCommand command)
        {
            // Raised before Define, so a handler that throws stops the user from being defined.
            _domainEvents.Raise(new UsersInitialsChangedEvent(command.Id, command.Initials));
            // The full name is the given name and second name joined by one space, e.g. "Ann" and
            // "Lee" give "Ann Lee".
            _repository.Define(command.Id, command.WindowsUser.LogonName, command.WindowsUser.GivenName + " " + command.WindowsUser.SecondName,
                command.Initials, command.Email, command.VistaUser.Duz, command.VistaUser.Name);
            return new DtoUnassigned();
        }

        public DtoUnassigned Handle(AssingUserWindowsMappingCommand command)
        {
            _repository.Update(command.Id, command.ExpectedVersion, command.LogonName, command.UserName, email: command.Email);
            return new DtoUnassigned();
        }

        public DtoUnassigned Handle(AssignNewUserInitialsCommand command)
        {
            // The same event and order as in defining a user: the initials are saved only after
            // every handler has returned.
            _domainEvents.Raise(new UsersInitialsChangedEvent(command.Id, command.NewUserInitials));
            _repository.Update(command.Id, command.ExpectedVersion, initials: command.NewUserInitials);
            return new DtoUnassigned();
        }

        public DtoUnassigned Handle(ChangeUserDivisionalAccessCommand command)
        {
            // One SetDivisionRole call per role, with no version check.
            foreach (var role in command.DivisionRoles)
                _repository.SetDivisionRole(command.Id, role.DivisionCode, role.RoleId);
            return new DtoUnassigned();
        }

        public DtoUnassigned Handle(SyncUserWithVistADataCommand command)
        {
            // The DUZ, VistA name and division codes are written in one Update under the expected
            // version.
            _repository.Update(command.Id, command.ExpectedVersion, duz: command.Duz, vistAUserName: command.VistaName, divisionCodes: command.DivisionCodes);
            return new DtoUnassigned();
        }
    }
}
