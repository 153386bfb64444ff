using System;
using System.Runtime.Serialization;

namespace VBECS.Common2.Message
{
    /// <summary>
    /// Base of the commands sent to a service: the aggregate id and the row version the client read.
    /// An empty version means no concurrency check.
    /// </summary>
    [DataContract]
    public abstract class Command
    {
        protected Command(Guid id, byte[] expectedVersion)
        {
            Id = id;
            ExpectedVersion = expectedVersion;
        }

        [DataMember]
        public Guid Id { get; private set; }

        [DataMember]
        public byte[] ExpectedVersion { get; private set; }
    }
}
