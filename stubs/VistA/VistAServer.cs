// Stands in for the VistA server and its VistALink connection (not to be had here): answers
// sign-on, users and divisions from its data file (vista.xml), keeping code changes in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.Exceptions;
using VBECS.VistALinkRepository;

namespace VistA
{
    public class VistAServer : IVistALinkConnection
    {
        private readonly XElement _data;
        private readonly Dictionary<string, XElement> _tokens = new Dictionary<string, XElement>();
        private readonly object _lock = new object();

        public VistAServer(string dataFile)
        {
            _data = XElement.Load(dataFile);
        }

        public VistAServerInfoDto GetServerInfo() =>
            new VistAServerInfoDto((string)_data.Attribute("server"), (string)_data.Attribute("intro"));

        public VistASignOnResultDto SignOn(string access, string verify)
        {
            lock (_lock)
            {
                var user = find_user(access, verify);
                return (bool)user.Attribute("verifyExpired")
                    ? new VistASignOnResultDto(null, null, true)
                    : signed_on(user);
            }
        }

        public VistASignOnResultDto SignOn(string token)
        {
            lock (_lock)
                return signed_on(user_of(token));
        }

        public VistASignOnResultDto ChangeVerifyCode(string access, string currentVerify, string newVerify)
        {
            lock (_lock)
            {
                var user = find_user(access, currentVerify);
                if (newVerify == currentVerify)
                    throw new VistALinkUnauthorizedAccess("The new verify code must differ from the current one.");
                user.SetAttributeValue("verify", newVerify);
                user.SetAttributeValue("verifyExpired", false);
                return signed_on(user);
            }
        }

        public IEnumerable<VistaUserDto> GetUsers(string token)
        {
            lock (_lock)
            {
                user_of(token);
                return _data.Elements("user").Select(to_dto).ToList();
            }
        }

        public IEnumerable<VistaDivisionDto> GetDivisions(string token)
        {
            lock (_lock)
            {
                user_of(token);
                return _data.Elements("division")
                    .Select(d => new VistaDivisionDto((string)d.Attribute("code"), (string)d.Attribute("name"))).ToList();
            }
        }

        private XElement find_user(string access, string verify) =>
            _data.Elements("user").FirstOrDefault(u => (string)u.Attribute("access") == access && (string)u.Attribute("verify") == verify)
            ?? throw new VistALinkUnauthorizedAccess("Not a valid ACCESS CODE/VERIFY CODE pair.");

        private XElement user_of(string token) =>
            token != null && _tokens.TryGetValue(token, out var user)
                ? user
                : throw new VistALinkUnauthorizedAccess("Not signed on to VistA.");

        private VistASignOnResultDto signed_on(XElement user)
        {
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = user;
            return new VistASignOnResultDto(to_dto(user), token, false);
        }

        private static VistaUserDto to_dto(XElement user) =>
            new VistaUserDto((string)user.Attribute("duz"), (string)user.Attribute("name"), (string)user.Attribute("initials"),
                ((string)user.Attribute("divisions")).Split(',').ToList());
    }
}
