/*
 * Supplies a fixed list of four sample divisions through the same bindable members as
 * MapNewDivisionsViewModel, without calling any service, so a view can be shown with no data
 * loaded. Each setter goes through SetProperty, which raises a change notification only when the
 * value actually changes. IsBusy starts false, so nothing appears as loading.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using VBECS.Module.ConfigureDivisions.ViewModels;

namespace VBECS.Module.ConfigureDivisions.Design
{
    public class DMapNewDivisionsViewModel : BindableBase
    {
        public DelegateCommand SelectDivisionsCommand { get; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public string WindowCaption { get; set; } = "Select new mapped divisions";

        public DMapNewDivisionsViewModel()
        {
            // The list is filled before it is assigned, so Divisions raises one change
            // notification and a bound view never sees an empty collection first.
            var divs = new ObservableCollection<DivisionListItemViewModel>();
            divs.Add(new DivisionListItemViewModel("589GB", "NORTHFIELD"));
            divs.Add(new DivisionListItemViewModel("589A4", "RIVERTON MEDICAL CENTER"));
            divs.Add(new DivisionListItemViewModel("589CC", "LAKEVIEW"));
            divs.Add(new DivisionListItemViewModel("589BB", "HILLCREST"));

            Divisions = divs;
            IsBusy = false;
        }

        /// <summary>
        /// This is a settable ObservableCollection, whereas the service-backed view model exposes a
        /// ReadOnlyObservableCollection.
        /// </summary>
        public ObservableCollection<DivisionListItemViewModel> Divisions
        {
            get { return _divisions; }
            set { SetProperty(ref _divisions, value); }
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set { SetProperty(ref _dialogResult, value); }
        }

        public string Access
        {
            get { return _access; }
            set { SetProperty(ref _access, value); }
        }

        public string Verify
        {
            get { return _verify; }
            set { SetProperty(ref _verify, value); }
        }

        private bool _isBusy;
        private ObservableCollection<DivisionListItemViewModel> _divisions;
        private bool? _dialogResult;
        private string _access;
        private string _verify;
    }
}
