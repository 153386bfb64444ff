using System.Collections.Generic;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.ServiceContract;
using VBECS.VistALinkRepository.Session;

namespace VBECS.Domain.AppServices
{
    /// <summary>
    /// VistA users and divisions, read in the VistA session of the signed-on user.
    /// </summary>
    public class VistALinkService : IVistALinkService
    {
        private readonly VistALinkSession _session;

        public VistALinkService(VistALinkSession session)
        {
            _session = session;
        }

        public IEnumerable<VistaUserDto> GetUsers() => _session.GetUsers();

        public IEnumerable<VistaDivisionDto> GetDivisions() => _session.GetDivisions();
    }
}
