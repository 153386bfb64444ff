/*
 * Wraps a FacilityDto as a named field and exposes its registration numbers, facility flags,
 * address and name as read-only pass-through properties that views can bind to directly.
 */
using VBECS.ClientDomain.Models;
using VBECS.Common2.Dto.Divisions;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    public class FacilityField : StringField<FacilityDto>
    {
        public FacilityField(string name, FacilityDto data) : base(name, data)
        {
        }

        public string FdaRegNumber => Data.FdaRegNumber;

        public string IccbbaRegNo => Data.IccbbaRegNo;

        public bool TestingFacility => Data.TestingFacility;

        public bool ActiveFacility => Data.ActiveFacility;

        public bool CollectionFacility => Data.CollectionFacility;

        public VBECS.Common2.Dto.Divisions.Address FacilityAddress => Data.FacilityAddress;

        /// <summary>
        /// Reads the DTO's own Name, which is separate from the name passed to the constructor.
        /// </summary>
        public string FacilityName => Data.Name;
    }
}
