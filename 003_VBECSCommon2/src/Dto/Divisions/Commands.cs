/*
 * Data contract commands that each change one setting of a division. Each passes the division id
 * and the expected version to the base Command and adds only the new value it sets. Every value is
 * stored as passed, with no checks here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VBECS.Common2.Message;

namespace VBECS.Common2.Dto.Divisions
{
    /// <summary>
    /// DataContract is not inherited by derived classes, so each command class carries it, and only
    /// members marked DataMember are serialized.
    /// </summary>
    [DataContract]
    public class ChangeDivisionFacilityCommand : Command
    {
        public ChangeDivisionFacilityCommand(Guid id, byte[] expectedVersion, Guid facilityId) : base(id, expectedVersion)
        {
            FacilityId = facilityId;
        }

        [DataMember] public Guid FacilityId { get; private set; }
    }

    [DataContract]
    public class ChangeDivisionTimeZoneCommand : Command
    {
        /// <summary>
        /// The time zone is a single char, the same type as TimeZoneDto.Id and
        /// VbecsDivisionDto.TimeZoneId.
        /// </summary>
        public ChangeDivisionTimeZoneCommand(Guid id, byte[] expectedVersion, char timeZoneId, bool observeDst) : base(id, expectedVersion)
        {
            TimeZoneId = timeZoneId;
            // ObserveDst is set together with the zone, so both change in one command.
            ObserveDst = observeDst;
        }

        [DataMember] public char TimeZoneId { get; private set; }
        [DataMember] public bool ObserveDst { get; private set; }
    }

    /// <summary>
    /// Maps the division's orders to the parent VBECS division.
    /// </summary>
    [DataContract]
    public class ChangeParentDivisionCommand : Command
    {
        public ChangeParentDivisionCommand(Guid id, byte[] expectedVersion, Guid parentDivisionId) : base(id, expectedVersion)
        {
            ParentDivisionId = parentDivisionId;
        }

        [DataMember] public Guid ParentDivisionId { get; private set; }
    }

    /// <summary>
    /// Maps the orders of the VistA divisions with these codes to the division.
    /// </summary>
    [DataContract]
    public class MapDivisionsCommand : Command
    {
        public MapDivisionsCommand(Guid id, byte[] expectedVersion, IList<string> divisionCodes) : base(id, expectedVersion)
        {
            // The list is kept by reference, and a null or empty list is not rejected here.
            DivisionCodes = divisionCodes;
        }

        [DataMember] public IList<string> DivisionCodes { get; private set; }
    }
}
