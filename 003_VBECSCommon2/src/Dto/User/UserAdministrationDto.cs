/*
 * Holds the user data that IUsersService returns for the administration list and the detail page,
 * plus the role ids they use. A list row joins a VistA user, matched by DUZ, with the optional
 * VBECS record in AdminUserAttributes. AdminUserAttributes supplies the Id and RowVersion that a
 * user command needs. UserEditDto's UserDivisionRole rows are the same type that
 * ChangeUserDivisionalAccessCommand sends back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VBECS.Common2.Dto.User
{
    /// <summary>
    /// A user row of the administration list: VistAUserName is null when no VistA user has the
    /// DUZ, UserAttributes is null when the VistA user is not defined in VBECS.
    /// </summary>
    [DataContract]
    public class UserAdministrationDto
    {
        public UserAdministrationDto(string vistAUserName, string duz, AdminUserAttributes userAttributes)
        {
            VistAUserName = vistAUserName;
            Duz = duz;
            UserAttributes = userAttributes;
        }

        [DataMember] public string VistAUserName { get; private set; }
        [DataMember] public string Duz { get; private set; }
        [DataMember] public AdminUserAttributes UserAttributes { get; private set; }

        /// <summary>
        /// Returns null instead of throwing when UserAttributes is absent. It has no DataMember and
        /// no setter, so it is not serialized; the receiver derives it again from UserAttributes.
        /// </summary>
        public string Initials => UserAttributes?.Initials;
    }

    [DataContract]
    public class AdminUserAttributes
    {
        public AdminUserAttributes(Guid id, string userNTLoginID, string name, string initials, bool isActive, string email, string vistAUserNameOffline, byte[] rowVersion)
        {
            Id = id;
            UserNTLoginID = userNTLoginID;
            Name = name;
            Initials = initials;
            IsActive = isActive;
            Email = email;
            VistAUserNameOffline = vistAUserNameOffline;
            RowVersion = rowVersion;
        }

        [DataMember] public Guid Id { get; private set; }
        [DataMember] public string UserNTLoginID { get; private set; }
        [DataMember] public string Name { get; private set; }
        [DataMember] public string Initials { get; private set; }
        [DataMember] public bool IsActive { get; private set; }
        [DataMember] public string Email { get; private set; }
        [DataMember] public string VistAUserNameOffline { get; private set; }
        /// <summary>
        /// Kept by reference; a command built for this user passes it as expectedVersion.
        /// </summary>
        [DataMember] public byte[] RowVersion { get; private set; }
    }

    /// <summary>
    /// A defined user for the detail page, with one role per VistA division of the user.
    /// </summary>
    [DataContract]
    public class UserEditDto
    {
        /// <summary>
        /// DivisionRoles keeps the given sequence without materializing it, so a lazy query passed
        /// in is enumerated again on each read and by the serializer.
        /// </summary>
        public UserEditDto(Guid id, string userNTLoginID, string initials, IEnumerable<UserDivisionRole> divisionRoles)
        {
            Id = id;
            UserNTLoginID = userNTLoginID;
            Initials = initials;
            DivisionRoles = divisionRoles;
        }

        [DataMember] public Guid Id { get; private set; }
        [DataMember] public string UserNTLoginID { get; private set; }
        [DataMember] public string Initials { get; private set; }
        [DataMember] public IEnumerable<UserDivisionRole> DivisionRoles { get; private set; }
    }

    [DataContract]
    public class UserDivisionRole
    {
        /// <summary>
        /// DivisionId is nullable, so a row can carry only DivisionCode and DivisionName with no
        /// Guid; code that matches rows should not rely on the Guid alone.
        /// </summary>
        public UserDivisionRole(UserRoleTypeEnum roleId, Guid? divisionId, string divisionCode, string divisionName)
        {
            RoleId = roleId;
            DivisionId = divisionId;
            DivisionCode = divisionCode;
            DivisionName = divisionName;
        }

        [DataMember] public UserRoleTypeEnum RoleId { get; private set; }
        [DataMember] public Guid? DivisionId { get; private set; }
        [DataMember] public string DivisionCode { get; private set; }
        [DataMember] public string DivisionName { get; private set; }
    }

    [DataContract]
    public class UserRoleDto
    {
        /// <summary>
        /// SortOrder is separate from the numeric Id, so ordering by one need not match ordering by
        /// the other.
        /// </summary>
        public UserRoleDto(UserRoleTypeEnum id, string name, int sortOrder)
        {
            Id = id;
            Name = name;
            SortOrder = sortOrder;
        }

        [DataMember] public UserRoleTypeEnum Id { get; private set; }
        [DataMember] public string Name { get; private set; }
        [DataMember] public int SortOrder { get; private set; }
    }

    /// <summary>
    /// Role ids as stored in the database (UserRole.UserRoleId).
    /// </summary>
    public enum UserRoleTypeEnum
    {
        /// <summary>
        /// None is 0, so a default or unset RoleId reads as None, which
        /// ChangeUserDivisionalAccessCommand takes as removing access. Renumbering any member would
        /// break the match with stored ids.
        /// </summary>
        None = 0,
        Tech = 1,
        EnhancedTechnologist = 2,
        LeadTechnologist = 3,
        Supervisor = 4,
        EnhancedSupervisor = 5,
        Admin = 6
    }
}
