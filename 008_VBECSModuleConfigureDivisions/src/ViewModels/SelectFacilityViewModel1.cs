/*
 * Holds a facility choice from a supplied list and tracks a dirty flag. The flag is set in the
 * SelectedFacility setter, not in a property-change hook, and facilities are compared by Id.
 * ActionCommand publishes a toast, then on a new thread waits two seconds before clearing both
 * IsBusy and IsDirty. As a region navigation target it is never reused.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using VBECS.Common2.Dto.Divisions;
using VBECS.Contract.Events;
using VBECS.Contract.Extensions;
using VBECS.Contract.Models.ToastMessage;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    public class SelectFacilityViewModel1 : BindableBase, INavigationAware
    {
        public DelegateCommand ActionCommand { get; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public SelectFacilityViewModel1(IEventAggregator eventAggregator, IList<FacilityDto> model)
        {
            _eventAggregator = eventAggregator;
            _model = model;
            // The list must hold at least one facility, because the first one is read by index
            // just below.
            _facilities = _model.ToReadOnlyObservableCollection();

            // The first facility is preselected.
            _selectedFacilityModel = _facilities[0];
            SelectedFacility = _selectedFacilityModel;
            IsDirty = false;
            ActionCommand = new DelegateCommand(on_action_command);
        }

        private void on_action_command()
        {
            _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(new InformToastMessage(Guid.NewGuid(), "Action", "Change Facility Fired", 5000, false), false));
            IsBusy = true;
            var thread = new Thread((new IsBusyHelper(() => {
                IsBusy = false;
                IsDirty = false;
            })).RunThread);
            thread.Start();
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { SetProperty(ref _isDirty, value); }
        }

        public ReadOnlyObservableCollection<FacilityDto> Facilities
        {
            get { return _facilities; }
            set { SetProperty(ref _facilities, value); }
        }

        public FacilityDto SelectedFacility
        {
            get { return _selectedFacility; }
            set
            {
                SetProperty(ref _selectedFacility, value);
                // The baseline follows each non-null selection, so IsDirty stays true until the
                // action clears it. For example, with a starting Id of 1, picking 2 sets IsDirty
                // and moves the baseline to 2; picking 1 again still differs and leaves IsDirty
                // true. A null selection marks the view model dirty when the baseline has an Id,
                // but keeps that baseline.
                if (_selectedFacilityModel?.Id != _selectedFacility?.Id)
                {
                    IsDirty = true;
                    if (_selectedFacility != null)
                    {
                        _selectedFacilityModel = _selectedFacility;
                    }

                }
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false makes Prism region navigation create a new instance instead of
            // reusing this one.
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private readonly IEventAggregator _eventAggregator;
        private IList<FacilityDto> _model;
        private FacilityDto _selectedFacilityModel;
        private bool _isBusy;
        private bool _isDirty;
        private ReadOnlyObservableCollection<FacilityDto> _facilities;
        private FacilityDto _selectedFacility;
    }
}
