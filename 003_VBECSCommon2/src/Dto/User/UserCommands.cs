/*
 * Defines the serializable commands that the IUsersService.Handle overloads take to change a user:
 * define, undefine, Windows mapping, initials, divisional roles, and refresh from a directory
 * record or from VistA data. Each one passes the user Guid and expected row version to the Command
 * base and carries only its new values. AssingUserWindowsMappingCommand takes the version last,
 * unlike the others, so positional calls must follow each constructor's own order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VBECS.Common2.Dto.ClientContext;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.Message;

namespace VBECS.Common2.Dto.User
{
    /// <summary>
    /// Removes all VBECS access of the user; the record stays so its Guid can be reused.
    /// </summary>
    [DataContract]
    public class UndefineUserCommand : Command
    {
        /// <summary>
        /// Carries no payload: the id and version alone identify the user.
        /// </summary>
        public UndefineUserCommand(Guid id, byte[] expectedVersion) : base(id, expectedVersion) { }
    }

    [DataContract]
    public class SyncWithAdRecordCommand : Command
    {
        /// <summary>
        /// Email and Name are the values to copy onto the user record; nothing here checks them.
        /// </summary>
        public SyncWithAdRecordCommand(Guid id, byte[] expectedVersion, string email, string name) : base(id, expectedVersion)
        {
            Email = email;
            Name = name;
        }

        [DataMember] public string Email { get; private set; }
        [DataMember] public string Name { get; private set; }
    }

    [DataContract]
    public class DefineVbecsUserCommand : Command
    {
        /// <summary>
        /// Pairs a PrincipalDto for the Windows login with a VistaUserDto for the VistA identity.
        /// Email and initials are given separately rather than read from VistaUserDto.Initials.
        /// </summary>
        public DefineVbecsUserCommand(Guid id, byte[] expectedVersion, PrincipalDto windowsUser, VistaUserDto vistaUser, string email, string initials) : base(id, expectedVersion)
        {
            WindowsUser = windowsUser;
            VistaUser = vistaUser;
            Email = email;
            Initials = initials;
        }

        [DataMember] public PrincipalDto WindowsUser { get; private set; }
        [DataMember] public VistaUserDto VistaUser { get; private set; }
        [DataMember] public string Email { get; private set; }
        [DataMember] public string Initials { get; private set; }
    }

    [DataContract]
    public class AssingUserWindowsMappingCommand : Command
    {
        public AssingUserWindowsMappingCommand(Guid id, string logonName, string userName, string email, byte[] expectedVersion) : base(id, expectedVersion)
        {
            LogonName = logonName;
            UserName = userName;
            Email = email;
        }

        [DataMember] public string LogonName { get; private set; }
        [DataMember] public string UserName { get; private set; }
        [DataMember] public string Email { get; private set; }
    }

    [DataContract]
    public class AssignNewUserInitialsCommand : Command
    {
        public AssignNewUserInitialsCommand(Guid id, byte[] expectedVersion, string newUserInitials) : base(id, expectedVersion)
        {
            NewUserInitials = newUserInitials;
        }

        [DataMember] public string NewUserInitials { get; private set; }
    }

    /// <summary>
    /// Only the changed rows; a None role removes the access to that division.
    /// </summary>
    [DataContract]
    public class ChangeUserDivisionalAccessCommand : Command
    {
        /// <summary>
        /// Example: to drop one division and make another Supervisor, the list holds two rows, one
        /// with RoleId None and one with Supervisor. Unchanged divisions are left out.
        /// </summary>
        public ChangeUserDivisionalAccessCommand(Guid id, byte[] expectedVersion, IList<UserDivisionRole> divisionRoles) : base(id, expectedVersion)
        {
            DivisionRoles = divisionRoles;
        }

        [DataMember] public IList<UserDivisionRole> DivisionRoles { get; private set; }
    }

    [DataContract]
    public class SyncUserWithVistADataCommand : Command
    {
        /// <summary>
        /// Duz, VistaName and DivisionCodes mirror VistaUserDto's Duz, Name and DivisionCodes, so
        /// the command can be filled straight from one.
        /// </summary>
        public SyncUserWithVistADataCommand(Guid id, byte[] expectedVersion, string duz, string vistaName, IEnumerable<string> divisionCodes) : base(id, expectedVersion)
        {
            Duz = duz;
            VistaName = vistaName;
            DivisionCodes = divisionCodes;
        }

        [DataMember] public string Duz { get; private set; }
        [DataMember] public string VistaName { get; private set; }
        [DataMember] public IEnumerable<string> DivisionCodes { get; private set; }
    }
}
