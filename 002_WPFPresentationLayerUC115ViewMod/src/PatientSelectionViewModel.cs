/*
 * Drives the list of pending patient orders for automated testing. It loads the logon division's
 * patients whose specimen tests are awaiting testing, filters them by specimen UID and by patient
 * name or ID text, and opens one SpecimenTabsView form per patient specimen. Refresh reloads the
 * list at construction and whenever a PendingTestReviewedEvent carries a pending specimen test. It
 * then reapplies the search, restores the earlier selection by specimen UID, and closes the host
 * form once nothing is pending. Form hooks are attached when the VbecsBaseForm property changes
 * and released when that form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using renrelio.vbecs.DAL.HL7AL;
using renrelio.vbecs.GUI;
using renrelio.vbecs.GUI.WPF;
using WPF.PresentationLayer.Resources;
using WPF.PresentationLayer.UC115.Events;
using WPF.PresentationLayer.UC115.Views;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    public class PatientSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Maps each open specimen form by its PatientSpecimenGuid, so OK brings an existing form
        /// forward instead of opening a second one. Entries are added only for forms that are
        /// shown, and are removed in frm_FormClosed.
        /// </summary>
        private Dictionary<Guid, FrmWPFContainer> _openSpecimenFormDictionary;
        private PatientSelectionItemViewModel _selectedPatient;
        private PatientInfoBarViewModel _patientInfoBarViewModel;
        private System.Collections.ObjectModel.ObservableCollection<PatientSelectionItemViewModel> _patientList;
        private string _specimenUidSearch;
        private string _patientSearch;
        /// <summary>
        /// Location cache filled lazily by GetPatientLocation. It is never cleared, so each
        /// patient's location is fetched at most once for the life of this view model, even across
        /// Refresh calls.
        /// </summary>
        private IDictionary<Guid, PatientLocation> _patientLocationDictionary;

        public DelegateCommand OKCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand SearchCommand { get; private set; }
        public DelegateCommand ClearCommand { get; private set; }

        /// <summary>
        /// Setting this rebuilds the info bar for the new patient, or clears it on null. It then
        /// raises notifications for the location name and the tooltips, because those are computed
        /// getters that read SelectedPatient and have no backing fields to notify on their own.
        /// </summary>
        public PatientSelectionItemViewModel SelectedPatient
        {
            get { return _selectedPatient; }

            set
            {
                _selectedPatient = value;

                if (_selectedPatient == null)
                {
                    PatientInfoBarViewModel = null;
                }
                else
                {
                    PatientInfoBarViewModel = new PatientInfoBarViewModel(_selectedPatient.PatientWithSpecimen.Patient, VbecsBaseForm);
                }

                RaisePropertyChanged(() => SelectedPatient);
                RaisePropertyChanged(() => IsPatientSelected);
                RaisePropertyChanged(() => PatientLocationToolTip);
                RaisePropertyChanged(() => AboRhToolTip);
                RaisePropertyChanged(() => SelectedPatientLocationName);
            }
        }

        public string SelectedPatientLocationName
        {
            get
            {
                if (SelectedPatient == null)
                {
                    return "";
                }

                // Shares the per-patient cache with PatientLocationToolTip, so the name and the
                // tooltip cost a single location lookup.
                return PatientLocation.GetName(GetPatientLocation(SelectedPatient.PatientGuid));
            }
        }

        public PatientInfoBarViewModel PatientInfoBarViewModel
        {
            get { return _patientInfoBarViewModel; }

            set
            {
                _patientInfoBarViewModel = value;
                RaisePropertyChanged(() => PatientInfoBarViewModel);
            }
        }

        public bool IsPatientSelected
        {
            get { return SelectedPatient != null; }
        }

        /// <summary>
        /// Unfiltered rows from the last successful Refresh. PatientList is either this same
        /// instance or a filtered copy built from it. It raises no change notification.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PatientSelectionItemViewModel> PatientFullList { get; private set; }
        public System.Collections.ObjectModel.ObservableCollection<PatientSelectionItemViewModel> PatientList
        {
            get { return _patientList; }

            set
            {
                _patientList = value;
                RaisePropertyChanged(() => PatientList);
            }
        }

        public string SpecimenUidSearch
        {
            get { return _specimenUidSearch; }

            set
            {
                _specimenUidSearch = value;
                RaisePropertyChanged(() => SpecimenUidSearch);
                RaisePropertyChanged(() => IsSearchEnabled);
            }
        }

        public string PatientSearch
        {
            get { return _patientSearch; }

            set
            {
                _patientSearch = value;
                RaisePropertyChanged(() => PatientSearch);
                RaisePropertyChanged(() => IsSearchEnabled);
            }
        }

        /// <summary>
        /// True when either search box holds non-whitespace text. Both search setters raise this
        /// property so the button state stays current.
        /// </summary>
        public bool IsSearchEnabled
        {
            get { return !string.IsNullOrWhiteSpace(SpecimenUidSearch) || !string.IsNullOrWhiteSpace(PatientSearch); }
        }

        public string NameToolTip { get { return StrRes.Tooltips.Patient.NameToolTip().ResString; } }
        public string SsnToolTip { get { return StrRes.Tooltips.Patient.SsnToolTip().ResString; } }
        public string DobToolTip { get { return StrRes.Tooltips.Patient.DateOfBirthToolTip().ResString; } }
        public string SexToolTip { get { return StrRes.Tooltips.Patient.SexToolTip().ResString; } }
        public string AboRhToolTip
        {
            get
            {
                var toolTip = StrRes.Tooltips.Patient.AboRhToolTip().ResString;

                if (SelectedPatient != null)
                {
                    // For a selected patient, the patient's historic ABORh text is appended on a
                    // new line after the generic tooltip text.
                    toolTip += "\n" + SelectedPatient.PatientWithSpecimen.Patient.GetPatientHistoricABORhForTooltip();
                }

                return toolTip;
            }
        }

        public string PatientLocationToolTip
        { 
            get 
            {
                if (SelectedPatient == null)
                {
                    return StrRes.Tooltips.Patient.LocationToolTip().ResString;
                }

                return PatientLocation.GetToolTip(GetPatientLocation(SelectedPatient.PatientGuid));
            }
        }

        /// <summary>
        /// The handler is subscribed before anything else so that a later assignment of
        /// VbecsBaseForm triggers the form hooks. The commands must exist before Refresh runs,
        /// because Refresh executes SearchCommand.
        /// </summary>
        public PatientSelectionViewModel()
        {
            LogoHeaderText = "Automated Testing - Pending Patient Orders";
            FormText = "VBECS - " + LogoHeaderText;
            PropertyChanged += PatientSelectionViewModel_PropertyChanged;

            _openSpecimenFormDictionary = new Dictionary<Guid, FrmWPFContainer>();

            _patientLocationDictionary = new Dictionary<Guid, PatientLocation>();

            OKCommand = new DelegateCommand(OnOKCommand);
            CancelCommand = new DelegateCommand(OnCancelCommand);
            SearchCommand = new DelegateCommand(OnSearchCommand);
            ClearCommand = new DelegateCommand(OnClearCommand);

            Refresh();

            Messenger.Default.Register<PendingTestReviewedEvent>(this, OnPendingTestReviewedEvent);

            LockFunction = LockFunctions.UC_115_AUTOMATED_TEST_PERFORM_UNASSIGNED_TESTS;
        }

        /// <summary>
        /// Undoes the Messenger registration and the PropertyChanged and FormClosed subscriptions
        /// made by the constructor and the property handler. After this, a closed form no longer
        /// leaves this view model reacting to review events.
        /// </summary>
        private void VbecsBaseForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            if (VbecsBaseForm != null)
            {
                Messenger.Default.Unregister(this);
                PropertyChanged -= PatientSelectionViewModel_PropertyChanged;
                VbecsBaseForm.FormClosed -= VbecsBaseForm_FormClosed;
            }
        }

        /// <summary>
        /// Returns the cached location for the patient. GetCurrentPatientLocation is called, and
        /// its result stored, only on the first request for that GUID.
        /// </summary>
        private PatientLocation GetPatientLocation(Guid patientGuid)
        {
            PatientLocation patientLocation;

            if (!_patientLocationDictionary.TryGetValue(patientGuid, out patientLocation))
            {
                patientLocation = PatientLocation.GetCurrentPatientLocation(patientGuid);
                _patientLocationDictionary.Add(patientGuid, patientLocation);
            }

            return patientLocation;
        }

        /// <summary>
        /// Order matters here. The selected specimen UID is remembered first, then the list is
        /// reloaded and sorted by specimen UID, the search filter is rerun, the selection is
        /// restored, and the form is closed if nothing is pending.
        /// </summary>
        private void Refresh()
        {
            // Captured before reloading, because the rebuilt PatientList contains new item
            // instances and the old selection cannot be matched by reference.
            string selectedSpecimenUid = SelectedPatient == null ? "" : SelectedPatient.PatientWithSpecimen.SpecimenUid;

            System.Collections.ObjectModel.ObservableCollection<PatientWithPendingSpecimenTestModel> patientList =
                PendingSpecimenTest.GetPatientsWithPendingSpecimenTests(LogonUser.LogonUserDivisionCode,
                                                                        PendingTestStatus.AwaitingTesting).ToObservableCollection();

            // When the query yields null, the previous PatientList and PatientFullList are kept.
            if (patientList != null)
            {
                PatientList = patientList.OrderBy(x => x.SpecimenUid).Select(s => new PatientSelectionItemViewModel(s)).ToObservableCollection();
                PatientFullList = PatientList;
            }

            // Reapplies the current search text to the reloaded rows. The search also queues a
            // reselection by PatientSpecimenGuid.
            SearchCommand.Execute();

            if (!string.IsNullOrWhiteSpace(selectedSpecimenUid))
            {
                // Matches by specimen UID among the filtered rows. If that specimen is no longer
                // pending or is filtered out, the selection becomes null.
                SelectedPatient = PatientList.FirstOrDefault(x => x.PatientWithSpecimen.SpecimenUid == selectedSpecimenUid);
            }

            if (!PatientFullList.Any() && VbecsBaseForm != null)
            {
                // Close the form as that means that there are no pending orders
                VbecsBaseForm.Close();
            }
        }


        /// <summary>
        /// Refreshes only when the reviewed list holds at least one IPendingSpecimenTestModel. A
        /// null payload, a null list or a list with no specimen tests is ignored.
        /// </summary>
        private void OnPendingTestReviewedEvent(PendingTestReviewedEvent payload)
        {
            if (payload == null || payload.PendingTestList == null)
            {
                return;
            }

            bool hasPendingSpecimen = payload.PendingTestList.Any(s => s is IPendingSpecimenTestModel);

            if (hasPendingSpecimen)
            {
                Refresh();
            }
        }

        /// <summary>
        /// The search setters do not refilter on their own, so the full list is restored directly
        /// here.
        /// </summary>
        private void OnClearCommand()
        {
            SpecimenUidSearch = string.Empty;
            PatientSearch = string.Empty;
            PatientList = PatientFullList;
        }

        /// <summary>
        /// Combines every non-empty criterion, all compared case-insensitively. The last name must
        /// start with the parsed name, the display ID with dashes removed must contain the parsed
        /// ID, and the specimen UID must start with SpecimenUidSearch. With no criteria the result
        /// is a new collection holding every row.
        /// </summary>
        private void OnSearchCommand()
        {
            Guid? patientSpecimenGuid = SelectedPatient != null ? (Guid?)SelectedPatient.PatientWithSpecimen.PatientSpecimenGuid : null;
            string patientName = "";
            string patientId = "";

            ParseSearchString(PatientSearch, out patientName, out patientId);

            // Patient text that none of the three patterns accepts gives an empty list instead of
            // being ignored. Such text therefore shows no rows even when the specimen UID box
            // alone would match.
            if (!string.IsNullOrWhiteSpace(PatientSearch) && string.IsNullOrWhiteSpace(patientName) && string.IsNullOrWhiteSpace(patientId))
            {
                PatientList = new System.Collections.ObjectModel.ObservableCollection<PatientSelectionItemViewModel>();
            }
            else
            {
                PatientList = PatientFullList.Where(x => ((string.IsNullOrWhiteSpace(patientName) || x.PatientWithSpecimen.Patient.LastName.IndexOf(patientName, StringComparison.InvariantCultureIgnoreCase) == 0) &&
                                                          (string.IsNullOrWhiteSpace(patientId) || x.PatientWithSpecimen.Patient.DisplayPatientID.Replace("-", "").IndexOf(patientId, StringComparison.InvariantCultureIgnoreCase) >= 0) &&
                                                          (string.IsNullOrWhiteSpace(SpecimenUidSearch) || x.PatientWithSpecimen.SpecimenUid.IndexOf(SpecimenUidSearch, StringComparison.InvariantCultureIgnoreCase) == 0)))
                                                   .ToObservableCollection();
            }

            // Reselects the row for the previously selected PatientSpecimenGuid if it survived the
            // filter.
            SelectPatientSpecimen(patientSpecimenGuid);
        }

        private void SelectPatientSpecimen(Guid? patientSpecimenGuid)
        {
            if (patientSpecimenGuid.HasValue)
            {
                // The assignment is queued on the dispatcher, so it runs after the current call
                // returns and after the new PatientList has been raised. When no row matches,
                // SelectedPatient is left unchanged.
                foreach (PatientSelectionItemViewModel patient in PatientList)
                {
                    if (patient.PatientWithSpecimen.PatientSpecimenGuid == patientSpecimenGuid)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { SelectedPatient = patient; }));
                    }
                }
            }
        }

        /// <summary>
        /// Upper-cases the text and tries the patterns in order: initial plus last four, then
        /// patient ID, then name. The first match wins, and text matching none leaves both outputs
        /// empty.
        /// </summary>
        private void ParseSearchString(string searchString, out string patientName, out string patientId)
        {
            patientName = string.Empty;
            patientId = string.Empty;

            if (!string.IsNullOrWhiteSpace(searchString))
            {
                Regex patientInitialAndLastFour = RegularExpressions.PatientInitialAndLastFour();
                Regex pid = RegularExpressions.PatientId();
                Regex name = RegularExpressions.PatientName();

                searchString = searchString.ToUpper();

                if (patientInitialAndLastFour.IsMatch(searchString))
                {
                    // On an initial-plus-last-four match, character 0 becomes the last-name prefix
                    // and characters 1 to 4 become the ID fragment. For example, text "A1234", if
                    // the pattern accepts it, splits into name "A" and ID "1234".
                    patientName = searchString.Substring(0, 1);
                    patientId = searchString.Substring(1, 4);
                }
                else if (pid.IsMatch(searchString))
                {
                    patientId = searchString;
                }
                else if (name.IsMatch(searchString))
                {
                    patientName = searchString;
                }
            }
        }

        /// <summary>
        /// Opens the specimen tabs form for the selected patient specimen, or brings it forward if
        /// it is already open. Nothing happens when no patient is selected.
        /// </summary>
        private void OnOKCommand()
        {
            if (SelectedPatient == null)
            {
                return;
            }

            Guid patientSpecimenGuid = SelectedPatient.PatientWithSpecimen.PatientSpecimenGuid;
            FrmWPFContainer frm;

            if (_openSpecimenFormDictionary.TryGetValue(patientSpecimenGuid, out frm))
            {
                frm.BringToFront();
                return;
            }

            frm = ViewConstructor.CreateFormAndView<SpecimenTabsView, FrmWPFContainer>();
            frm.MaximizeBox = true;
            frm.MinimizeBox = true;
            frm.WPFUserControl.DataContext = new SpecimenTabsViewModel(SelectedPatient.PatientWithSpecimen.Patient, patientSpecimenGuid, frm);

            // An Abort result right after the data context is assigned leaves the new form
            // unshown, unparented and untracked.
            if (frm.DialogResult == System.Windows.Forms.DialogResult.Abort) // If the original patient is no longer available.
            {
                return;
            }

            // The form is parented to the same MDI parent as the host form. It is hooked and
            // tracked only now, so the dictionary holds only forms that are actually shown.
            frm.MdiParent = VbecsBaseForm.MdiParent;
            frm.FormClosed += frm_FormClosed;
            _openSpecimenFormDictionary.Add(patientSpecimenGuid, frm);

            frm.Show();
        }

        /// <summary>
        /// Removes the closed form's entry, found by the PatientSpecimenGuid of its
        /// SpecimenTabsViewModel, so a later OK for that specimen opens a new form. Senders without
        /// that view model are ignored.
        /// </summary>
        private void frm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            FrmWPFContainer frm = sender as FrmWPFContainer;

            if (frm != null && frm.WPFUserControl != null)
            {
                var viewmodel = frm.WPFUserControl.DataContext as SpecimenTabsViewModel;

                if (viewmodel != null)
                {
                    if (_openSpecimenFormDictionary.Keys.Any(x => x == viewmodel.PatientSpecimenGuid))
                    {
                        _openSpecimenFormDictionary.Remove(viewmodel.PatientSpecimenGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Closing the host form also raises FormClosed, which runs VbecsBaseForm_FormClosed once
        /// that handler has been attached.
        /// </summary>
        private void OnCancelCommand()
        {
            VbecsBaseForm.Close();
        }

        private void PatientSelectionViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts only when VbecsBaseForm is set to a form. It attaches the close cleanup and
            // sets the help file for this pending orders screen.
            if (e.PropertyName == "VbecsBaseForm" && VbecsBaseForm != null)
            {
                VbecsBaseForm.FormClosed += new System.Windows.Forms.FormClosedEventHandler(VbecsBaseForm_FormClosed);
                VbecsBaseForm.SetThisHelpFile(VbecsBaseForm, StrRes.HelpFiles.UC115.AutomatedTestingPatientSelectPendingOrders());
            }
        }
    }
}
