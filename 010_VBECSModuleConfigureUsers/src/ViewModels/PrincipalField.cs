/*
 * A StringField over a PrincipalDto that lists the account by its name and passes four of the
 * DTO's values through as read-only properties, which are read on each access.
 */
using VBECS.ClientDomain.Models;
using VBECS.Common2.Dto.ClientContext;

namespace VBECS.Module.ConfigureUsers.ViewModels
{
    /// <summary>
    /// A Windows account shown by its name.
    /// </summary>
    public class PrincipalField : StringField<PrincipalDto>
    {
        public PrincipalField(string name, PrincipalDto data) : base(name, data)
        {
        }

        public string LogonName => Data.LogonName;

        public string SecondName => Data.SecondName;

        public string GivenName => Data.GivenName;

        public string Email => Data.Email;
    }
}
