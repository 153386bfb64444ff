/*
 * Data-contract command with no members of its own; the id and expected version are handed
 * unchanged to the base Command constructor.
 */
using System;
using System.Runtime.Serialization;
using VBECS.Common2.Message;

namespace VBECS.Common2.Dto.Divisions
{
    [DataContract]
    public class ReActivateDivisionCommand : Command
    {
        public ReActivateDivisionCommand(Guid id, byte[] expectedVersion) :
            base(id, expectedVersion)
        {
        }
    }
}
