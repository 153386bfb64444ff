/*
 * Dialog view model that lists the division's blood units with the given unit id and preselects
 * the one matching the passed unit model. Two commands set the hosting Windows Forms container's
 * DialogResult to OK or Cancel and close it. SelectedBloodUnit holds the choice when the form
 * closes.
 */
using System.Collections.Generic;
using System.Linq;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using renrelio.vbecs.GUI.WPF;
using DialogResult = System.Windows.Forms.DialogResult;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    /// <summary>
    /// Lets the user choose, among the inventory units with the unit id, the one (product code)
    /// the test was made on. OK closes the dialog with OK, Cancel with Cancel.
    /// </summary>
    public class BloodUnitProductCodeViewModel : ViewModelBase
    {
        private BloodUnitModel _selectedBloodUnit;

        public BloodUnitProductCodeViewModel(string bloodUnitId, string specimenUid, BloodUnitModel bloodUnitModel, FrmWPFContainer form)
            : this(bloodUnitId, bloodUnitModel, form)
        {
        }

        public BloodUnitProductCodeViewModel(string bloodUnitId, BloodUnitModel bloodUnitModel, FrmWPFContainer form)
        {
            VbecsBaseForm = form;
            // The lookup uses the logged-on user's division code with the unit id, so a unit with
            // the same id in another division is not listed.
            BloodUnitList = BloodUnitModel.GetBloodUnits(LogonUser.LogonUserDivisionCode, bloodUnitId);
            // Matches on BloodUnitGuid; a null model or no match leaves the selection null.
            SelectedBloodUnit = BloodUnitList.FirstOrDefault(x => bloodUnitModel != null && x.BloodUnitGuid == bloodUnitModel.BloodUnitGuid);
            OKCommand = new DelegateCommand(() => close(DialogResult.OK));
            CancelCommand = new DelegateCommand(() => close(DialogResult.Cancel));
        }

        public IList<BloodUnitModel> BloodUnitList { get; private set; }
        public DelegateCommand OKCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public BloodUnitModel SelectedBloodUnit
        {
            get { return _selectedBloodUnit; }
            set
            {
                _selectedBloodUnit = value;
                // Raised so the bound selection follows a change made from code.
                RaisePropertyChanged(() => SelectedBloodUnit);
            }
        }

        private void close(DialogResult result)
        {
            // The result is set before Close so the code that showed the form can read OK or
            // Cancel.
            VbecsBaseForm.DialogResult = result;
            VbecsBaseForm.Close();
        }
    }
}
