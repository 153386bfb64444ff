/*
 * Holds the choice of one accession area from a supplied list and tracks whether it differs from
 * the area chosen at construction. Every property change other than IsBusy recomputes IsDirty by
 * comparing the two names. ActionCommand publishes a toast and shows IsBusy for two seconds, using
 * IsBusyHelper on a new thread.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using VBECS.Common2.Dto.VistALink;
using VBECS.Contract.Events;
using VBECS.Contract.Extensions;
using VBECS.Contract.Models.ToastMessage;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    public class SelectAccessionAreaViewModel : BindableBase
    {
        public DelegateCommand ActionCommand { get; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        

        public SelectAccessionAreaViewModel(IEventAggregator eventAggregator, IList<AccessionAreaDto> models, int selectedId)
        {
            _eventAggregator = eventAggregator;
            _models = models;
            _accessionAreas = _models.ToReadOnlyObservableCollection();
            // Single requires exactly one area with selectedId, and it throws if there are none or
            // several. _model must be set before SelectedAccessionArea, because that assignment
            // runs OnPropertyChanged, which reads _model.
            _model = _models.Single(x => x.Id == selectedId);
            SelectedAccessionArea = _model;
            ActionCommand = new DelegateCommand(on_action_command);
        }

        private void on_action_command()
        {
            _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(new InformToastMessage(Guid.NewGuid(), "Action", "Change Accession Area Fired", 5000, false), false));
            
            // The baseline _model is never updated, so after the action IsDirty still compares
            // against the constructor's area.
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
            // Setting IsDirty re-enters this method with "IsDirty" and recomputes the same value.
            // SetProperty then raises nothing, so the recursion stops after one level. Areas are
            // compared by Name, not by reference or Id.
            IsDirty = _model.Name != SelectedAccessionArea.Name;
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { SetProperty(ref _isDirty, value); }
        }

        public ReadOnlyObservableCollection<AccessionAreaDto> AccessionAreas
        {
            get { return _accessionAreas; }
            set { SetProperty(ref _accessionAreas, value); }
        }

        public AccessionAreaDto SelectedAccessionArea
        {
            get { return _selectedAccessionArea; }
            set { SetProperty(ref _selectedAccessionArea, value); }
        }

        private readonly IEventAggregator _eventAggregator;
        private readonly IList<AccessionAreaDto> _models;
        private readonly AccessionAreaDto _model;
        private bool _isBusy;
        private bool _isDirty;
        private ReadOnlyObservableCollection<AccessionAreaDto> _accessionAreas;
        private AccessionAreaDto _selectedAccessionArea;
    }
}
