/*
 * Data-contract command carrying a new user email; the id and expected version go to the Command
 * base constructor.
 */
using System;
using System.Runtime.Serialization;
using VBECS.Common2.Message;

namespace VBECS.Common2.Dto.User
{
    [DataContract]
    public class AssignNewUserEmailCommand : Command
    {
        public AssignNewUserEmailCommand(Guid id, byte[] expectedVersion, string newUserEmail) : base(id, expectedVersion)
        {
            NewUserEmail = newUserEmail;
        }

        /// <summary>
        /// The private setter means only the constructor or data-contract deserialization assigns
        /// this value.
        /// </summary>
        [DataMember]
        public string NewUserEmail { get; private set; }
    }
}
