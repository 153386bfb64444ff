using VBECS.Common2.Dto.VistALink;

namespace VBECS.Common2.ServiceContract
{
    /// <summary>
    /// Signs the client's user on to VistA. A refused sign-on throws VistALinkUnauthorizedAccess.
    /// </summary>
    public interface IVistAAuthenticationService
    {
        VistAServerInfoDto GetServerInfo();

        VistASignOnResultDto SignOn(string access, string verify);

        VistASignOnResultDto SignOnWithToken(string token);

        VistASignOnResultDto ChangeVerifyCode(string access, string currentVerify, string newVerify);
    }
}
