namespace VBECS.Contract.Interfaces
{
    /// <summary>
    /// Keeps the VistA user's identity when his SSO token expires.
    /// </summary>
    public interface IVistAUserIdentityManager
    {
        void TokenExpired(SSOAuthenticationToken token);
    }

    /// <summary>
    /// An SSO (PIV) token the VistA sign-on was made with; on expiry its manager is told.
    /// </summary>
    public class SSOAuthenticationToken
    {
        private readonly IVistAUserIdentityManager _manager;

        public SSOAuthenticationToken(string token, IVistAUserIdentityManager manager)
        {
            Token = token;
            _manager = manager;
        }

        public string Token { get; }

        protected virtual void on_expired()
        {
            _manager.TokenExpired(this);
        }
    }
}
