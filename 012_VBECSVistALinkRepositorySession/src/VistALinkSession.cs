/*
 * Wraps a VistA connection and keeps the token from the last sign-on that returned a user, so the
 * user and division lookups need no token argument. Password sign-on, token sign-on and
 * verify-code change each pass their result through keep_token. Server info is fetched without a
 * token.
 */
using System.Collections.Generic;
using VBECS.Common2.Dto.VistALink;

namespace VBECS.VistALinkRepository.Session
{
    /// <summary>
    /// The VistA session of the signed-on user: keeps the token of the last accepted sign-on and
    /// re-authenticates each VistA call with it.
    /// </summary>
    public class VistALinkSession
    {
        private readonly IVistALinkConnection _connection;
        private readonly VistATokenTracker _tokenTracker = new VistATokenTracker();

        public VistALinkSession(IVistALinkConnection connection)
        {
            _connection = connection;
        }

        public VistAServerInfoDto GetServerInfo() => _connection.GetServerInfo();

        public VistASignOnResultDto SignOn(string access, string verify) => keep_token(_connection.SignOn(access, verify));

        public VistASignOnResultDto SignOn(string token) => keep_token(_connection.SignOn(token));

        public VistASignOnResultDto ChangeVerifyCode(string access, string currentVerify, string newVerify) =>
            keep_token(_connection.ChangeVerifyCode(access, currentVerify, newVerify));

        /// <summary>
        /// The user and division lookups send whatever token the tracker currently holds.
        /// </summary>
        public IEnumerable<VistaUserDto> GetUsers() => _connection.GetUsers(_tokenTracker.Token);

        public IEnumerable<VistaDivisionDto> GetDivisions() => _connection.GetDivisions(_tokenTracker.Token);

        private VistASignOnResultDto keep_token(VistASignOnResultDto result)
        {
            // A result without a user leaves the previous token in place, so a refused retry does
            // not drop an earlier accepted session.
            if (result.User != null)
                _tokenTracker.SetNewToken(result.Token);
            return result;
        }
    }
}
