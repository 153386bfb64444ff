/*
 * View model for a tab that lists pending blood unit tests for review. The constructor sorts the
 * incoming rows by unit ID into a display list that starts as the same collection as a full list.
 * Each search replaces the display list with a new filtered, sorted copy, while the full list
 * stays the source. Checking a row may prompt for a product code, then shows warnings and
 * exception overrides and locks the unit's status row; unchecking releases that lock. Accept and
 * Reject copy each selected row's edits into its model, persist them through PendingBloodUnitTest,
 * drop the rows from both lists, release the remaining locks and broadcast
 * PendingTestReviewedEvent.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using VBECS.Shared.AppServices;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using static renrelio.vbecs.Common.StrRes;
using renrelio.vbecs.GUI;
using renrelio.vbecs.GUI.WPF;
using WPF.PresentationLayer.Resources;
using WPF.PresentationLayer.UC115.Events;
using WPF.PresentationLayer.UC115.Views;
using DialogResult = System.Windows.Forms.DialogResult;

#endregion

namespace WPF.PresentationLayer.UC115.ViewModels
{
    public class BloodUnitTabViewModel : PendingTestViewModelBase
    {
        private readonly ILogger _logger = LogManager.Instance().LoggerLocator.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Second logger under the "SystemEvents" name; row-version failures from Accept and Reject
        /// are written here as well as to the class logger.
        /// </summary>
        private readonly ILogger _eventsLogger = LogManager.Instance().LoggerLocator.GetLogger("SystemEvents");

        #region Constructor

        public BloodUnitTabViewModel(VbecsBaseForm vbecsBaseForm,
            IEnumerable<BloodUnitItemViewModel> pendingBloodUnitAboRhViewModel,
            StringResourceItem helpFileTopic)
            : base(vbecsBaseForm, helpFileTopic)
        {
            // Rows are ordered by BloodUnitId here and again after every search, so the grid order
            // does not depend on the caller's order.
            PendingBloodUnitList = pendingBloodUnitAboRhViewModel.OrderBy(x => x.PendingBloodUnitTestModel.BloodUnitId).ToObservableCollection();
            // Both properties hold the same collection until the first search assigns a new one.
            // That is why Accept and Reject remove each row from both lists: while they are still
            // one collection, the second Remove finds nothing.
            PendingBloodUnitFullList = PendingBloodUnitList;

            // OnItemSelectedCommand takes an ISelectableTestViewModel, so the typed command item
            // is passed in through that interface.
            ItemSelectedCommand = new DelegateCommand<BloodUnitItemViewModel>(OnItemSelectedCommand);
            ProductCodeCommand = new DelegateCommand<BloodUnitItemViewModel>(OnProductCodeCommand);
            SearchCommand = new DelegateCommand(OnSearchCommand);
            ClearCommand = new DelegateCommand(OnClearCommand);
            AcceptCommand = new DelegateCommand(OnAcceptCommand);
            RejectCommand = new DelegateCommand(OnRejectCommand);
        }

        #endregion

        #region Properties

        #region ViewModel Properties
        private string _unitIdSearchText;
        private string _productCodeSearchText;
        private ObservableCollection<BloodUnitItemViewModel> _pendingBloodUnitList;

        public DelegateCommand<BloodUnitItemViewModel> ItemSelectedCommand { get; private set; }
        public DelegateCommand<BloodUnitItemViewModel> ProductCodeCommand { get; private set; }
        public DelegateCommand SearchCommand { get; private set; }
        public DelegateCommand ClearCommand { get; private set; }
        public DelegateCommand AcceptCommand { get; set; }
        public DelegateCommand RejectCommand { get; set; }

        public string UnitIdSearchText
        {
            get { return _unitIdSearchText; }
            set
            {
                _unitIdSearchText = value;
                RaisePropertyChanged(() => UnitIdSearchText);
            }
        }

        public string ProductCodeSearchText
        {
            get { return _productCodeSearchText; }
            set
            {
                _productCodeSearchText = value;
                RaisePropertyChanged(() => ProductCodeSearchText);
            }
        }

        /// <summary>
        /// Unfiltered source for every search and for IsDirty. It has no notifying setter, so
        /// Accept and Reject raise its change by hand.
        /// </summary>
        public ObservableCollection<BloodUnitItemViewModel> PendingBloodUnitFullList { get; private set; }

        /// <summary>
        /// What the grid shows. The setter raises change notification, so replacing the whole
        /// collection in a search rebinds the grid.
        /// </summary>
        public ObservableCollection<BloodUnitItemViewModel> PendingBloodUnitList
        {
            get { return _pendingBloodUnitList; }
            set
            {
                _pendingBloodUnitList = value;
                RaisePropertyChanged(() => PendingBloodUnitList);
            }
        } 
        #endregion

        #endregion

        #region Commands

        private void OnRejectCommand()
        {
            try
            {
                // Deferred query: it is re-evaluated at each use. It is used before the removal
                // loop, while the rows are still selected.
                var selectedTestViewModels = PendingBloodUnitList.Where(x => x.IsSelected);

                // One selected row with a blank or whitespace comment stops the reject before the
                // confirmation appears. With nothing selected, Any is false and the confirmation
                // still shows.
                if (selectedTestViewModels.Any(x => string.IsNullOrWhiteSpace(x.ReviewComment)))
                {
                    GuiMessenger.ShowMessageBox(ValidMsg.UC115.ReviewCommentRequired());
                    return;
                }

                if (GuiMessenger.ShowMessageBox(ConfMsg.UC115.RejectTest()) == DialogResult.Yes)
                {
                    foreach (var testViewModel in selectedTestViewModels)
                    {
                        testViewModel.PendingTestModel.ReviewComment = testViewModel.ReviewComment;
                    }

                    // ToList fixes the set of tests before the rows are removed. The same list is
                    // passed on in the event below.
                    var pendingTests = selectedTestViewModels.Select(s => s.PendingBloodUnitTestModel).ToList();

                    // If this throws RowVersionException, control jumps to the catch before any
                    // row is removed, so the lists stay as they were.
                    PendingBloodUnitTest.RejectTests(pendingTests);

                    // Remove selected pending unit test
                    for (int i = 0; i < PendingBloodUnitList.Count; i++)
                    {
                        // After a Remove, i-- keeps the index on the row that slid into the freed
                        // slot. With rows A(selected), B(selected), C: i=0 removes A, i goes back
                        // to 0 and removes B, then C is checked at i=0.
                        var item = PendingBloodUnitList[i];

                        if (item.IsSelected)
                        {
                            if (item != null && item.BloodUnitModel != null)
                            {
                                // The lock is released before removal, because the row is no
                                // longer reachable afterwards.
                                VbecsBaseForm.ReleaseLocks(new[] { item.BloodUnitModel.BloodUnitStatusGuid });
                            }

                            PendingBloodUnitList.Remove(item);
                            PendingBloodUnitFullList.Remove(item); // remove from full list
                            i--; // removed item, need to backtrack
                        }
                    }

                    // Uncheck all selected boxes
                    UncheckAll(PendingBloodUnitList);

                    // Once all rows are unchecked, every remaining displayed row's lock is
                    // released. No lock outlives the review.
                    foreach (var item in PendingBloodUnitList)
                    {
                        if (item.BloodUnitModel != null)
                        {
                            VbecsBaseForm.ReleaseLocks(new[] { item.BloodUnitModel.BloodUnitStatusGuid });
                        }
                    }

                    // Update the UI
                    RaisePropertyChanged(() => PendingBloodUnitList);
                    RaisePropertyChanged(() => PendingBloodUnitFullList);

                    // Notify controllers that pending test is reviewed
                    Messenger.Default.Send(new PendingTestReviewedEvent(pendingTests));
                }
            }
            catch (RowVersionException rve)
            {
                // The message tells the user nothing was saved. The selection and locks are left
                // as they were.
                _logger.Error(rve);
                _eventsLogger.Error(rve);

                GuiMessenger.ShowMessageBox(VbecsBaseForm, SysErrMsg.Common.DataWasNotSavedBecauseOfRowversionViolation());
            }
        }

        /// <summary>
        /// Unlike reject, accept needs no review comment.
        /// </summary>
        private void OnAcceptCommand()
        {
            try
            {
                var selectedTestViewModels = PendingBloodUnitList.Where(x => x.IsSelected);

                if (GuiMessenger.ShowMessageBox(ConfMsg.UC115.AcceptTest()) == DialogResult.Yes)
                {
                    foreach (var viewModel in selectedTestViewModels)
                    {
                        viewModel.PendingTestModel.ReviewComment = viewModel.ReviewComment;

                        // Update the pending blood unit with the new changes
                        viewModel.PendingBloodUnitTestModel.BloodUnitModel = viewModel.BloodUnitModel.Clone();
                        // Copies of the row's possibly edited unit and validation go into the
                        // models that AcceptTests receives.
                        viewModel.PendingTestModel.TestValidation = viewModel.TestValidation.Clone();
                    }

                    var pendingTests = selectedTestViewModels.Select(s => s.PendingBloodUnitTestModel).ToList();

                    // AcceptTests sets this flag by ref. If it is still false, an informational
                    // message is shown, but the accept goes on and the rows are removed.
                    bool workloadIsDefined = false;
                    PendingBloodUnitTest.AcceptTests(LogonUser.LogonUserDivisionCode, pendingTests, ref workloadIsDefined);

                    if (!workloadIsDefined)
                    {
                        GuiMessenger.ShowMessageBox(InfoMsg.UC015.BR1502_NoWorkloadDefined());
                    }

                    // Remove selected pending unit test
                    for (int i = 0; i < PendingBloodUnitList.Count; i++)
                    {
                        // Same backtracking removal as in reject: the index steps back after each
                        // Remove so no selected row is skipped.
                        var item = PendingBloodUnitList[i];

                        if (item.IsSelected)
                        {
                            if (item != null && item.BloodUnitModel != null)
                            {
                                VbecsBaseForm.ReleaseLocks(new[] { item.BloodUnitModel.BloodUnitStatusGuid });
                            }

                            PendingBloodUnitList.Remove(item);
                            PendingBloodUnitFullList.Remove(item); // remove from full list
                            i--; // removed item, need to backtrack
                        }
                    }

                    // Uncheck all selected boxes
                    UncheckAll(PendingBloodUnitList);

                    // Every remaining displayed row has its lock released, matching the reject
                    // path.
                    foreach (var item in PendingBloodUnitList)
                    {
                        if (item.BloodUnitModel != null)
                        {
                            VbecsBaseForm.ReleaseLocks(new[] { item.BloodUnitModel.BloodUnitStatusGuid });
                        }
                    }

                    // Update the UI
                    RaisePropertyChanged(() => PendingBloodUnitList);
                    RaisePropertyChanged(() => PendingBloodUnitFullList);

                    // Notify controllers that pending test is accepted
                    Messenger.Default.Send(new PendingTestReviewedEvent(pendingTests));
                }
            }
            catch (RowVersionException rve)
            {
                _logger.Error(rve);
                _eventsLogger.Error(rve);

                GuiMessenger.ShowMessageBox(VbecsBaseForm, SysErrMsg.Common.DataWasNotSavedBecauseOfRowversionViolation());
            }
        }

        /// <summary>
        /// Clearing both criteria makes the search below take its no-criteria branch, which
        /// restores the whole list in sorted order.
        /// </summary>
        private void OnClearCommand()
        {
            UnitIdSearchText = string.Empty;
            ProductCodeSearchText = string.Empty;

            OnSearchCommand();
        }

        /// <summary>
        /// First unchecks and unlocks the displayed rows, so no hidden row keeps a selection or a
        /// lock.
        /// </summary>
        private void OnSearchCommand()
        {
            UncheckAll(PendingBloodUnitList);

            // Removing search criteria locks
            foreach (var item in PendingBloodUnitList)
            {
                if (item.BloodUnitModel != null)
                {
                    VbecsBaseForm.ReleaseLocks(new[] { item.BloodUnitModel.BloodUnitStatusGuid });
                }
            }

            IEnumerable<BloodUnitItemViewModel> filteredResults;
            // Both criteria match as case-insensitive substrings. For example, "w12" matches unit
            // "W1234". A row without a BloodUnitModel is dropped whenever a product code is
            // searched.
            if (!string.IsNullOrWhiteSpace(UnitIdSearchText) && !string.IsNullOrWhiteSpace(ProductCodeSearchText))
            {
                filteredResults = PendingBloodUnitFullList.Where(x => x.PendingBloodUnitTestModel.BloodUnitId.IndexOf(UnitIdSearchText, StringComparison.InvariantCultureIgnoreCase) >= 0 &&
                                                           (x.PendingBloodUnitTestModel.BloodUnitModel != null) &&
                                                           (x.PendingBloodUnitTestModel.BloodUnitModel.ProductCode.IndexOf(ProductCodeSearchText, StringComparison.InvariantCultureIgnoreCase) >= 0));
            }
            else if (!string.IsNullOrWhiteSpace(UnitIdSearchText))
            {
                filteredResults = PendingBloodUnitFullList.Where(x => x.PendingBloodUnitTestModel.BloodUnitId.IndexOf(UnitIdSearchText, StringComparison.InvariantCultureIgnoreCase) >= 0);
            }
            else if (!string.IsNullOrWhiteSpace(ProductCodeSearchText))
            {
                filteredResults = PendingBloodUnitFullList.Where(x => (x.PendingBloodUnitTestModel.BloodUnitModel != null) &&
                                                           (x.PendingBloodUnitTestModel.BloodUnitModel.ProductCode.IndexOf(ProductCodeSearchText, StringComparison.InvariantCultureIgnoreCase) >= 0));
            }
            else
            {
                // No usable criteria: every row of the full list is shown, as a new collection.
                filteredResults = PendingBloodUnitFullList.ToList();
            }
            // Assigns a new collection, so from here on the display list and the full list are
            // separate collections.
            PendingBloodUnitList = filteredResults.OrderBy(x => x.PendingBloodUnitTestModel.BloodUnitId).ToObservableCollection();
        }

        /// <summary>
        /// Runs both when a row is checked and when it is unchecked. IsSelected already holds the
        /// new state.
        /// </summary>
        public void OnItemSelectedCommand(ISelectableTestViewModel selectableTest)
        {
            ToggleCheckBoxesEnabledState(selectableTest, PendingBloodUnitList);

            var unitViewModel = selectableTest as BloodUnitItemViewModel;
            if (unitViewModel == null)
            {
                return;
            }

            // Check if the unit exists in the VBECS inventory
            if (unitViewModel != null && unitViewModel.BloodUnitModel == null)
            {
                // A row with no unit model gets the product-code prompt. If the dialog leaves it
                // without a unit, the row is unchecked, and the branches below then do nothing
                // because IsSelected is false and the model is null.
                PromptForBloodUnit(unitViewModel);

                // If still no blood unit then uncheck the test
                if (unitViewModel.BloodUnitModel == null)
                {
                    UncheckSelectedTest(selectableTest);
                }

            }

            if (unitViewModel != null && selectableTest.IsSelected)
            {
                // Prompt user of all warning messages
                unitViewModel.PromptUserWithWarnings(VbecsBaseForm);

                unitViewModel.PromptForExceptionOverrides(VbecsBaseForm);

                // Any exception override left unprocessed cancels the selection.
                if (!unitViewModel.AreAllExceptionOverridesProcessed())
                {
                    UncheckSelectedTest(selectableTest);
                    return;
                }

                // If the status lock cannot be taken, the row is unchecked so that no row stays
                // selected without its lock.
                if (!VbecsBaseForm.SetLocks(new[] { unitViewModel.BloodUnitModel.BloodUnitStatusGuid }))
                {
                    UncheckSelectedTest(selectableTest);
                    return;
                }
            }
            else if (unitViewModel != null && unitViewModel.BloodUnitModel != null)
            {
                // Row unchecked: its lock is released.
                VbecsBaseForm.ReleaseLocks(new[] { unitViewModel.BloodUnitModel.BloodUnitStatusGuid });
            }
        }

        /// <summary>
        /// Reverts a selection: it clears the flag, releases the row's lock and queues a second
        /// reset to run after the current dispatcher work.
        /// </summary>
        private void UncheckSelectedTest(ISelectableTestViewModel selectableTest)
        {
            // Restore checkbox to be unchecked
            selectableTest.IsSelected = false;

            var bloodUnitItem = selectableTest as BloodUnitItemViewModel;
            if (bloodUnitItem != null && bloodUnitItem.BloodUnitModel != null)
            {
                VbecsBaseForm.ReleaseLocks(new[] { bloodUnitItem.BloodUnitModel.BloodUnitStatusGuid });
            }

            // Hack to make datagrid refresh properly
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Repeats the reset and the enabled-state toggle once the current input has been
                // handled, so the grid shows the row unchecked.
                selectableTest.IsSelected = false;
                ToggleCheckBoxesEnabledState(selectableTest, PendingBloodUnitList);
            }));
        }

        /// <summary>
        /// Lets the user change a row's product code without checking it first. The selection is
        /// reset only if the validation status changes.
        /// </summary>
        private void OnProductCodeCommand(BloodUnitItemViewModel selectedUnit)
        {
            PromptForBloodUnit(selectedUnit);
        }

        /// <summary>
        /// Does nothing for null. It records the validation status before the dialog and compares
        /// it after a unit is picked.
        /// </summary>
        private void PromptForBloodUnit(BloodUnitItemViewModel selectedUnit)
        {
            if (selectedUnit != null)
            {
                var originalTestValidationStatus = TestValidationStatus.None;
                if (selectedUnit.TestValidation != null)
                {
                    originalTestValidationStatus = selectedUnit.TestValidation.TestValidationStatus;
                }


                var productCodeForm = ViewConstructor.CreateFormAndView<BloodUnitProductCodeView, FrmWPFContainer>();
                // The dialog gets the row's unit ID and current unit model. It returns its choice
                // through SelectedBloodUnit.
                var viewModel = new BloodUnitProductCodeViewModel(selectedUnit.PendingBloodUnitTestModel.BloodUnitId, selectedUnit.BloodUnitModel, productCodeForm)
                {
                    LogoHeaderText = "Select Product Code"
                };
                productCodeForm.WPFUserControl.DataContext = viewModel;

                // Only OK with a chosen unit changes the row. Cancel, or OK with nothing chosen,
                // leaves it as it was.
                if (productCodeForm.ShowDialogFromLockedParent(VbecsBaseForm) == DialogResult.OK)
                {
                    if (viewModel.SelectedBloodUnit != null)
                    {
                        // Overwrite existing bloodunit once it's selected
                        selectedUnit.BloodUnitModel = viewModel.SelectedBloodUnit.Clone();

                        // Check if validation status change
                        // If it changes, all boxes are unchecked and only this unit is checked again
                        if (selectedUnit.TestValidation == null || originalTestValidationStatus != selectedUnit.TestValidation.TestValidationStatus)
                        {
                            // Every row is unchecked and unlocked. Then this row is re-selected
                            // through OnItemSelectedCommand, so warnings, overrides and locking
                            // run again for the new unit. Because BloodUnitModel is now set, that
                            // call does not prompt again.
                            UncheckAll(PendingBloodUnitList);

                            foreach (var item in PendingBloodUnitList)
                            {
                                if (item.BloodUnitModel != null)
                                {
                                    VbecsBaseForm.ReleaseLocks(new[] { item.BloodUnitModel.BloodUnitStatusGuid });
                                }
                            }
                            // Hack to make datagrid refresh properly
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                selectedUnit.IsSelected = true;
                                OnItemSelectedCommand(selectedUnit);
                            }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the full list, so a changed row hidden by the current filter still counts.
        /// </summary>
        public bool IsDirty()
        {
            return PendingBloodUnitFullList.Any(item => item.IsDirty());
        }

        #endregion
    }
}
