/*
 * Holds one token string: SetNewToken replaces it and Token reads it back.
 */
namespace VBECS.VistALinkRepository.Session
{
  internal class VistATokenTracker
    {
        /// <summary>
        /// Null until SetNewToken is first called.
        /// </summary>
        private string _token;

        public string Token
        {
            get { return _token; }
        }

        public void SetNewToken(string token)
        {
            _token = token;
        }
    }
}
