using renrelio.vbecs.Control.Controls.ConnectivityStatus;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Module.ConfigureInterfaces.ViewModels;

namespace VBECS.Module.ConfigureInterfaces.Design
{
    /// <summary>
    /// ViewModel used for Interface Design in Xaml
    /// </summary>
    /// <seealso cref="Prism.Mvvm.BindableBase" />
    public class DInterfaceViewModel : BindableBase
    {
        private ObservableCollection<BindableBase> _innerViewModels;
        private string _name;
        private bool _isExternal;
        private bool _isOneWay;
        private bool _isOptional;
        private bool _isEnabled;
        private bool _isDirty;
        private bool _isBusy;
        private bool _isRefreshing;

        /// <summary>
        /// Gets the inner view models which represent the editing surface for the Interface
        /// </summary>
        public ObservableCollection<BindableBase> InnerViewModels
        {
            get { return _innerViewModels; }
            set { SetProperty(ref _innerViewModels, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DInterfaceViewModel"/> class.
        /// Mimics the expected setup of the ViewModel when it is instantiated through the Module Interface.
        /// </summary>
        public DInterfaceViewModel()
        {
            Name = "Test Interface";
            IsExternal = true;
            IsOneWay = false;
            IsOptional = true;
            IsEnabled = true;
            // IsDirty is true so the designer renders the edited-state styling.
            IsDirty = true;
            IsBusy = false;

            // The collection is typed to BindableBase so that edit panels of different kinds can
            // share one list.
            InnerViewModels = new ObservableCollection<BindableBase>()
                              {
                                  new UpdateFacilityViewModel("508", "External Facility", "Assign new facility", vm => true, null, null),
                                  new UpdateDataTransmissionControls(new DataTransmissionControls(15, 20), "Data Transmission Controls", "Assign New Data Transmission Controls", m => true, null)
                              };
        }

        /// <summary>
        /// Gets the interface name (display only)
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is external.
        /// </summary>
        public bool IsExternal
        {
            get { return _isExternal; }
            set { SetProperty(ref _isExternal, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is one way.
        /// </summary>
        public bool IsOneWay
        {
            get { return _isOneWay; }
            set { SetProperty(ref _isOneWay, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is optional.
        /// </summary>
        public bool IsOptional
        {
            get { return _isOptional; }
            set { SetProperty(ref _isOptional, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the data in the interface is dirty.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set { SetProperty(ref _isDirty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is busy.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is refreshing.
        /// </summary>
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }
    }
    }
