/*
 * Builds the list for the divisions screen. It first fetches the VistA divisions through the
 * VistALink service, then hands them to the divisions service, which returns admin division
 * records. Each record is wrapped in a private Division whose state comes from its VBECS fields. A
 * null result from either call is treated as an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VBECS.Common2.Dto.Divisions;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Interfaces;

namespace VBECS.Module.ConfigureDivisions.Presenters
{
    /// <summary>
    /// The VistA divisions joined with the VBECS divisions; without VistA, the VBECS divisions only.
    /// </summary>
    public class DivisionsPresenter : IDivisionsPresenter
    {
        private readonly IServiceAdapter<IDivisionsService> _divisionsService;
        private readonly IServiceAdapter<IVistALinkService> _vistALinkService;

        public DivisionsPresenter(IServiceAdapter<IDivisionsService> divisionsService, IServiceAdapter<IVistALinkService> vistALinkService)
        {
            _divisionsService = divisionsService;
            _vistALinkService = vistALinkService;
        }

        /// <summary>
        /// Callers may block on the result from the UI thread, so no continuation returns to it.
        /// </summary>
        public async Task<IEnumerable<IDivision>> GetDivisionsAsync()
        {
            var vista = await _vistALinkService.ExecuteAsync(s => s.GetDivisions().ToList()).ConfigureAwait(false);
            var divisions = await _divisionsService.ExecuteAsync(s => s.GetDivisionsForAdmin(vista.Result ?? new List<VistaDivisionDto>())).ConfigureAwait(false);
            // ToList builds the wrappers once before returning, so the service result is not
            // enumerated again.
            return (divisions.Result ?? Enumerable.Empty<AdminDivisionDto>()).Select(d => (IDivision)new Division(d)).ToList();
        }

        private class Division : IDivision
        {
            public Division(AdminDivisionDto dto)
            {
                // A record with no VBECS fields exists only in VistA: its Id is Guid.Empty and
                // VbecsId is null. Otherwise the state follows IsActive, so IsActive false gives
                // Inactive.
                var fields = dto.DivisionAtributes?.VbecsDivisionFields;
                VbecsId = fields?.Id;
                Id = VbecsId ?? Guid.Empty;
                DivisionCode = dto.DivisionCode;
                DivisionName = dto.DivisionName;
                State = fields == null ? DivisionStateEnum.VistAOnly : fields.IsActive ? DivisionStateEnum.Active : DivisionStateEnum.Inactive;
            }

            public Guid Id { get; }
            public Guid? VbecsId { get; }
            public string DivisionCode { get; }
            public string DivisionName { get; }
            public DivisionStateEnum State { get; }
        }
    }
}
