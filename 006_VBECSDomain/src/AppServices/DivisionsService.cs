/*
 * Builds the admin rows for divisions and applies division commands through one repository. The
 * read methods load the VBECS divisions and the division mappings once. to_admin then builds each
 * row from those lists, comparing codes with same. The setting commands share update, which loads
 * the division by id, changes it and saves it with the command's expected version. The mapping
 * commands go to MapDivision and never pass a version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VBECS.Common2.Dto.Divisions;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Domain.RepositoryContracts;
using VBECS.RepositoryDomain.Entities;

namespace VBECS.Domain.AppServices
{
    /// <summary>
    /// Joins the VistA divisions with the VBECS divisions and their mappings, and saves a division's
    /// settings and mappings.
    /// </summary>
    public class DivisionsService : IDivisionsService
    {
        private readonly IDivisionRepository _repository;

        public DivisionsService(IDivisionRepository repository)
        {
            _repository = repository;
        }

        public IEnumerable<AdminDivisionDto> GetDivisionsForAdmin(IList<VistaDivisionDto> vistaDivisions)
        {
            var divisions = _repository.FindVbecsDivisions().ToList();
            var mapped = _repository.FindMappedDivisions().ToList();
            // VistA divisions come first, in their given order, followed by the VBECS divisions
            // whose code matches no VistA code. Example: VistA codes A and B with VBECS codes B
            // and C give the rows A, B, C, and B carries its VBECS attributes.
            return vistaDivisions.Select(v => to_admin(v.DivisionCode, v.DivisionName, divisions, mapped))
                .Concat(divisions.Where(d => !vistaDivisions.Any(v => same(v.DivisionCode, d.DivisionCode)))
                    .Select(d => to_admin(d.DivisionCode, d.DivisionName, divisions, mapped)))
                .ToList();
        }

        public AdminDivisionDto GetDivision(Guid id)
        {
            // Only the code and name are taken from the loaded division; the attributes are
            // rebuilt from the full lists, just as in the list view.
            var division = _repository.Single(id);
            return to_admin(division.DivisionCode, division.DivisionName, _repository.FindVbecsDivisions().ToList(), _repository.FindMappedDivisions().ToList());
        }

        public IEnumerable<FacilityDto> GetFacilities()
        {
            return _repository.FindFacilities().Select(f => new FacilityDto(f.Id, f.Name, f.FdaRegNumber, f.IccbbaRegNo,
                f.TestingFacility, f.ActiveFacility, f.CollectionFacility, f.FacilityAddress)).ToList();
        }

        public IEnumerable<TimeZoneDto> GetTimeZones()
        {
            return _repository.FindTimeZones();
        }

        public DtoUnassigned Handle(ChangeDivisionFacilityCommand command)
        {
            return update(command, d => d.NationalFacilityId = command.FacilityId);
        }

        public DtoUnassigned Handle(ChangeDivisionTimeZoneCommand command)
        {
            return update(command, d =>
            {
                d.TimeZoneId = command.TimeZoneId;
                d.ObserverDst = command.ObserveDst;
            });
        }

        public DtoUnassigned Handle(DeActivateDivisionCommand command)
        {
            return update(command, d => d.IsActive = false);
        }

        public DtoUnassigned Handle(ReActivateDivisionCommand command)
        {
            return update(command, d => d.IsActive = true);
        }

        public DtoUnassigned Handle(ChangeParentDivisionCommand command)
        {
            // The child's code is mapped to the parent's code; both divisions must be found by id.
            _repository.MapDivision(_repository.Single(command.Id).DivisionCode, _repository.Single(command.ParentDivisionId).DivisionCode);
            return new DtoUnassigned();
        }

        public DtoUnassigned Handle(MapDivisionsCommand command)
        {
            var division = _repository.Single(command.Id);
            // Each listed code is mapped onto this division's code, one repository call per code.
            foreach (var code in command.DivisionCodes)
                _repository.MapDivision(code, division.DivisionCode);
            return new DtoUnassigned();
        }

        private DtoUnassigned update(Command command, Action<VbecsDivision> change)
        {
            var division = _repository.Single(command.Id);
            change(division);
            // The entity is changed in memory before Update, which receives the command's
            // ExpectedVersion along with it.
            _repository.Update(division, command.ExpectedVersion);
            return new DtoUnassigned();
        }

        /// <summary>
        /// VbecsDivisionFields is the VBECS division of the code; MappedTo the VBECS division another
        /// one's active mapping of the code names.
        /// </summary>
        private static AdminDivisionDto to_admin(string code, string name, IList<VbecsDivision> divisions, IList<MappedDivision> mapped)
        {
            var division = divisions.FirstOrDefault(d => same(d.DivisionCode, code));
            // A mapping from a code to itself is skipped, so a division does not count as its own
            // parent. Example: a mapping A01 to A02 makes the VBECS division A02 the parent of
            // A01.
            var parentCode = mapped.FirstOrDefault(m => same(m.DivisionCode, code) && !same(m.MappedTo, code))?.MappedTo;
            var parent = divisions.FirstOrDefault(d => same(d.DivisionCode, parentCode));
            // Without a VBECS division or a parent, the row carries null attributes. When there is
            // a parent but no VBECS division of its own, the row carries the parent id and a null
            // division.
            if (division == null && parent == null)
                return new AdminDivisionDto(code, name, null);
            return new AdminDivisionDto(code, name, new AdminDivisionAttributes(parent?.Id, division == null ? null :
                new VbecsDivisionDto(division.Id, division.IsActive, division.NationalFacilityId, division.TimeZoneId, division.ObserverDst, division.RowVersion)));
        }

        private static bool same(string code1, string code2)
        {
            // Codes match after trimming and regardless of case, so " a01" equals "A01"; two null
            // codes also count as equal.
            return string.Equals(code1?.Trim(), code2?.Trim(), StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
