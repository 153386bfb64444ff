using System;
using System.Runtime.Serialization;
using VBECS.Common2.Message;

namespace VBECS.Common2.Dto.Divisions
{
    [DataContract]
    public class FacilityDto : DtoBase
    {
        public FacilityDto(Guid id, string name, string fdaRegNumber, string iccbbaRegNo, bool testingFacility,
            bool activeFacility, bool collectionFacility, Address facilityAddress)
        {
            Id = id;
            Name = name;
            FdaRegNumber = fdaRegNumber;
            IccbbaRegNo = iccbbaRegNo;
            TestingFacility = testingFacility;
            ActiveFacility = activeFacility;
            CollectionFacility = collectionFacility;
            FacilityAddress = facilityAddress;
        }

        [DataMember] public Guid Id { get; private set; }
        [DataMember] public string Name { get; private set; }
        [DataMember] public string FdaRegNumber { get; private set; }
        [DataMember] public string IccbbaRegNo { get; private set; }
        [DataMember] public bool TestingFacility { get; private set; }
        [DataMember] public bool ActiveFacility { get; private set; }
        [DataMember] public bool CollectionFacility { get; private set; }
        [DataMember] public Address FacilityAddress { get; private set; }
    }

    [DataContract]
    public class TimeZoneDto : DtoBase
    {
        public TimeZoneDto(char id, string name)
        {
            Id = id;
            Name = name;
        }

        [DataMember] public char Id { get; private set; }
        [DataMember] public string Name { get; private set; }
    }

    /// <summary>
    /// A division as VistA names it, with what VBECS knows of it; DivisionAtributes is null for a
    /// division VBECS does not know.
    /// </summary>
    [DataContract]
    public class AdminDivisionDto : DtoBase
    {
        public AdminDivisionDto(string divisionCode, string divisionName, AdminDivisionAttributes divisionAtributes)
        {
            DivisionCode = divisionCode;
            DivisionName = divisionName;
            DivisionAtributes = divisionAtributes;
        }

        [DataMember] public string DivisionCode { get; private set; }
        [DataMember] public string DivisionName { get; private set; }
        [DataMember] public AdminDivisionAttributes DivisionAtributes { get; private set; }
    }

    /// <summary>
    /// MappedTo: the VBECS division whose orders this division's orders are mapped to.
    /// VbecsDivisionFields: the VBECS division of this code, null for a VistA division only mapped.
    /// </summary>
    [DataContract]
    public class AdminDivisionAttributes
    {
        public AdminDivisionAttributes(Guid? mappedTo, VbecsDivisionDto vbecsDivisionFields)
        {
            MappedTo = mappedTo;
            VbecsDivisionFields = vbecsDivisionFields;
        }

        [DataMember] public Guid? MappedTo { get; private set; }
        [DataMember] public VbecsDivisionDto VbecsDivisionFields { get; private set; }
    }

    /// <summary>
    /// The VBECS division's settings the configuration page edits; Version is the row version the
    /// change commands send back.
    /// </summary>
    [DataContract]
    public class VbecsDivisionDto
    {
        public VbecsDivisionDto(Guid id, bool isActive, Guid nationalFacilityId, char timeZoneId, bool observeDst, byte[] version)
        {
            Id = id;
            IsActive = isActive;
            NationalFacilityId = nationalFacilityId;
            TimeZoneId = timeZoneId;
            ObserveDst = observeDst;
            Version = version;
        }

        [DataMember] public Guid Id { get; private set; }
        [DataMember] public bool IsActive { get; private set; }
        [DataMember] public Guid NationalFacilityId { get; private set; }
        [DataMember] public char TimeZoneId { get; private set; }
        [DataMember] public bool ObserveDst { get; private set; }
        [DataMember] public byte[] Version { get; private set; }
    }
}
