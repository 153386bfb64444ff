/*
 * Data-contract command that adds no members; its target id and expected version go unchanged to
 * the base Command constructor.
 */
using System;
using System.Runtime.Serialization;
using VBECS.Common2.Message;

namespace VBECS.Common2.Dto.Divisions
{
    [DataContract]
    public class DeActivateDivisionCommand : Command
    {
        public DeActivateDivisionCommand(Guid id, byte[] expectedVersion) :
            base(id, expectedVersion)
        {
        }
    }
}
