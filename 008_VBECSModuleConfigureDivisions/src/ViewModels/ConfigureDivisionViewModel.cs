/*
 * Drives a division's settings page. Navigation reads the id, loads the division and its choice
 * lists in one background call, and builds four field view models on the UI thread. Each field's
 * action calls send, which runs a command carrying the stored row version and, on success, reloads
 * the division to take its new version. Mapping new divisions opens a dialog and sends the chosen
 * codes the same way.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using renrelio.vbecs.Control.DialogService;
using VBECS.ClientDomain;
using VBECS.ClientDomain.Interfaces;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.Dto.Divisions;
using VBECS.Common2.Dto.VistALink;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Events;
using VBECS.Contract.Interfaces;
using VBECS.Contract.Models.ToastMessage;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    /// <summary>
    /// Settings page of the VBECS division named by the "id" navigation parameter. Each editable
    /// setting is an inner field view model whose action sends one command through the divisions
    /// service and reports success with a toast.
    /// </summary>
    public class ConfigureDivisionViewModel : CommandsEnabledBase
    {
        private readonly IServiceAdapter<IDivisionsService> _divisionsService;
        private readonly IServiceAdapter<IVistALinkService> _vistALinkService;
        private readonly IAppSettingsPresenter _appSettingsPresenter;
        /// <summary>
        /// Row version of the loaded division. It is sent with every command, replaced after each
        /// successful one, and null until the first load completes.
        /// </summary>
        private byte[] _version;
        private string _name;
        private bool _isRefreshing;

        public ConfigureDivisionViewModel(WindowClosingCompositeCommand closingCommand, IServiceAdapter<IDivisionsService> divisionsService,
            IServiceAdapter<IVistALinkService> vistALinkService, IEventAggregator eventAggregator, IToastMessagePresenter toastMessagePresenter,
            IAppSettingsPresenter appSettingsPresenter) : base(closingCommand, eventAggregator, toastMessagePresenter)
        {
            _divisionsService = divisionsService;
            _vistALinkService = vistALinkService;
            _appSettingsPresenter = appSettingsPresenter;
            MapNewDivisionsCommand = new DelegateCommand(on_map_new_divisions);
        }

        public Guid Id { get; private set; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public DelegateCommand MapNewDivisionsCommand { get; }

        /// <summary>
        /// Loads the division with the facilities, time zones and VBECS divisions it can take, then
        /// rebuilds the fields on the calling (UI) thread; a failed load leaves the page empty.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The "id" parameter must be present and must be a Guid, or the unboxing cast throws.
            Id = (Guid)navigationContext.Parameters["id"];
            IsRefreshing = true;
            // With no UI context, a plain SynchronizationContext is used, and its Send runs the
            // callback on the calling thread.
            var ui = SynchronizationContext.Current ?? new SynchronizationContext();
            _divisionsService.ExecuteAsync(s => (division: s.GetDivision(Id), facilities: s.GetFacilities().ToList(), timeZones: s.GetTimeZones().ToList(),
                    divisions: s.GetDivisionsForAdmin(new List<VistaDivisionDto>()).ToList()))
                .ContinueWith(t =>
                {
                    // Send waits until the update has run. On failure, the page is cleared to no
                    // name and no fields instead of keeping old ones.
                    if (t.Result.Response.HasException)
                        ui.Send(_ => { Name = null; InnerViewModels = new ObservableCollection<IUpdateControlViewModel>(); IsRefreshing = false; }, null);
                    else
                        ui.Send(_ => refresh_view_models(t.Result.Result), null);
                });
        }

        /// <summary>
        /// DivisionAtributes and its VbecsDivisionFields must be non-null here. A facility or time
        /// zone id missing from its list leaves that field with no selection.
        /// </summary>
        private void refresh_view_models((AdminDivisionDto division, List<FacilityDto> facilities, List<TimeZoneDto> timeZones, List<AdminDivisionDto> divisions) model)
        {
            var fields = model.division.DivisionAtributes.VbecsDivisionFields;
            Name = $"{model.division.DivisionName} ({model.division.DivisionCode})";
            _version = fields.Version;
            // Field actions read _version when they run, not when they are built, so each uses the
            // version left by the last successful send.
            var inner = new ObservableCollection<IUpdateControlViewModel>();

            // True reactivates and false deactivates; the toast text follows the same value.
            inner.Add(new UpdateSwitchFieldViewModel(fields.IsActive, "Activate/Deactivate Division",
                b => b ? "Activate Division" : "Deactivate Division",
                vm => send(s => vm.Data ? s.Handle(new ReActivateDivisionCommand(Id, _version)) : s.Handle(new DeActivateDivisionCommand(Id, _version)),
                    vm.Data ? "Division activated" : "Division deactivated"),
                null, _appSettingsPresenter));

            var facilities = model.facilities.Select(f => new FacilityField(f.Name, f)).ToList();
            inner.Add(new SelectFacilityViewModel(facilities, facilities.FirstOrDefault(f => f.Data.Id == fields.NationalFacilityId),
                f => send(s => s.Handle(new ChangeDivisionFacilityCommand(Id, _version, f.Data.Id)), "Facility changed"),
                "Facility", "Change Facility", _appSettingsPresenter));

            // Only other VBECS divisions are offered: VistA-only entries and this division itself
            // are left out, and no parent is preselected.
            var parents = model.divisions.Where(d => d.DivisionAtributes?.VbecsDivisionFields != null && d.DivisionAtributes.VbecsDivisionFields.Id != Id)
                .Select(d => new ParentDivisionField($"{d.DivisionName} ({d.DivisionCode})", d)).ToList();
            inner.Add(new SelectParentDivisionViewModel(parents,
                p => send(s => s.Handle(new ChangeParentDivisionCommand(Id, _version, p.Data.DivisionAtributes.VbecsDivisionFields.Id)), "Parent division changed"),
                "Parent Division", "Change Parent Division", _appSettingsPresenter));

            // The command sends both the selected zone and the DST flag, so either change resends
            // the pair; the DST switch starts at ObserveDst.
            inner.Add(new UpdateTimeZoneViewModel(model.timeZones, model.timeZones.FirstOrDefault(z => z.Id == fields.TimeZoneId),
                vm => send(s => s.Handle(new ChangeDivisionTimeZoneCommand(Id, _version, vm.SelectedField.Id, vm.UsStandardDST)), "Time zone changed"),
                "Time Zone", "Change Time Zone", fields.ObserveDst, _appSettingsPresenter));

            InnerViewModels = inner;
            IsRefreshing = false;
        }

        /// <summary>
        /// Sends one command; on success takes the division's new row version for the next one and
        /// shows a toast.
        /// </summary>
        private bool send(Func<IDivisionsService, DtoUnassigned> command, string message)
        {
            // Unlike the page load, this call and the reload below block the calling thread until
            // they return.
            bool hasException = _divisionsService.Execute(command).Response.HasException;
            if (!hasException)
            {
                // If the reload gives no division, the previous version is kept.
                _version = _divisionsService.Execute(s => s.GetDivision(Id), false).Result?.DivisionAtributes.VbecsDivisionFields.Version ?? _version;
                EventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(
                    toastMessage: new SuccessToastMessage(Guid.NewGuid(), "Command", message, 5000)));
            }
            // True means the command ran without an exception; field actions return this to their
            // view model.
            return !hasException;
        }

        /// <summary>
        /// Shows the VistA divisions not yet mapped and maps the chosen ones to this division.
        /// </summary>
        private void on_map_new_divisions()
        {
            var vm = new MapNewDivisionsViewModel(_divisionsService, _vistALinkService);
            // Anything but an explicit true, including null, cancels.
            if (DialogService.Instance.ShowDialog(vm) != true)
                return;
            // Sends nothing if there is no list or no row is ticked; for example, three rows with
            // none ticked gives Count 0.
            var codes = vm.Divisions?.Where(d => d.IsSelected).Select(d => d.DivisionCode).ToList();
            if (codes?.Count > 0)
                send(s => s.Handle(new MapDivisionsCommand(Id, _version, codes)), "Divisions mapped");
        }
    }
}
