/*
 * Offers every whole lock time from a minimum to a maximum and tracks whether the selection
 * differs from the starting value. IsDirty is recomputed on each property change except IsBusy.
 * ActionCommand publishes a toast and shows IsBusy for two seconds, using IsBusyHelper on a new
 * thread.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using VBECS.Contract.Events;
using VBECS.Contract.Extensions;
using VBECS.Contract.Models.ToastMessage;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    public class SelectLockTimeViewModel : BindableBase
    {
        public DelegateCommand ActionCommand { get; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public SelectLockTimeViewModel(IEventAggregator eventAggregator, int minLockTime, int maxLockTime, int selectedLockTime)
        {
            _eventAggregator = eventAggregator;
            // Range is inclusive. Min 5 and max 10 give a count of 6, the values 5 through 10. A
            // max one less than the min yields an empty list, and a smaller max makes the count
            // negative and throws. selectedLockTime is not checked against this range.
            LockTimes = Enumerable.Range(minLockTime, (maxLockTime - minLockTime) + 1).ToReadOnlyObservableCollection();
            _selectedLockTimeModel = selectedLockTime;
            SelectedLockTime = _selectedLockTimeModel;
            ActionCommand = new DelegateCommand(on_action_command);
        }

        private void on_action_command()
        {
            _eventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(new InformToastMessage(Guid.NewGuid(), "Action", "Change Lock Time Fired", 5000, false), false));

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
            // This is a plain integer comparison. The LockTimes assignment runs this method while
            // both values are still 0, so IsDirty starts false.
            IsDirty = _selectedLockTimeModel != SelectedLockTime;
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { SetProperty(ref _isDirty, value); }
        }

        public ReadOnlyObservableCollection<int> LockTimes
        {
            get { return _lockTimes; }
            set { SetProperty(ref _lockTimes, value); }
        }

        public int SelectedLockTime
        {
            get { return _selectedLockTime; }
            set { SetProperty(ref _selectedLockTime, value); }
        }

        private readonly IEventAggregator _eventAggregator;
        private readonly int _selectedLockTimeModel;
        private bool _isBusy;
        private bool _isDirty;
        private ReadOnlyObservableCollection<int> _lockTimes;
        private int _selectedLockTime;
    }
}
