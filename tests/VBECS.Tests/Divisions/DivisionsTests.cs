/*
 * Drives the division configuration page and the map-new-divisions dialog against the shared
 * database and the VistA stub. Each test gets a container from the settings file, and the
 * constructor signs on through the VistA authentication adapter. A test opens a division by
 * navigating its view model and waiting for the refresh to end, changes a field through
 * Fields.Save, and reads the division back through the divisions service. Every test that writes
 * puts the rows back in a finally block, either by service commands or by direct SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using MySqlConnector;
using Prism.Regions;
using renrelio.vbecs.Common;
using Unity;
using VBECS.AdminShell;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.Dto.Divisions;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Interfaces;
using VBECS.Module.ConfigureDivisions.ViewModels;
using Xunit;

namespace VBECS.Tests.Divisions
{
    public class DivisionsTests
    {
        /// <summary>
        /// Ids of divisions and facilities the tests read from the shared database; Facility500 is
        /// Division500's stored facility and Facility501 the one it is switched to.
        /// </summary>
        private static readonly Guid Division500 = Guid.Parse("5a3c1b0e-6f1d-4a8e-9c43-0d1e2f300500");
        private static readonly Guid Division589A5 = Guid.Parse("5a3c1b0e-6f1d-4a8e-9c43-0d1e2f3589a5");
        private static readonly Guid Division589A7 = Guid.Parse("5a3c1b0e-6f1d-4a8e-9c43-0d1e2f3589a7");
        private static readonly Guid Facility500 = Guid.Parse("f0a1c2d3-0000-4000-8000-00000000f500");
        private static readonly Guid Facility501 = Guid.Parse("f0a1c2d3-0000-4000-8000-00000000f501");

        /// <summary>
        /// A fresh container for each test, since xUnit builds a new instance of the class for
        /// every test it runs.
        /// </summary>
        private readonly IUnityContainer _container = Composition.Compose(Db.Settings);
        private readonly IServiceAdapter<IDivisionsService> _service;

        public DivisionsTests()
        {
            _service = _container.Resolve<IServiceAdapter<IDivisionsService>>();
            // Signs on once through this container's adapter; the failed-VistA-call test relies on
            // a second container that skips this step.
            _container.Resolve<IServiceAdapter<IVistAAuthenticationService>>().Execute(s => s.SignOn("KELLER1", "DANA1VERIFY"));
        }

        private static ConfigureDivisionViewModel Open(ConfigureDivisionViewModel vm, Guid id)
        {
            // Navigation carries only the division id; OnNavigatedTo starts the load, and the spin
            // waits up to ten seconds for IsRefreshing to drop, failing the test if it never does.
            vm.OnNavigatedTo(new NavigationContext(null, new Uri("ConfigureDivisionView", UriKind.Relative), new NavigationParameters { { "id", id } }));
            Assert.True(SpinWait.SpinUntil(() => !vm.IsRefreshing, 10000));
            return vm;
        }

        /// <summary>
        /// Resolves a new page for each open, while the static overload reopens an existing page,
        /// as the failed-open case does.
        /// </summary>
        private ConfigureDivisionViewModel Open(Guid id) => Open(_container.Resolve<ConfigureDivisionViewModel>(), id);

        /// <summary>
        /// Reads the stored fields through the service rather than the page, so the assertions see
        /// what was saved.
        /// </summary>
        private VbecsDivisionDto Saved(Guid id) => _service.Execute(s => s.GetDivision(id)).Result.DivisionAtributes.VbecsDivisionFields;

        private static void Sql(string text, string code)
        {
            // Uses StoredProcedure.ConnectionString, the string Db.Configure sets from the
            // settings, for the cleanups the tests do in SQL.
            using var connection = new MySqlConnection(StoredProcedure.ConnectionString);
            connection.Open();
            using var command = new MySqlCommand(text, connection);
            // Only @code is bound, so each statement passed in must use that parameter name.
            command.Parameters.AddWithValue("@code", code);
            command.ExecuteNonQuery();
        }

        [Fact]
        public void Open_FillsFieldsFromDivision_AndAFailedOpenLeavesThePageEmpty()
        {
            var vm = Open(Division500);

            Assert.Equal("EASTBROOK (500)", vm.Name);
            // Division500 is stored active, so its single switch field is on.
            Assert.True(vm.InnerViewModels.OfType<UpdateSwitchFieldViewModel>().Single().Data);
            Assert.Equal(Facility500, vm.InnerViewModels.OfType<SelectFacilityViewModel>().Single().SelectedField.Data.Id);
            var timeZone = vm.InnerViewModels.OfType<UpdateTimeZoneViewModel>().Single();
            // The time zone is held as a one-letter id; Division500 stores E with US standard
            // daylight saving observed.
            Assert.Equal(('E', true), (timeZone.SelectedField.Id, timeZone.UsStandardDST));
            // The parent list offers exactly these three codes in this order, and Division500's
            // own code is not among them.
            Assert.Equal(new[] { "589", "589A5", "589A7" }, vm.InnerViewModels.OfType<SelectParentDivisionViewModel>().Single().Fields.Select(f => f.Data.DivisionCode));

            // Reopening the same page with an unknown id must clear it, setting the name to null
            // and removing the panels rather than leaving the old division on screen.
            Open(vm, Guid.NewGuid());
            Assert.Null(vm.Name);
            Assert.Empty(vm.InnerViewModels);
        }

        [Fact]
        public void FacilityThenTimeZone_SavedWithEachNewVersion()
        {
            var vm = Open(Division500);
            var facility = vm.InnerViewModels.OfType<SelectFacilityViewModel>().Single();
            var timeZone = vm.InnerViewModels.OfType<UpdateTimeZoneViewModel>().Single();
            try
            {
                // Each Save waits for the field's save to finish before the next one starts, so
                // the time-zone save runs after the stored division has already taken the facility
                // change.
                Fields.Save(facility, () => { facility.SelectedField = facility.Fields.Single(f => f.Data.Id == Facility501); facility.ActionCommand.Execute(); });
                Fields.Save(timeZone, () => { timeZone.SelectedField = timeZone.Fields.Single(z => z.Id == 'P'); timeZone.UsStandardDST = false; timeZone.ActionCommand.Execute(); });

                // Both fields are clean once saved, and the stored row holds both changes.
                Assert.False(facility.IsDirty || timeZone.IsDirty);
                var saved = Saved(Division500);
                Assert.Equal((Facility501, 'P', false), (saved.NationalFacilityId, saved.TimeZoneId, saved.ObserveDst));
            }
            finally
            {
                // Restores the facility and time zone that the other tests expect to find on
                // Division500.
                _service.Execute(s => s.Handle(new ChangeDivisionFacilityCommand(Division500, null, Facility500)));
                _service.Execute(s => s.Handle(new ChangeDivisionTimeZoneCommand(Division500, null, 'E', true)));
            }
        }

        [Fact]
        public void ChangeMadeElsewhere_RefusesThePagesSave_AndTheFieldKeepsItsEditUntilReset()
        {
            var vm = Open(Division500);
            var timeZone = vm.InnerViewModels.OfType<UpdateTimeZoneViewModel>().Single();
            try
            {
                // A change made outside the page alters the stored division, so the page's later
                // time-zone save is refused.
                _service.Execute(s => s.Handle(new ChangeDivisionFacilityCommand(Division500, null, Facility501)));
                Fields.Save(timeZone, () => { timeZone.SelectedField = timeZone.Fields.Single(z => z.Id == 'P'); timeZone.ActionCommand.Execute(); });

                // The refused edit stays in the field as dirty, while the stored time zone is
                // still E.
                Assert.True(timeZone.IsDirty);
                Assert.Equal('E', Saved(Division500).TimeZoneId);
                // Reset drops the edit and returns to the loaded value E, which clears the dirty
                // flag.
                timeZone.Reset();
                Assert.Equal(('E', false), (timeZone.SelectedField.Id, timeZone.IsDirty));
            }
            finally
            {
                _service.Execute(s => s.Handle(new ChangeDivisionFacilityCommand(Division500, null, Facility500)));
            }
        }

        [Fact]
        public void Switch_DeactivatesAndReactivates()
        {
            var vm = Open(Division589A5);
            var active = vm.InnerViewModels.OfType<UpdateSwitchFieldViewModel>().Single();
            try
            {
                // Turning the switch off and saving deactivates the division, and turning it back
                // on reactivates it.
                Fields.Save(active, () => { active.Data = false; active.ActionCommand.Execute(); });
                Assert.False(Saved(Division589A5).IsActive);

                Fields.Save(active, () => { active.Data = true; active.ActionCommand.Execute(); });
                Assert.True(Saved(Division589A5).IsActive);
            }
            finally
            {
                // Reactivates the division in case an assertion failed while it was inactive.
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
                // Choosing 589A5 as parent maps 589A7 to it, and the check reads MappedTo back
                // through the service.
                Fields.Save(parent, () => { parent.SelectedField = parent.Fields.Single(f => f.Data.DivisionCode == "589A5"); parent.ActionCommand.Execute(); });

                Assert.Equal(Division589A5, _service.Execute(s => s.GetDivision(Division589A7)).Result.DivisionAtributes.MappedTo);
            }
            finally
            {
                // The mapping is undone by deleting the AssociatedInstitution row for 589A7.
                Sql("DELETE FROM AssociatedInstitution WHERE InstitutionDivisionCode = @code", "589A7");
            }
        }

        // The dialog loads its model on the thread pool and hands it to reload on the UI dispatcher, which does not
        // run here: the same two service calls give reload its model, and reload is called directly.
        [Fact]
        public void MapNewDivisions_OffersUnmappedDivisionsNotActiveInVbecs_AndMapsChosenCodes()
        {
            var vistALink = _container.Resolve<IServiceAdapter<IVistALinkService>>();
            var dialog = new MapNewDivisionsViewModel(_service, vistALink);
            // Builds the dialog's model from VistA's divisions, passed to the divisions service
            // for their admin view.
            var model = _service.Execute(s => s.GetDivisionsForAdmin(vistALink.Execute(v => v.GetDivisions()).Result.ToList())).Result.ToList();
            // The private field and method are reached by reflection, so renaming _divisionsModel
            // or reload breaks this test only at run time.
            typeof(MapNewDivisionsViewModel).GetField("_divisionsModel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, model);
            typeof(MapNewDivisionsViewModel).GetMethod("reload", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, null);

            // Only these two codes pass the dialog's filter, in this order.
            Assert.Equal(new[] { "589A7", "589GD" }, dialog.Divisions.Select(d => d.DivisionCode));
            try
            {
                // Maps 589GD to Division500 and checks that the command's response carries no
                // exception.
                Assert.False(_service.Execute(s => s.Handle(new MapDivisionsCommand(Division500, null, new[] { "589GD" }))).Response.HasException);

                var vistA = new List<VistaDivisionDto> { new VistaDivisionDto("589GD", "PINE HOLLOW") };
                // Asking with only 589GD from VistA shows that the mapping to Division500 was
                // stored.
                Assert.Equal(Division500, _service.Execute(s => s.GetDivisionsForAdmin(vistA)).Result.First().DivisionAtributes.MappedTo);
            }
            finally
            {
                // Clears the mapping by setting DivisionCode to NULL, which leaves the
                // AssociatedInstitution row in place, unlike the delete used for 589A7.
                Sql("UPDATE AssociatedInstitution SET DivisionCode = NULL WHERE InstitutionDivisionCode = @code", "589GD");
            }
        }

        [Fact]
        public void MapNewDivisions_FailedVistACall_EndsBusy()
        {
            // A second container in which no sign-on was made, so the dialog's VistA call fails.
            var notSignedOn = Composition.Compose(Db.Settings);
            var dialog = new MapNewDivisionsViewModel(_service, notSignedOn.Resolve<IServiceAdapter<IVistALinkService>>());

            // The dialog starts loading in its constructor; the failure must still end IsBusy
            // within ten seconds and leave Divisions null.
            Assert.True(SpinWait.SpinUntil(() => !dialog.IsBusy, 10000));
            Assert.Null(dialog.Divisions);
        }

        [Fact]
        public void Presenter_EveryDivisionOnceWithState()
        {
            var divisions = _container.Resolve<IDivisionsPresenter>().GetDivisionsAsync().Result.ToList();

            // Seven distinct codes and seven entries mean that no division is listed twice.
            Assert.Equal(7, divisions.Select(d => d.DivisionCode).Distinct().Count());
            Assert.Equal(7, divisions.Count);
            var states = divisions.ToDictionary(d => d.DivisionCode, d => (d.State, d.VbecsId));
            Assert.Equal((DivisionStateEnum.Active, Division589A5), states["589A5"]);
            Assert.Equal((DivisionStateEnum.Inactive, Division589A7), states["589A7"]);
            // 589GB is known only to VistA, so it has no VBECS id.
            Assert.Equal((DivisionStateEnum.VistAOnly, null), states["589GB"]);
        }
    }
}
