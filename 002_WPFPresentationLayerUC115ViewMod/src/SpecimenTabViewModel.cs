/*
 * Drives a tab that lists a patient's pending specimen tests, lets the user select some, and
 * accepts or rejects the selected ones through PendingSpecimenTest. After either action it removes
 * those items from the list and sends a PendingTestReviewedEvent. Selection goes through
 * OnItemSelectedCommand, which updates which checkboxes are enabled, asks for a blood unit on
 * crossmatch items that lack one, and runs warning and exception-override prompts, unchecking the
 * item when a step is not completed. The reflex-order and transfusion-requirement commands first
 * check the user's authorization, then open WinForms forms as MDI children of the host form's
 * parent. PendingSpecimenList is the state every command reads and changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using VBECS.Shared.AppServices;
using renrelio;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using static renrelio.vbecs.Common.StrRes;
using renrelio.vbecs.GUI;
using renrelio.vbecs.GUI.WPF;
using Resources = WPF.PresentationLayer.Resources;
using WPF.PresentationLayer.UC115.Events;
using DialogResult = System.Windows.Forms.DialogResult;
using FormWindowState = System.Windows.Forms.FormWindowState;


namespace WPF.PresentationLayer.UC115.ViewModels
{
    public class SpecimenTabViewModel : PendingTestViewModelBase
    {
        #region Fields

        /// <summary>
        /// Backing field for the bound list: SetPendingSpecimenList replaces it as a whole, and
        /// accept and reject remove items from it in place.
        /// </summary>
        private ObservableCollection<SpecimenItemViewModel> _pendingSpecimenList;
        /// <summary>
        /// Logger named after this class's type, found by reflection; together with the
        /// "SystemEvents" logger below it records row-version failures on accept and reject.
        /// </summary>
        private readonly ILogger _logger = VBECS.Shared.AppServices.LogManager.Instance().LoggerLocator.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ILogger _eventsLogger = LogManager.Instance().LoggerLocator.GetLogger("SystemEvents");

        #endregion

        #region Properties

        /// <summary>
        /// Its PatientGuid is used to build the Patient passed to the transfusion-requirements form
        /// and to build ordered units when crossmatches are accepted; the instance itself goes to
        /// the caution-tag form.
        /// </summary>
        public Patient Patient { get; private set; }

        public DelegateCommand<SpecimenItemViewModel> ItemSelectedCommand { get; private set; }
        public DelegateCommand AcceptCommand { get; set; }
        public DelegateCommand RejectCommand { get; set; }
        public DelegateCommand OrderReflexCommand { get; private set; }
        public DelegateCommand NewSIorTRCommand { get; private set; }

        /// <summary>
        /// The setter raises a property-change notification so bindings pick up a replacement
        /// collection, not only changes inside it.
        /// </summary>
        public ObservableCollection<SpecimenItemViewModel> PendingSpecimenList
        {
            get { return _pendingSpecimenList; }
            private set
            {
                _pendingSpecimenList = value;
                RaisePropertyChanged(() => PendingSpecimenList);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The list is set before the commands are created, so it is already populated by the time
        /// any command can be bound and run.
        /// </summary>
        public SpecimenTabViewModel(Patient patient, string specimenUid, VbecsBaseForm vbecsBaseForm, IEnumerable<SpecimenItemViewModel> pendingSpecimenItemList,
                                    StringResourceItem helpFileTopic)
            : base(vbecsBaseForm, helpFileTopic)
        {
            Patient = patient;

            SetPendingSpecimenList(pendingSpecimenItemList);

            ItemSelectedCommand = new DelegateCommand<SpecimenItemViewModel>(OnItemSelectedCommand);
            AcceptCommand = new DelegateCommand(OnAcceptCommand);
            RejectCommand = new DelegateCommand(OnRejectCommand);
            OrderReflexCommand = new DelegateCommand(OnOrderReflexCommand);
            NewSIorTRCommand = new DelegateCommand(OnNewSIorTRCommand);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sorts newest tested first: items tested at 09:00 and 11:00 come out with the 11:00 item
        /// first. A null input leaves the list null rather than empty.
        /// </summary>
        public void SetPendingSpecimenList(IEnumerable<SpecimenItemViewModel> pendingSpecimenItemList)
        {
            if (pendingSpecimenItemList != null)
            {
                PendingSpecimenList = pendingSpecimenItemList.OrderByDescending(x => x.PendingSpecimenTestModel.TestedDateTime)
                    .ToObservableCollection();
            }
            else
            {
                PendingSpecimenList = null;
            }
        }

        /// <summary>
        /// Requires the same function code as the transfusion-requirements command; users without
        /// it get a privilege message and no form.
        /// </summary>
        private void OnOrderReflexCommand()
        {
            if (VbecsBaseForm.IsCurrentUserAuthorizedForFunction(FunctionCode.ED_SPECIMENREFLEX))
            {
                ArrayList orderedTests = new ArrayList();
                ArrayList orderedTestGuids = new ArrayList();

                //instantiate all but duplicate OrderedTests
                for (int i = 0; i < PendingSpecimenList.Count; i++)
                {
                    // Keeps only the first OrderedTest for each OrderedTestGuid, in list order:
                    // three items that share two ordered tests give two entries.
                    if (!orderedTestGuids.Contains(PendingSpecimenList[i].PendingSpecimenTestModel.OrderedTest.OrderedTestGuid))
                    {
                        orderedTestGuids.Add(PendingSpecimenList[i].PendingSpecimenTestModel.OrderedTest.OrderedTestGuid);
                        orderedTests.Add(PendingSpecimenList[i].PendingSpecimenTestModel.OrderedTest);
                    }
                }

                // Only crossmatch items that carry a component GUID contribute, and each becomes a
                // new OrderedComponent; this list is not de-duplicated the way the ordered tests
                // are.
                var orderedComponents = PendingSpecimenList.Select(x => x.PendingSpecimenTestModel as PendingSpecimenXMatchModel)
                    .Where(w => w != null && w.OrderedComponentGuid != null)
                    .Select(s => new OrderedComponent((Guid)s.OrderedComponentGuid))
                    .ToArrayList();

                bool readOnly = true;
                // The form reports through readOnly whether it can be used. It is shown only when
                // readOnly has been set to false, so the flag starts as true; otherwise it is disposed.
                var frmOrderSpecimenReflex = new FrmOrderSpecimenReflex(orderedTests, orderedComponents, ref readOnly);

                if (!readOnly)
                {
                    // The MDI parent is set before the form is shown so it opens inside the main
                    // window; maximizing happens after it is shown.
                    frmOrderSpecimenReflex.MdiParent = VbecsBaseForm.MdiParent;

                    frmOrderSpecimenReflex.ShowFromLockedParent(VbecsBaseForm);

                    frmOrderSpecimenReflex.WindowState = FormWindowState.Maximized;
                }
                else
                {
                    frmOrderSpecimenReflex.Dispose();
                }
            }
            else
            {
                GuiMessenger.ShowMessageBox(SysErrMsg.Common.InsufficientSecurityPrivileges("perform this function"));
            }
        }

        /// <summary>
        /// Passes a Patient newly built from the GUID, not the tab's own instance. A form that sets
        /// DialogResult to Abort while being constructed is disposed and never shown.
        /// </summary>
        private void OnNewSIorTRCommand()
        {
            if (VbecsBaseForm.IsCurrentUserAuthorizedForFunction(FunctionCode.ED_SPECIMENREFLEX))
            {
                var frmDefineTransfusionReqs = new FrmDefineTransfusionReqs(new Patient(Patient.PatientGuid));

                if (frmDefineTransfusionReqs.DialogResult != DialogResult.Abort)
                {
                    frmDefineTransfusionReqs.MdiParent = VbecsBaseForm.MdiParent;

                    frmDefineTransfusionReqs.ShowFromLockedParent(VbecsBaseForm, true);

                    frmDefineTransfusionReqs.WindowState = FormWindowState.Maximized;
                }
                else
                {
                    frmDefineTransfusionReqs.Dispose();
                }
            }
            else
            {
                GuiMessenger.ShowMessageBox(SysErrMsg.Common.InsufficientSecurityPrivileges("perform this function"));
            }
        }

        /// <summary>
        /// Every selected item needs a non-blank review comment. A single empty or whitespace
        /// comment stops the whole reject before the confirmation prompt appears.
        /// </summary>
        private void OnRejectCommand()
        {
            try
            {
                // A deferred query: it is re-evaluated against the live list each time it is
                // enumerated, and it sees each item's IsSelected flag as it is at that moment.
                IEnumerable<SpecimenItemViewModel> selectedTests = PendingSpecimenList.Where(x => x.IsSelected);
                if (selectedTests.Any(x => string.IsNullOrWhiteSpace(x.ReviewComment)))
                {
                    GuiMessenger.ShowMessageBox(ValidMsg.UC115.ReviewCommentRequired());
                    return;
                }

                //// confirmation
                if (GuiMessenger.ShowMessageBox(ConfMsg.UC115.RejectTest()) == DialogResult.Yes)
                {
                    // Turned into a list before any items are removed; if the lazy query were read
                    // after removal, it would return nothing.
                    var modelsToReject = selectedTests.Select(s => s.PendingSpecimenTestModel).ToList();
                    foreach (var selectedTest in selectedTests)
                    {
                        // Copies the comment typed in the view into the model, so RejectTests
                        // receives it.
                        selectedTest.PendingTestModel.ReviewComment = selectedTest.ReviewComment;
                    }

                    PendingSpecimenTest.RejectTests(modelsToReject);

                    // remove from list
                    for (int i = 0; i < PendingSpecimenList.Count; i++)
                    {
                        // If items at indices 1 and 2 are both selected, removing index 1 moves
                        // the second into slot 1, and stepping back makes the loop examine slot 1
                        // again.
                        SpecimenItemViewModel pt = PendingSpecimenList[i];
                        if (pt.IsSelected)
                        {
                            PendingSpecimenList.Remove(pt);
                            i--; //// used i-- because we removed an element from the array and this could mess up the for loop
                        }
                    }

                    // Clears any remaining selection, then raises the notification again even
                    // though the collection reference has not changed.
                    UncheckAll(PendingSpecimenList);
                    RaisePropertyChanged(() => PendingSpecimenList);

                    // Other views learn which models were reviewed; the event carries the rejected
                    // models with a false flag.
                    Resources.Messenger.Default.Send(new PendingTestReviewedEvent(modelsToReject, false));
                }
            }
            catch (RowVersionException ex)
            {
                _logger.Error(ex);
                _eventsLogger.Error(ex);
                GuiMessenger.ShowMessageBox(VbecsBaseForm, SysErrMsg.Common.DataWasNotSavedBecauseOfRowversionViolation());
            }
        }

        private void OnAcceptCommand()
        {
            try
            {
                IEnumerable<SpecimenItemViewModel> selectedTests = PendingSpecimenList.Where(x => x.IsSelected);

                // The default confirmation is replaced by the ABO/Rh save message when any
                // selected item is an ABO/Rh test.
                StringResourceItem message = ConfMsg.UC115.AcceptTest();
                if (selectedTests.Any(x => x.PendingTestModel is PendingSpecimenAboRhModel))
                {
                    message = ConfMsg.UC056.SaveAboRh();
                }

                //// confirmation
                if (GuiMessenger.ShowMessageBox(message) == DialogResult.Yes)
                {
                    //// set the modified fields
                    foreach (SpecimenItemViewModel currSelectedTest in selectedTests)
                    {
                        currSelectedTest.PendingTestModel.ReviewComment = currSelectedTest.ReviewComment;
                        // Receives a clone, so later edits to the view model's validation do not
                        // change the model being submitted.
                        currSelectedTest.PendingTestModel.TestValidation = currSelectedTest.TestValidation.Clone();

                        // For crossmatch items, the chosen interpretation and blood unit are
                        // copied onto the model before the accept.
                        SpecimenXMatchItemViewModel xMatch = currSelectedTest as SpecimenXMatchItemViewModel;
                        if (xMatch != null && xMatch.PendingSpecimenXMatchModel != null)
                        {
                            // Overwrites the existing interpretation object in place only when
                            // both interpretations exist and their result IDs differ.
                            if (xMatch.PendingSpecimenXMatchModel.XMInterp != null && xMatch.SelectedXMatchInterp != null &&
                                xMatch.PendingSpecimenXMatchModel.XMInterp.TestResultId != xMatch.SelectedXMatchInterp.TestResultId)
                            {
                                PendingTestResultModel interp = xMatch.PendingSpecimenXMatchModel.XMInterp;
                                interp.TestResultId = xMatch.SelectedXMatchInterp.TestResultId;
                                interp.TestResultText = xMatch.SelectedXMatchInterp.TestResultText;
                            }

                            if (xMatch.BloodUnitModel != null)
                            {
                                // The model gets a clone of the chosen unit. An OrderedUnit is
                                // built from the unit GUID and the patient GUID, and its GUID,
                                // selected date and row version are copied into a new
                                // OrderedUnitModel.
                                xMatch.PendingSpecimenXMatchModel.BloodUnitModel = xMatch.BloodUnitModel.Clone();
                                var orderedUnit = new OrderedUnit(xMatch.BloodUnitModel.BloodUnitGuid, Patient.PatientGuid);
                                xMatch.PendingSpecimenXMatchModel.OrderedUnitModel =
                                    new OrderedUnitModel(orderedUnit.OrderedUnitGuid, orderedUnit.SelectedDate, orderedUnit.RowVersion);
                            }
                        }
                    }

                    // Taken as a list before removal for the same reason as in reject; it is also
                    // passed on to the label prompt and the event.
                    var pendingTestModelList = selectedTests.Select(s => s.PendingSpecimenTestModel).ToList();
                    var workloadDefined = false;
                    // workloadDefined is passed by ref and set by AcceptTests. The message below is
                    // shown when it comes back false.
                    PendingSpecimenTest.AcceptTests(LogonUser.LogonUserDivisionCode, pendingTestModelList, ref workloadDefined);
                    // AcceptTests runs in full either way; the missing-workload notice is only
                    // informational.
                    if (!workloadDefined)
                    {
                        GuiMessenger.ShowMessageBox(InfoMsg.UC015.BR1502_NoWorkloadDefined());
                    }

                    // remove from list
                    for (int i = 0; i < PendingSpecimenList.Count; i++)
                    {
                        SpecimenItemViewModel pt = PendingSpecimenList[i];
                        if (pt.IsSelected)
                        {
                            PendingSpecimenList.Remove(pt);
                            i--;
                        }
                    }

                    UncheckAll(PendingSpecimenList);
                    RaisePropertyChanged(() => PendingSpecimenList);

                    // Only the crossmatch models are passed on, and only after the list has been
                    // updated.
                    PromptToPrintXMLabelsIfNeeded(pendingTestModelList.Select(s => s as PendingSpecimenXMatchModel).Where(x => x != null).ToList());

                    Resources.Messenger.Default.Send(new PendingTestReviewedEvent(pendingTestModelList, false));
                }
            }
            catch (RowVersionException ex)
            {
                _logger.Error(ex);
                _eventsLogger.Error(ex);
                GuiMessenger.ShowMessageBox(VbecsBaseForm, SysErrMsg.Common.DataWasNotSavedBecauseOfRowversionViolation());
            }
        }

        private void PromptToPrintXMLabelsIfNeeded(List<PendingSpecimenXMatchModel> pendingXMTestModelList)
        {
            if (pendingXMTestModelList != null)
            {
                // Keeps units whose interpretation result ID is "C" or "G" and that have both a
                // blood unit and an interpretation. The query is lazy, so it runs once for Any and
                // again for ToArrayList.
                var bloodUnitGuidList = pendingXMTestModelList.Where(x => x.BloodUnitModel != null && x.XMInterp != null &&
                                                                          (x.XMInterp.TestResultId == "C" || x.XMInterp.TestResultId == "G"))
                    .Select(s => s.BloodUnitModel.BloodUnitGuid);

                // No prompt appears when no unit qualifies; the caution-tag form opens only after
                // the user confirms.
                if (bloodUnitGuidList.Any() && GuiMessenger.ShowMessageBox(ConfMsg.UC040.PrintBTRFandCautionTag()) == DialogResult.Yes)
                {
                    var cautionTagByPatient = new FrmPrintCautionTagByPatient(Patient, bloodUnitGuidList.ToArrayList());
                    // The form is shown without blocking and only when it reports itself valid;
                    // otherwise it is left unshown.
                    if (cautionTagByPatient.IsValid)
                    {
                        cautionTagByPatient.MdiParent = VbecsBaseForm.MdiParent;
                        cautionTagByPatient.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Steps run in order: enabled state, the blood-unit prompt for crossmatches, then warnings
        /// and overrides. Each later step is skipped once an earlier one has unchecked the item.
        /// </summary>
        public void OnItemSelectedCommand(ISelectableTestViewModel selectableTest)
        {
            ToggleCheckBoxesEnabledState(selectableTest, PendingSpecimenList);

            //// when the user selects an XMatch, prompt for unit info if unit has not been determined
            var selectedXMatch = selectableTest as SpecimenXMatchItemViewModel;
            // If the user closes the prompt without choosing a unit, the crossmatch cannot stay
            // selected.
            if (selectedXMatch != null && selectedXMatch.BloodUnitModel == null)
            {
                PromptForBloodUnit(selectedXMatch);
                if (selectedXMatch.BloodUnitModel == null)
                {
                    UncheckSelectedTest(selectableTest);
                }
            }

            var selectedSpecimenTestItem = selectableTest as SpecimenItemViewModel;
            // Checked again here because the blood-unit step may already have cleared IsSelected.
            if (selectedSpecimenTestItem != null && selectableTest != null && selectableTest.IsSelected)
            {
                selectedSpecimenTestItem.PromptUserWithWarnings(VbecsBaseForm);
                selectedSpecimenTestItem.PromptForExceptionOverrides(VbecsBaseForm);

                // An item with any exception override left unprocessed is unchecked, so it cannot
                // be accepted.
                if (!selectedSpecimenTestItem.AreAllExceptionOverridesProcessed())
                {
                    UncheckSelectedTest(selectableTest);
                }
            }
        }

        /// <summary>
        /// Clears the flag right away so later checks in the current handler see it unselected.
        /// </summary>
        private void UncheckSelectedTest(ISelectableTestViewModel selectableTest)
        {
            selectableTest.IsSelected = false;
            // Queued on the dispatcher so it runs after the current checkbox update finishes; it
            // clears the flag again and recomputes which checkboxes are enabled.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                                  {
                                                                      //// toggling of the "enabled" flags works correctly after the checkbox is rechecked/validated
                                                                      selectableTest.IsSelected = false;
                                                                      ToggleCheckBoxesEnabledState(selectableTest, PendingSpecimenList);
                                                                  }));
        }

        /// <summary>
        /// Returns true as soon as any item reports changes; an empty list returns false.
        /// </summary>
        public bool IsDirty()
        {
            foreach (SpecimenItemViewModel itemViewModel in PendingSpecimenList)
            {
                if (itemViewModel.IsDirty())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Displays a product code dialog when no blood unit has been determined, in which the user can
        /// select a blood unit before accepting the xmatch.
        /// </summary>
        /// <param name="selectedTest">The crossmatch test that needs a blood unit.</param>
        private void PromptForBloodUnit(SpecimenXMatchItemViewModel selectedTest)
        {
            if (selectedTest != null)
            {
                // Records the status before the dialog opens, so a change made while choosing the
                // unit can be detected afterwards.
                TestValidationStatus wasTestValidationStatus = TestValidationStatus.NotValidated;
                if (selectedTest.TestValidation != null)
                {
                    wasTestValidationStatus = selectedTest.TestValidation.TestValidationStatus;
                }

                if (selectedTest.PendingSpecimenXMatchModel != null)
                {
                    var productCodeForm = ViewConstructor.CreateFormAndView<WPF.PresentationLayer.UC115.Views.BloodUnitProductCodeView, FrmWPFContainer>();

                    var vm = new BloodUnitProductCodeViewModel(selectedTest.PendingSpecimenXMatchModel.BloodUnitId, selectedTest.PendingSpecimenXMatchModel.SpecimenUid,
                        selectedTest.BloodUnitModel, productCodeForm);
                    vm.LogoHeaderText = "Select Product Code";
                    productCodeForm.WPFUserControl.DataContext = vm;

                    //// OK result means that unit was validated. Cancel means use did not validate unit, and so the test should be removed from list to accept.
                    if (productCodeForm.ShowDialogFromLockedParent(VbecsBaseForm, false) == DialogResult.OK && vm.SelectedBloodUnit != null)
                    {
                        selectedTest.BloodUnitModel = vm.SelectedBloodUnit.Clone();
                        // When validation is missing or its status has changed, all selections are
                        // cleared. Re-selecting this test is then queued, which runs
                        // OnItemSelectedCommand again; the unit is now set, so that second pass
                        // skips this prompt and goes straight to warnings and overrides.
                        if (selectedTest.TestValidation == null || wasTestValidationStatus != selectedTest.TestValidation.TestValidationStatus)
                        {
                            UncheckAll(PendingSpecimenList);
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                selectedTest.IsSelected = true;
                                OnItemSelectedCommand(selectedTest);
                            }));
                        }
                    }
                }
            }
        }

        #endregion
    }
}
