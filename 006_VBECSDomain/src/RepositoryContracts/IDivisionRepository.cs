using System;
using System.Collections.Generic;
using VBECS.Common2.Dto.Divisions;
using VBECS.Domain.Entities.Divisions;
using VBECS.RepositoryDomain.Entities;

namespace VBECS.Domain.RepositoryContracts
{
    public interface IDivisionRepository
    {
        IEnumerable<VbecsDivision> FindVbecsDivisions();
        VbecsDivision SingleOrDefault(Guid id);
        VbecsDivision Single(Guid id);
        IEnumerable<MappedDivision> FindMappedDivisions(string divisionCode);
        IEnumerable<MappedDivision> FindMappedDivisions();
        IEnumerable<NationalFacility> FindFacilities();
        IEnumerable<TimeZoneDto> FindTimeZones();
        /// <summary>Saves facility, time zone, daylight saving and status; a non-empty expectedVersion must match.</summary>
        void Update(VbecsDivision division, byte[] expectedVersion);
        /// <summary>Maps the orders of the division with divisionCode to the VBECS division with mappedTo.</summary>
        void MapDivision(string divisionCode, string mappedTo);
    }
}
