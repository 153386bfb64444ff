/*
 * Holds a report printer name chosen from a supplied list and tracks whether it differs from the
 * starting name. Each property change other than IsBusy recomputes IsDirty. ActionCommand
 * publishes a toast and shows IsBusy for two seconds, using IsBusyHelper on a new thread.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using VBECS.Contract.Events;
using VBECS.Contract.Extensions;
using VBECS.Contract.Models.ToastMessage;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    public class SelectReportPrinterViewModel : BindableBase
    {
        public DelegateCommand ActionCommand { get; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public SelectReportPrinterViewModel(IEventAggregator eventAggregator, IList<string> model, string selectedPrinter)
        {
            _eventAggregator = eventAggregator;
            // The baseline is stored first because setting SelectedPrinter and ReportPrinters runs
            // OnPropertyChanged, which compares against it. A null selectedPrinter raises nothing,
            // since the field is already null. The selected name does not have to appear in model.
            _selectedPrinterModel = selectedPrinter;
            SelectedPrinter = selectedPrinter;
            ReportPrinters = model.ToReadOnlyObservableCollection();
            ActionCommand = new DelegateCommand(on_action_command);
        }

        private void on_action_command()
        {
            _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(new InformToastMessage(Guid.NewGuid(), "Action", "Change Report Printer Fired", 5000, false), false));
            
            IsBusy = true;
            var thread = new Thread((new IsBusyHelper(() => {
                IsBusy = false;
            })).RunThread);
            thread.Start();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsBusy") return;
            // String inequality is ordinal and case-sensitive, so a name that differs only by case
            // counts as a change. Two null names count as equal.
            IsDirty = _selectedPrinterModel != SelectedPrinter;
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { SetProperty(ref _isDirty, value); }
        }

        public ReadOnlyObservableCollection<string> ReportPrinters
        {
            get { return _reportPrinters; }
            set { SetProperty(ref _reportPrinters, value); }
        }

        public string SelectedPrinter
        {
            get { return _selectedPrinter; }
            set { SetProperty(ref _selectedPrinter, value); }
        }

        private readonly IEventAggregator _eventAggregator;
        private readonly string _selectedPrinterModel;
        private bool _isBusy;
        private bool _isDirty;
        private ReadOnlyObservableCollection<string> _reportPrinters;
        private string _selectedPrinter;
    }
}
