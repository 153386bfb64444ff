/*
 * Data-contract command with no fields of its own; the id and expected version go straight to the
 * Command base constructor.
 */
using System;
using System.Runtime.Serialization;
using VBECS.Common2.Message;

namespace VBECS.Common2.Dto.User
{
    [DataContract]
    public class DeActivateUserCommand : Command
    {
        public DeActivateUserCommand(Guid id, byte[] expectedVersion) : base(id, expectedVersion)
        {
        }
    }
}
