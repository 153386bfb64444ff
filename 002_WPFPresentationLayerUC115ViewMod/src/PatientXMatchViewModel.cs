/*
 * Drives the crossmatch tab. SpecimenTabViewModel handles the rows, and ProductCodeCommand lets
 * the user choose a product code for a row's blood unit in a modal dialog. After OK with a chosen
 * unit, the row gets that unit's clone. If this changes the row's validation status, every row is
 * unchecked and the row is reselected through OnItemSelectedCommand.
 */
using System.Collections.Generic;
using System.Windows;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using renrelio.vbecs.GUI;
using renrelio.vbecs.GUI.WPF;
using WPF.PresentationLayer.UC115.Views;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    public class PatientXMatchViewModel : SpecimenTabViewModel
    {
        /// <summary>
        /// Bound per row, and receives the row whose product code is being chosen. A null row does
        /// nothing.
        /// </summary>
        public DelegateCommand<SpecimenXMatchItemViewModel> ProductCodeCommand { get; private set; }

        public PatientXMatchViewModel(Patient patient,
                                      string specimentUid,
                                      VbecsBaseForm vbecsBaseForm,
                                      IEnumerable<SpecimenXMatchItemViewModel> pendingSpecimenTestList)
            : base(patient, specimentUid, vbecsBaseForm, pendingSpecimenTestList, StrRes.HelpFiles.UC115.AutomatedTestingPatientXMatchTab())
        {
            ProductCodeCommand = new DelegateCommand<SpecimenXMatchItemViewModel>(OnProductCodeCommand);
        }

        private void OnProductCodeCommand(SpecimenXMatchItemViewModel selectedUnit)
        {
            PromptForBloodUnit(selectedUnit);
        }

        private void PromptForBloodUnit(SpecimenXMatchItemViewModel selectedUnit)
        {
            if (selectedUnit == null)
            {
                return;
            }

            // A row without validation counts as valid, before and after the product code is set.
            TestValidationStatus oldTestValidationStatus = TestValidationStatus.ValidTest;

            if (selectedUnit.TestValidation != null)
            {
                oldTestValidationStatus = selectedUnit.TestValidation.TestValidationStatus;
            }

            // The dialog is built from the row's blood unit ID, specimen UID and current
            // BloodUnitModel.
            FrmWPFContainer bloodUnitProductCodeForm = ViewConstructor.CreateFormAndView<BloodUnitProductCodeView, FrmWPFContainer>();

            BloodUnitProductCodeViewModel bloodUnitProductCodeViewModel =
                new BloodUnitProductCodeViewModel(selectedUnit.PendingSpecimenXMatchModel.BloodUnitId, selectedUnit.PendingSpecimenTestModel.SpecimenUid, selectedUnit.BloodUnitModel, bloodUnitProductCodeForm);
            bloodUnitProductCodeViewModel.LogoHeaderText = "Select Product Code";

            bloodUnitProductCodeForm.WPFUserControl.DataContext = bloodUnitProductCodeViewModel;

            // The dialog opens modally over the locked host form. Cancelling, or OK without a
            // chosen unit, leaves the row untouched.
            if (bloodUnitProductCodeForm.ShowDialogFromLockedParent(VbecsBaseForm, false) == System.Windows.Forms.DialogResult.OK)
            {
                if (bloodUnitProductCodeViewModel.SelectedBloodUnit != null)
                {
                    // The new unit is assigned before the comparison below, because the comparison
                    // reads the row's validation status after the change.
                    selectedUnit.BloodUnitModel = bloodUnitProductCodeViewModel.SelectedBloodUnit.Clone();

                    // A missing validation on either side counts as ValidTest. For example,
                    // ValidTest before and another status afterwards triggers reselection, while
                    // two missing validations do not.
                    if (oldTestValidationStatus != (selectedUnit.TestValidation?.TestValidationStatus ?? TestValidationStatus.ValidTest))
                    {
                        // Rows are unchecked first. Setting IsSelected and calling
                        // OnItemSelectedCommand is queued on the dispatcher, so both run after
                        // this call returns, once the other rows have been cleared.
                        UncheckAll(PendingSpecimenList);
                        Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            selectedUnit.IsSelected = true;
                            OnItemSelectedCommand(selectedUnit);
                        }));
                    }
                }
            }
        }
    }
}
