/*
 * Meets the division repository contract by forwarding each call to the static VbecsDivision and
 * DivisionSettings helpers, so it holds no state and any instance behaves the same. Reads of
 * divisions and their mappings go to VbecsDivision. Facilities, time zones, settings updates and
 * new mappings go to DivisionSettings.
 */
using System;
using System.Collections.Generic;
using VBECS.Common2.Dto.Divisions;
using VBECS.Domain.Entities.Divisions;
using VBECS.Domain.RepositoryContracts;
using VBECS.RepositoryDomain.Entities;

namespace VBECS.LegacyRepository
{
    /// <summary>
    /// The divisions of the VBECS database, read through the legacy stored procedures.
    /// </summary>
    public class DivisionRepository : IDivisionRepository
    {
        public IEnumerable<VbecsDivision> FindVbecsDivisions() => Entity.VbecsDivision.FindVbecsDivisions();

        public VbecsDivision SingleOrDefault(Guid id) => Entity.VbecsDivision.SingleOrDefault(id);

        public VbecsDivision Single(Guid id) => Entity.VbecsDivision.Single(id);

        public IEnumerable<MappedDivision> FindMappedDivisions(string divisionCode) => Entity.VbecsDivision.FindMappedDivisions(divisionCode);

        public IEnumerable<MappedDivision> FindMappedDivisions() => Entity.VbecsDivision.FindMappedDivisions();

        public IEnumerable<NationalFacility> FindFacilities() => Entity.DivisionSettings.FindFacilities();

        public IEnumerable<TimeZoneDto> FindTimeZones() => Entity.DivisionSettings.FindTimeZones();

        /// <summary>
        /// The version check is done by DivisionSettings.Update and the stored procedure it runs,
        /// not here.
        /// </summary>
        public void Update(VbecsDivision division, byte[] expectedVersion) => Entity.DivisionSettings.Update(division, expectedVersion);

        public void MapDivision(string divisionCode, string mappedTo) => Entity.DivisionSettings.MapDivision(divisionCode, mappedTo);
    }
}
