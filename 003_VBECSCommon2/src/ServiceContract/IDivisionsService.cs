using System;
using System.Collections.Generic;
using VBECS.Common2.Dto.Divisions;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.Message;

namespace VBECS.Common2.ServiceContract
{
    /// <summary>
    /// The VBECS divisions and their mappings: read and change.
    /// </summary>
    public interface IDivisionsService
    {
        /// <summary>
        /// Each VistA division, then each VBECS division VistA does not name, once each.
        /// </summary>
        IEnumerable<AdminDivisionDto> GetDivisionsForAdmin(IList<VistaDivisionDto> vistaDivisions);

        AdminDivisionDto GetDivision(Guid id);

        IEnumerable<FacilityDto> GetFacilities();

        IEnumerable<TimeZoneDto> GetTimeZones();

        DtoUnassigned Handle(ChangeDivisionFacilityCommand command);

        DtoUnassigned Handle(ChangeDivisionTimeZoneCommand command);

        DtoUnassigned Handle(ChangeParentDivisionCommand command);

        DtoUnassigned Handle(MapDivisionsCommand command);

        DtoUnassigned Handle(DeActivateDivisionCommand command);

        DtoUnassigned Handle(ReActivateDivisionCommand command);
    }
}
