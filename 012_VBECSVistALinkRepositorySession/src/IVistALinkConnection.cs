using System.Collections.Generic;
using VBECS.Common2.Dto.VistALink;

namespace VBECS.VistALinkRepository
{
    /// <summary>
    /// The VistA server as reached over VistALink. Sign-on with access/verify or with a token; a
    /// refused sign-on and a call with an unknown token throw VistALinkUnauthorizedAccess.
    /// </summary>
    public interface IVistALinkConnection
    {
        VistAServerInfoDto GetServerInfo();

        VistASignOnResultDto SignOn(string access, string verify);

        VistASignOnResultDto SignOn(string token);

        VistASignOnResultDto ChangeVerifyCode(string access, string currentVerify, string newVerify);

        IEnumerable<VistaUserDto> GetUsers(string token);

        IEnumerable<VistaDivisionDto> GetDivisions(string token);
    }
}
