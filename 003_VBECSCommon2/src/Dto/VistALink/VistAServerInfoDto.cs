namespace VBECS.Common2.Dto.VistALink
{
    /// <summary>
    /// The VistA server signed on to, and the intro text it shows before sign-on.
    /// </summary>
    public class VistAServerInfoDto
    {
        public VistAServerInfoDto(string serverName, string introMessage)
        {
            ServerName = serverName;
            IntroMessage = introMessage;
        }

        public string ServerName { get; protected set; }
        public string IntroMessage { get; protected set; }
    }
}
