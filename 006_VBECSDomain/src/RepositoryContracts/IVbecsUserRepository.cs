using System.Collections.Generic;
using VBECS.Common2.Dto.User;

namespace VBECS.Domain.RepositoryContracts
{
    public interface IVbecsUserRepository
    {
        /// <summary>
        /// The VBECS users with the given DUZs; null gives every VBECS user.
        /// </summary>
        IEnumerable<UserAdministrationDto> GetUsersForAdministration(IList<string> duzs);
    }
}
