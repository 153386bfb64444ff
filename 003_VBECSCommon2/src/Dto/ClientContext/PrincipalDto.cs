/*
 * Data contract for a Windows account with its roles, names, e-mail address and description, which
 * the data contract serializer fills through the DataMember properties.
 */
using System.Runtime.Serialization;

namespace VBECS.Common2.Dto.ClientContext
{
    public enum UserRoles
    {
        /// <summary>
        /// None is the enum's zero, default value.
        /// </summary>
        None,
        Pathologist
    }

    /// <summary>
    /// A Windows account of the users group; LogonName is "DOMAIN\account".
    /// </summary>
    [DataContract]
    public class PrincipalDto
    {
        /// <summary>
        /// The roles array is stored by reference as given, so null or empty is kept as is.
        /// </summary>
        public PrincipalDto(string name, UserRoles[] roles, string logonName, string secondName, string givenName, string email, string description)
        {
            Name = name;
            Roles = roles;
            LogonName = logonName;
            SecondName = secondName;
            GivenName = givenName;
            Email = email;
            Description = description;
        }

        /// <summary>
        /// DataMember works on private setters, so the serializer can fill these while other code
        /// can set them only through the constructor.
        /// </summary>
        [DataMember] public string Name { get; private set; }
        [DataMember] public UserRoles[] Roles { get; private set; }
        [DataMember] public string LogonName { get; private set; }
        [DataMember] public string SecondName { get; private set; }
        [DataMember] public string GivenName { get; private set; }
        [DataMember] public string Email { get; private set; }
        [DataMember] public string Description { get; private set; }
    }
}
