/*
 * Wraps one internal service or one external interface as a list row, taking its flags and
 * endpoint from the DTO and checking connectivity through the interfaces service. The constructor
 * loads the DTO and then starts a connection test, so every new row begins testing as soon as it
 * exists. Later, the list view model can swap in a new endpoint with SetNewEndPoint and then call
 * TestConnection to refresh TestStatus.
 */
using FluentValidation;
using renrelio.vbecs.Control.Controls.ConnectivityStatus;
using Prism.Commands;
using Prism.Events;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Events;
using VBECS.Contract.Interfaces;
using VBECS.Contract.Models.ToastMessage;
using VBECS.Shared.Contracts;

namespace VBECS.Module.ConfigureInterfaces.ViewModels
{
    public class InterfaceListItemViewModel : BindableBase
    {
        private VbecsEndPointDto _endPointDto;
        private readonly IServiceAdapter<IInterfacesService> _interfacesService;
        private readonly bool _isInDesign;
        public InterfaceListItemViewModel(DtoBase item, IServiceAdapter<IInterfacesService> interfacesService)
        {
            _interfacesService = interfacesService;
            _isInDesign = DesignerProperties.GetIsInDesignMode(new DependencyObject());

            // Dispatch goes by the item's runtime type: ServiceAdminDto takes the internal load,
            // InterfaceAdminDto takes the external load, and a type that passes neither check
            // throws ArgumentException.
            if (item.GetType().IsAssignableFrom(typeof(ServiceAdminDto)))
            {
                load(item as ServiceAdminDto);
            }
            else if (item.GetType().IsAssignableFrom(typeof(InterfaceAdminDto)))
            {
                load(item as InterfaceAdminDto);
            }
            else
                throw new ArgumentException(nameof(item));
        }

        private void load(ServiceAdminDto service)
        {
            if (service == null)
            {
                throw new ArgumentException(nameof(service));
            }
            Id = service.Id;
            DisplayName = service.DisplayName;
            IsExternal = false;
            IsOneWay = false;
            // An internal service is always probed on localhost at its own port, and the row is
            // always enabled and two-way.
            _endPointDto = new VbecsEndPointDto(service.PortNumber,"localhost",VbecsEndPointAddressTypeEnum.IPV6);
            IsEnabled = true;

            TestConnection();
        }

        private void load(InterfaceAdminDto @interface)
        {
            if (@interface == null)
            {
                throw new ArgumentException(nameof(@interface));
            }
            Id = @interface.Id;
            DisplayName = @interface.DisplayName;
            Description = @interface.Description;
            IsExternal = true;
            // Only an HL7 interface with a null Facility counts as one-way; every other external
            // interface keeps IsOneWay false.
            if (@interface.ExternalHl7Attributes != null && @interface.ExternalHl7Attributes.Facility == null)
            {
                IsOneWay = true;
            }
            // A required interface is never optional. A required one-way external interface
            // therefore gets NoConfigurationIsRequired set to true, and the list leaves it out.
            IsOptional = !@interface.IsRequired;
            IsEnabled = @interface.IsActive;
            // A VistALink endpoint wins over an HL7 one; if neither exists the endpoint stays null
            // and TestConnection returns without probing.
            _endPointDto = @interface.ExternalVistALinkAttributes?.EndPoint ?? @interface.ExternalHl7Attributes?.EndPoint;
            TestConnection();
        }

        /// <summary>
        /// Only swaps the endpoint; TestStatus keeps its old value until TestConnection runs again.
        /// </summary>
        public void SetNewEndPoint(VbecsEndPointDto newEndPoint)
        {
            _endPointDto = newEndPoint;
        }

        /// <summary>
        /// Returns at once in the designer, for a disabled row, or when there is no endpoint.
        /// External one-way rows are never probed, so their TestStatus keeps its previous value.
        /// Otherwise it shows Testing, awaits the service probe, and sets Connected or NotConnected
        /// from the boolean result.
        /// </summary>
        public async void TestConnection()
        {
            if (_isInDesign || !IsEnabled || _endPointDto == null)
            {
                return;
            }
            if (IsExternal && IsOneWay == false)
            {
                TestStatus = ConnectivityTestStatus.Testing;
                IDtoResponseEnvelop<DtoGeneric<bool>> response = await _interfacesService.ExecuteAsync(s => s.TestEndPointConnection(_endPointDto));
                TestStatus = response.Result.Value ? ConnectivityTestStatus.Connected : ConnectivityTestStatus.NotConnected;
            }
            else if (IsExternal == false)
            {
                TestStatus = ConnectivityTestStatus.Testing;
                IDtoResponseEnvelop<DtoGeneric<bool>> response = await _interfacesService.ExecuteAsync(s => s.TestEndPointConnection(_endPointDto));
                TestStatus = response.Result.Value ? ConnectivityTestStatus.Connected : ConnectivityTestStatus.NotConnected;
            }
        }

        ConnectivityTestStatus _testStatus;

        public ConnectivityTestStatus TestStatus
        {
            get { return _testStatus; }
            protected set { SetProperty(ref _testStatus, value); }
        }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            // States is computed from IsEnabled, so bindings are told to re-read it whenever the
            // flag changes.
            set { SetProperty(ref _isEnabled, value); RaisePropertyChanged(nameof(States)); }
        }

        public Guid Id { get; protected set; }

        public string DisplayName { get; protected set; }

        public string Description { get; protected set; }

        public bool IsExternal { get; protected set; }

        public bool IsOneWay { get; protected set; }

        public bool IsOptional { get; protected set; }

        /// <summary>
        /// For example, a required HL7 interface with no Facility gives true here.
        /// </summary>
        public bool NoConfigurationIsRequired => IsExternal && IsOneWay && !IsOptional;

        public ObservableCollection<InterfaceStateEnum> States
        {
            get
            {
                // Always starts with the kind; a licence state is added only for optional items,
                // e.g. optional and disabled gives External, Disabled.
                var states = new ObservableCollection<InterfaceStateEnum> {IsExternal? InterfaceStateEnum.External : InterfaceStateEnum.Internal};
                if (IsOptional)
                {
                    states.Add(IsEnabled? InterfaceStateEnum.Enabled : InterfaceStateEnum.Disabled);
                }

                return states;
            }
        }
    }
}
