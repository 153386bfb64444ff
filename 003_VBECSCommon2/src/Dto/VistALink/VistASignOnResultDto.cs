namespace VBECS.Common2.Dto.VistALink
{
    /// <summary>
    /// A sign-on VistA accepted: the user and the token that re-authenticates him, or, when
    /// VerifyCodeExpired, neither (the verify code must be changed first).
    /// A refused sign-on is a VistALinkUnauthorizedAccess instead.
    /// </summary>
    public class VistASignOnResultDto
    {
        public VistASignOnResultDto(VistaUserDto user, string token, bool verifyCodeExpired)
        {
            User = user;
            Token = token;
            VerifyCodeExpired = verifyCodeExpired;
        }

        public VistaUserDto User { get; protected set; }
        public string Token { get; protected set; }
        public bool VerifyCodeExpired { get; protected set; }
    }
}
