using System.Collections.Generic;
using VBECS.Common2.Dto.VistALink;

namespace VBECS.Common2.ServiceContract
{
    /// <summary>
    /// VistA data read under the signed-on VistA user.
    /// </summary>
    public interface IVistALinkService
    {
        IEnumerable<VistaUserDto> GetUsers();

        IEnumerable<VistaDivisionDto> GetDivisions();
    }
}
