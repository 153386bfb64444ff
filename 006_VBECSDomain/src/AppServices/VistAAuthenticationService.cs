using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.ServiceContract;
using VBECS.VistALinkRepository.Session;

namespace VBECS.Domain.AppServices
{
    /// <summary>
    /// Signs the client's user on to VistA; the session keeps the token for the later VistA calls.
    /// </summary>
    public class VistAAuthenticationService : IVistAAuthenticationService
    {
        private readonly VistALinkSession _session;

        public VistAAuthenticationService(VistALinkSession session)
        {
            _session = session;
        }

        public VistAServerInfoDto GetServerInfo() => _session.GetServerInfo();

        public VistASignOnResultDto SignOn(string access, string verify) => _session.SignOn(access, verify);

        public VistASignOnResultDto SignOnWithToken(string token) => _session.SignOn(token);

        public VistASignOnResultDto ChangeVerifyCode(string access, string currentVerify, string newVerify) =>
            _session.ChangeVerifyCode(access, currentVerify, newVerify);
    }
}
