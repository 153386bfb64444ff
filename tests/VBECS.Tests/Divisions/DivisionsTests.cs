using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MySqlConnector;
using Prism.Events;
using Prism.Regions;
using renrelio.vbecs.Common;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.Dto.Divisions;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Interfaces;
using VBECS.Domain.AppServices;
using VBECS.LegacyRepository;
using VBECS.Module.ConfigureDivisions.Presenters;
using VBECS.Module.ConfigureDivisions.ViewModels;
using VBECS.VistALinkRepository.Session;
using VistA;
using Xunit;

namespace VBECS.Tests.Divisions
{
    public class DivisionsTests
    {
        private static readonly Guid Division500 = Guid.Parse("5a3c1b0e-6f1d-4a8e-9c43-0d1e2f300500");
        private static readonly Guid Division589A5 = Guid.Parse("5a3c1b0e-6f1d-4a8e-9c43-0d1e2f3589a5");
        private static readonly Guid Division589A7 = Guid.Parse("5a3c1b0e-6f1d-4a8e-9c43-0d1e2f3589a7");
        private static readonly Guid Facility500 = Guid.Parse("f0a1c2d3-0000-4000-8000-00000000f500");
        private static readonly Guid Facility501 = Guid.Parse("f0a1c2d3-0000-4000-8000-00000000f501");

        private readonly ServiceAdapter<IDivisionsService> _service;

        public DivisionsTests()
        {
            Db.Configure();
            _service = new ServiceAdapter<IDivisionsService>(new DivisionsService(new DivisionRepository()));
        }

        private ConfigureDivisionViewModel Open(Guid id)
        {
            var vm = new ConfigureDivisionViewModel(null, _service, null, new EventAggregator(), null, null);
            vm.OnNavigatedTo(new NavigationContext(null, new Uri("ConfigureDivisionView", UriKind.Relative), new NavigationParameters { { "id", id } }));
            Assert.True(SpinWait.SpinUntil(() => !vm.IsRefreshing, 10000));
            return vm;
        }

        private static void Run(UpdateControlViewModel field, Action action)
        {
            action();
            Assert.True(SpinWait.SpinUntil(() => !field.IsBusy, 10000));
        }

        private VbecsDivisionDto Saved(Guid id) => _service.Execute(s => s.GetDivision(id)).Result.DivisionAtributes.VbecsDivisionFields;

        private static void Sql(string text, string code)
        {
            using var connection = new MySqlConnection(StoredProcedure.ConnectionString);
            connection.Open();
            using var command = new MySqlCommand(text, connection);
            command.Parameters.AddWithValue("@code", code);
            command.ExecuteNonQuery();
        }

        [Fact]
        public void Open_FillsFieldsFromDivision()
        {
            var vm = Open(Division500);

            Assert.Equal("EASTBROOK (500)", vm.Name);
            Assert.True(vm.InnerViewModels.OfType<UpdateSwitchFieldViewModel>().Single().Data);
            Assert.Equal(Facility500, vm.InnerViewModels.OfType<SelectFacilityViewModel>().Single().SelectedField.Data.Id);
            var timeZone = vm.InnerViewModels.OfType<UpdateTimeZoneViewModel>().Single();
            Assert.Equal(('E', true), (timeZone.SelectedField.Id, timeZone.UsStandardDST));
            Assert.Equal(new[] { "589", "589A5", "589A7" }, vm.InnerViewModels.OfType<SelectParentDivisionViewModel>().Single().Fields.Select(f => f.Data.DivisionCode));
        }

        [Fact]
        public void FacilityThenTimeZone_SavedWithEachNewVersion()
        {
            var vm = Open(Division500);
            var facility = vm.InnerViewModels.OfType<SelectFacilityViewModel>().Single();
            var timeZone = vm.InnerViewModels.OfType<UpdateTimeZoneViewModel>().Single();
            try
            {
                Run(facility, () => { facility.SelectedField = facility.Fields.Single(f => f.Data.Id == Facility501); facility.ActionCommand.Execute(); });
                Run(timeZone, () => { timeZone.SelectedField = timeZone.Fields.Single(z => z.Id == 'P'); timeZone.UsStandardDST = false; timeZone.ActionCommand.Execute(); });

                Assert.False(facility.IsDirty || timeZone.IsDirty);
                var saved = Saved(Division500);
                Assert.Equal((Facility501, 'P', false), (saved.NationalFacilityId, saved.TimeZoneId, saved.ObserveDst));
            }
            finally
            {
                _service.Execute(s => s.Handle(new ChangeDivisionFacilityCommand(Division500, null, Facility500)));
                _service.Execute(s => s.Handle(new ChangeDivisionTimeZoneCommand(Division500, null, 'E', true)));
            }
        }

        [Fact]
        public void StaleVersion_Rejected()
        {
            var response = _service.Execute(s => s.Handle(new ChangeDivisionFacilityCommand(Division500, new byte[16], Facility501))).Response;

            Assert.True(response.HasException);
            Assert.Equal(Facility500, Saved(Division500).NationalFacilityId);
        }

        [Fact]
        public void Switch_DeactivatesAndReactivates()
        {
            var vm = Open(Division589A5);
            var active = vm.InnerViewModels.OfType<UpdateSwitchFieldViewModel>().Single();
            try
            {
                Run(active, () => { active.Data = false; active.ActionCommand.Execute(); });
                Assert.False(Saved(Division589A5).IsActive);

                Run(active, () => { active.Data = true; active.ActionCommand.Execute(); });
                Assert.True(Saved(Division589A5).IsActive);
            }
            finally
            {
                _service.Execute(s => s.Handle(new ReActivateDivisionCommand(Division589A5, null)));
            }
        }

        [Fact]
        public void ParentDivision_MapsDivisionToIt()
        {
            var vm = Open(Division589A7);
            var parent = vm.InnerViewModels.OfType<SelectParentDivisionViewModel>().Single();
            try
            {
                Run(parent, () => { parent.SelectedField = parent.Fields.Single(f => f.Data.DivisionCode == "589A5"); parent.ActionCommand.Execute(); });

                Assert.Equal(Division589A5, _service.Execute(s => s.GetDivision(Division589A7)).Result.DivisionAtributes.MappedTo);
            }
            finally
            {
                Sql("DELETE FROM AssociatedInstitution WHERE InstitutionDivisionCode = @code", "589A7");
            }
        }

        [Fact]
        public void MapDivisions_MapsChosenCodes()
        {
            var vistA = new List<VistaDivisionDto> { new VistaDivisionDto("589GD", "PINE HOLLOW") };
            try
            {
                Assert.False(_service.Execute(s => s.Handle(new MapDivisionsCommand(Division500, null, new[] { "589GD" }))).Response.HasException);

                Assert.Equal(Division500, _service.Execute(s => s.GetDivisionsForAdmin(vistA)).Result.First().DivisionAtributes.MappedTo);
            }
            finally
            {
                Sql("UPDATE AssociatedInstitution SET DivisionCode = NULL WHERE InstitutionDivisionCode = @code", "589GD");
            }
        }

        [Fact]
        public void GetDivisionsForAdmin_UnmappedFilterKeepsUnknownAndInactive()
        {
            var vistA = new[] { "589", "589A7", "589GB", "589GD", "999" }.Select(c => new VistaDivisionDto(c, c)).ToList();

            var divisions = _service.Execute(s => s.GetDivisionsForAdmin(vistA)).Result.ToList();

            // MapNewDivisionsViewModel.reload's query
            var query = divisions.Where(x => !(x.DivisionAtributes?.MappedTo).HasValue && (x.DivisionAtributes == null || !x.DivisionAtributes.VbecsDivisionFields.IsActive));
            Assert.Equal(new[] { "589A7", "589GD", "999" }, query.Select(x => x.DivisionCode));
            Assert.Equal(new[] { "589", "589A7", "589GB", "589GD", "999", "500", "589A5" }, divisions.Select(x => x.DivisionCode));
        }

        [Fact]
        public void Presenter_EveryDivisionOnceWithState()
        {
            var session = new VistALinkSession(new VistAServer(Path.Combine(AppContext.BaseDirectory, "vista.xml")));
            session.SignOn("KELLER1", "DANA1VERIFY");
            var presenter = new DivisionsPresenter(_service, new ServiceAdapter<IVistALinkService>(new VistALinkService(session)));

            var divisions = presenter.GetDivisionsAsync().Result.ToList();

            Assert.Equal(7, divisions.Select(d => d.DivisionCode).Distinct().Count());
            Assert.Equal(7, divisions.Count);
            var states = divisions.ToDictionary(d => d.DivisionCode, d => (d.State, d.VbecsId));
            Assert.Equal((DivisionStateEnum.Active, Division589A5), states["589A5"]);
            Assert.Equal((DivisionStateEnum.Inactive, Division589A7), states["589A7"]);
            Assert.Equal((DivisionStateEnum.VistAOnly, null), states["589GB"]);
        }

        [Fact]
        public void TimeZone_DirtyResetAndAction()
        {
            var zones = new List<TimeZoneDto> { new TimeZoneDto('E', "Eastern"), new TimeZoneDto('C', "Central") };
            var saves = new Queue<bool>(new[] { false, true });
            var vm = new UpdateTimeZoneViewModel(zones, zones[0], _ => saves.Dequeue(), "Time Zone", "Change Time Zone", false);

            vm.SelectedField = zones[1];
            vm.UsStandardDST = true;
            Assert.True(vm.IsDirty);
            vm.Reset();
            Assert.Equal((zones[0], false, false), (vm.SelectedField, vm.UsStandardDST, vm.IsDirty));

            vm.SelectedField = zones[1];
            Run(vm, vm.ActionCommand.Execute);
            Assert.True(vm.IsDirty);   // failed save keeps the edit unsaved
            Run(vm, vm.ActionCommand.Execute);
            Assert.False(vm.IsDirty);
            vm.Reset();
            Assert.Equal(zones[1], vm.SelectedField);
        }
    }
}
