/*
 * Backs the interface list. It loads services and external interfaces from the interfaces service,
 * turns them into row view models, and opens the detail view for the chosen row. Refresh starts in
 * the constructor and publishes the list on the UI dispatcher, selecting the first row. Choosing a
 * row navigates to InterfaceView. When the user comes back, OnNavigatedTo applies the edited
 * enabled flag and endpoint to the visited row and retests every row.
 */
using FluentValidation.Validators;
using renrelio.vbecs.Control.Controls.ConnectivityStatus;
using Microsoft.Practices.ObjectBuilder2;
using Prism.Commands;
using Prism.Events;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Events;
using VBECS.Contract.Extensions;
using VBECS.Contract.Interfaces;
using VBECS.Contract.Models.ToastMessage;
using VBECS.Module.ConfigureInterfaces.Views;
using VBECS.Shared.Contracts;

namespace VBECS.Module.ConfigureInterfaces.ViewModels
{
    public class InterfacesListViewModel : BindableBase, IRefresh, INavigationAware
    {
        private readonly IServiceAdapter<IInterfacesService> _interfacesService;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        public InterfacesListViewModel(IServiceAdapter<IInterfacesService> interfacesService, IRegionManager regionManager, IEventAggregator eventAggregator, ILoggerFacade logger)
        {
            _interfacesService = interfacesService;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _logger = logger;

            SelectListItemCommand = new DelegateCommand(on_select_command);

            // Loading starts during construction, and IsBusy stays true until the list is
            // published or loading fails.
            Refresh();
        }

        public ICommand SelectListItemCommand { get; }

        private ObservableCollection<InterfaceListItemViewModel> _interfaces;

        public ObservableCollection<InterfaceListItemViewModel> Interfaces
        {
            get { return _interfaces; }
            set { SetProperty(ref _interfaces, value); }
        }


        private InterfaceListItemViewModel _listItemViewModelSelected;

        public InterfaceListItemViewModel ListItemViewModelSelected
        {
            get { return _listItemViewModelSelected; }
            set { SetProperty(ref _listItemViewModelSelected, value); }
        }

        public bool IsOnewayChecked { get; set; }

        public bool IsExternalChecked { get; set; }

        public bool IsInternalChecked { get; set; }

        private void on_select_command()
        {
            if (ListItemViewModelSelected == null) return;
            if (ListItemViewModelSelected.NoConfigurationIsRequired) { return; }
            // A one-way row whose name contains "BCE" is never opened. After checking that the
            // matching row in Interfaces is one-way, it raises a warning toast; Single throws
            // unless exactly one row has that Id.
            if (ListItemViewModelSelected.DisplayName.Contains("BCE") && ListItemViewModelSelected.IsOneWay)
            {
                if (Interfaces.Single(x => x.Id == ListItemViewModelSelected.Id).IsOneWay)
                {
                    _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(new WarningToastMessage(Guid.NewGuid(), "Warning", "Your BCE interface was never configured before and at this point it is not supposed to be configured. If you still need it, contact VBECS support.")));
                }
                return;
            }

            // Sent to InterfaceView with the request: the row's Id, whether it is external, and
            // its name as the caption.
            var navigationParameters = new NavigationParameters
            {
                { "id" , ListItemViewModelSelected.Id},
                { "external" , ListItemViewModelSelected.IsExternal},
                { "caption", ListItemViewModelSelected.DisplayName}
            };

            // This callback runs when navigation completes. On failure the error is logged and
            // shown in an error toast that names the row.
            _regionManager.RequestNavigate("VbecsAdmin.ConfigurationSectionRegion", new Uri("InterfaceView", UriKind.Relative), nr =>
            {
                if (nr.Error != null)
                {
                    _logger.Log(nr.Error.Message, Category.Exception, Priority.Medium);
                    _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(new ErrorToastMessage(Guid.NewGuid(), "Error", $"Can't navigate to {ListItemViewModelSelected.DisplayName} view. Error: " + nr.Error.Message)));
                }
            }, navigationParameters);
        }

        bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }
        /// <summary>
        /// The two calls run in sequence, interfaces first and then services. If either response
        /// reports an exception, IsBusy is cleared and the previous list stays in place. A thrown
        /// exception is logged, IsBusy is cleared, and the exception is rethrown.
        /// </summary>
        public async void Refresh()
        {
            IsBusy = true;
            try
            {
                IDtoResponseEnvelop<IEnumerable<InterfaceAdminDto>> externalInterfaces = await _interfacesService.ExecuteAsync(s => s.GetInterfaces());
                IDtoResponseEnvelop<IEnumerable<ServiceAdminDto>> internalInterfaces = await _interfacesService.ExecuteAsync(s => s.GetServices());

                if (externalInterfaces.Response.HasException || internalInterfaces.Response.HasException)
                {
                    IsBusy = false;
                    return;
                }

                // Internal services come first, then external interfaces; creating each row starts
                // its connection test.
                var interfaces = internalInterfaces.Result.Concat(externalInterfaces.Result.OfType<DtoBase>()).Select(x => new { listitem = new InterfaceListItemViewModel(x, _interfacesService), dtoBase = x }).ToList();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The collection is replaced as a whole on the UI thread. Rows that need no
                    // configuration are left out, so a required one-way HL7 interface never
                    // appears.
                    Interfaces = interfaces.Select(x => x.listitem).Where(x => x.NoConfigurationIsRequired == false).ToObservableCollection();
                    
                    set_first_element_from_view();
                    IsBusy = false;
                    // Set only after a load has succeeded and the list has been published.
                    IsEnabledForFocus = true;
                });
            }
            catch (Exception ex)
            {
                _logger.Log("InterfacesListViewModel->Refresh: " + ex.Message, Category.Exception, Priority.High);
                IsBusy = false;
                throw;
            }            
        }

        public bool CanRefresh()
        {
            return true;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Coming back from the detail view brings VisitedId, IsEnabled and NewEndPoint, and
            // each one is cast directly. Single throws unless VisitedId matches exactly one loaded
            // row.
            if (navigationContext.Parameters.Any(x => x.Key == "VisitedId"))
            {
                var visitedItem = Interfaces.Single(x => x.Id == (Guid)navigationContext.Parameters["VisitedId"]);
                visitedItem.IsEnabled = (bool)navigationContext.Parameters["IsEnabled"];
                visitedItem.SetNewEndPoint((VbecsEndPointDto)navigationContext.Parameters["NewEndPoint"]);
            }

            // Every row is retested on each arrival, so the endpoint just applied is used. While
            // Interfaces is still null, nothing runs.
            Interfaces?.ForEach(x => x.TestConnection());
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for every navigation to the list, so
            // the loaded rows survive a round trip to the detail view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private void set_first_element_from_view()
        {
            // Makes the first row of the freshly loaded list the selection.
            using (IEnumerator<InterfaceListItemViewModel> enumerator = Interfaces.GetEnumerator())
            {
                enumerator.MoveNext();
                ListItemViewModelSelected = enumerator.Current;
            }
        }

        bool _isEnabledForFocus;

        public bool IsEnabledForFocus
        {
            get { return _isEnabledForFocus; }
            set { SetProperty(ref _isEnabledForFocus, value); }
        }
    }
}
