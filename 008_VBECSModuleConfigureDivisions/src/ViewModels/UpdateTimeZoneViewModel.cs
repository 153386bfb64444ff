/*
 * Lets the user pick a time zone from a list and toggle daylight-saving observance, and tracks
 * whether either value differs from a saved baseline. The constructor records the given selection
 * and DST flag as that baseline. Property changes recompute IsDirty against it. ActionCommand runs
 * the caller's callback on a worker task and, on success, moves the baseline to the current
 * values. Reset restores the baseline.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.Dto.Divisions;
using VBECS.Contract.Interfaces;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    public class UpdateTimeZoneViewModel : UpdateControlViewModel
    {
        /// <summary>
        /// Baseline DST flag, either committed by the last successful action or given to the
        /// constructor, and compared with UsStandardDST to compute IsDirty.
        /// </summary>
        private bool _observeDstModel;
        private IList<TimeZoneDto> _fields;
        private TimeZoneDto _selectedFieldOriginal;
        private readonly Func<UpdateTimeZoneViewModel, bool> _actionCommandExt;
        private TimeZoneDto _selectedField;
        private string _title;
        private string _actionName;
        private bool _observeDST;
        public DelegateCommand ActionCommand { get; }

        public UpdateTimeZoneViewModel(IList<TimeZoneDto> fields, TimeZoneDto selectedField,
            Func<UpdateTimeZoneViewModel, bool> actionCommandExt, string title,
            string actionName, bool observeDst, IAppSettingsPresenter appSettingsPresenter = null) : base(appSettingsPresenter)
        {
            _fields = fields;
            _selectedFieldOriginal = selectedField;
            SelectedField = _selectedFieldOriginal;
            _actionCommandExt = actionCommandExt;
            _title = title;
            _actionName = actionName;
            _observeDstModel = observeDst;
            _observeDST = _observeDstModel;
            ActionCommand = new DelegateCommand(OnActionCommand);
        }

        private void OnActionCommand()
        {
            IsBusy = true;

            // The callback runs on a thread-pool task. IsBusy is cleared whether the callback
            // returns true or false, but that line is not reached if the callback throws.
            Task.Run(() =>
            {
                if (_actionCommandExt(this))
                {
                    _selectedFieldOriginal = SelectedField;
                    _observeDstModel = UsStandardDST;
                    IsDirty = false;
                }

                IsBusy = false;
            });
        }

        public TimeZoneDto SelectedField
        {
            get => _selectedField;
            set => SetProperty(ref _selectedField, value);
        }

        public IList<TimeZoneDto> Fields
        {
            get => _fields;
            set => SetProperty(ref _fields, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Ignore working...
            if (propertyName == nameof(IsBusy))
                return;

            // Example: with baseline zone A and DST true, choosing zone B makes IsDirty true.
            // Choosing A again makes it false, unless DST has also been toggled.
            IsDirty = !Equals(_selectedFieldOriginal, SelectedField) || _observeDstModel != UsStandardDST;
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string ActionName
        {
            get => _actionName;
            set => SetProperty(ref _actionName, value);
        }

        public override void Reset()
        {
            // Nothing is restored when clean. Otherwise both setters raise change notifications
            // that recompute IsDirty back to false.
            if (!IsDirty) return;
            SelectedField = _selectedFieldOriginal;
            UsStandardDST = _observeDstModel;
        }

        public bool UsStandardDST
        {
            get => _observeDST;
            set => SetProperty(ref _observeDST, value);
        }
    }
}
