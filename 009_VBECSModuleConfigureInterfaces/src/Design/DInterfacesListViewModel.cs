/*
 * Supplies design-time data for the interfaces list so XAML can preview it without a running
 * module. The constructor builds a fixed payload of three DTOs and wraps each as an
 * InterfaceListItemViewModel, while the detail collection starts empty. Properties backed by
 * fields raise change notification through SetProperty, but the three checked flags do not.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Common2.Message;
using VBECS.Contract.Extensions;
using VBECS.Module.ConfigureInterfaces.ViewModels;

namespace VBECS.Module.ConfigureInterfaces.Design
{
    /// <summary>
    /// ViewModel used for Interface Design in Xaml
    /// </summary>
    /// <seealso cref="Prism.Mvvm.BindableBase" />
    public class DInterfacesListViewModel : BindableBase
    {
        private ObservableCollection<InterfaceListItemViewModel> _interfaces;
        private InterfaceListItemViewModel _listItemViewModelSelected;
        private ObservableCollection<InterfaceViewModel> _interfaceViewModels;
        private bool _isBusy;

        /// <summary>
        /// Gets or sets the interfaces.
        /// </summary>
        public ObservableCollection<InterfaceListItemViewModel> Interfaces
        {
            get { return _interfaces; }
            set { SetProperty(ref _interfaces, value); }
        }

        /// <summary>
        /// Never set here, so nothing is selected at design time.
        /// </summary>
        public InterfaceListItemViewModel ListItemViewModelSelected
        {
            get { return _listItemViewModelSelected; }
            set { SetProperty(ref _listItemViewModelSelected, value); }
        }
        /// <summary>
        /// Plain auto-properties raise no PropertyChanged, so bindings do not see later changes
        /// made in code.
        /// </summary>
        public bool IsOnewayChecked { get; set; }

        public bool IsExternalChecked { get; set; }

        public bool IsInternalChecked { get; set; }

        /// <summary>
        /// Read-only and always true for every instance.
        /// </summary>
        public bool IsEnabledForFocus { get; } = true;


        /// <summary>
        /// Initializes a new instance of the <see cref="DInterfacesListViewModel"/> class.
        /// Mimics the expected setup of the ViewModel when it is instantiated through the Module Interface.
        /// </summary>
        public DInterfacesListViewModel()
        {
            // Created empty and never filled here, so InterfaceViewModels shows no entries.
            _interfaceViewModels = new ObservableCollection<InterfaceViewModel>();
            IsBusy = false;

            // Holds two ServiceAdminDto entries and one InterfaceAdminDto, so both kinds of list
            // item appear; each construction generates new Guid ids.
            List<DtoBase> fakePayload = new List<DtoBase>
            {
                new ServiceAdminDto(Guid.NewGuid(), "VistALinkServer", "VBECS VistALink Server", "VistALinkServer", 8001, InterfacingTypeEnum.Internal, null, null),
                new ServiceAdminDto(Guid.NewGuid(), "Hl7Server", "VBECS Hl7Server", "Hl7Server", 29995, InterfacingTypeEnum.External, "alerts.admin@mail.example", new DataTransmissionControls(15, 20)),
                new InterfaceAdminDto(Guid.NewGuid(), "AI", "Automated Instrument", null, true, false, new byte[0], null, new ExternalHl7Attributes(null, null))
            };

            // Maps each DTO to a list item in payload order, passing null as the second argument,
            // which yields three items.
            Interfaces = fakePayload
                .Select(x => new InterfaceListItemViewModel(x, null))
                .ToObservableCollection();
        }

        public ObservableCollection<InterfaceViewModel> InterfaceViewModels
        {
            get { return _interfaceViewModels; }
            set { SetProperty(ref _interfaceViewModels, value); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }
    }
}
