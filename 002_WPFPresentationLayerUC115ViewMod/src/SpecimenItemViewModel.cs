/*
 * Row view models for pending specimen tests. The row keeps its own review comment and a Clone of
 * the model's validation, and IsDirty compares them with the model's current values. The
 * crossmatch row adds a Clone of the model's blood unit and a chosen interpretation. Replacing the
 * unit re-validates the test against the new unit, and the dirty check covers the unit and the
 * interpretation.
 */
using System.Collections.Generic;
using System.Linq;
using renrelio.vbecs.BOL;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    /// <summary>
    /// A pending specimen test row; it holds copies of the model's comment and validation.
    /// </summary>
    public class SpecimenItemViewModel : SelectableTestViewModel
    {
        public SpecimenItemViewModel(IPendingSpecimenTestModel pendingSpecimenTestModel) : base(pendingSpecimenTestModel)
        {
            ReviewComment = pendingSpecimenTestModel.ReviewComment;
            // When the model has no validation, the null-conditional leaves TestValidation null
            // instead of throwing.
            TestValidation = pendingSpecimenTestModel.TestValidation?.Clone();
        }

        public IPendingSpecimenTestModel PendingSpecimenTestModel
        {
            get { return PendingTestModel as IPendingSpecimenTestModel; }
        }

        public override bool IsDirty()
        {
            // The static Equals handles null on either side; whether the comparison is by value
            // depends on TestValidationModel's Equals.
            return ReviewComment != PendingTestModel.ReviewComment || !Equals(TestValidation, PendingTestModel.TestValidation);
        }
    }

    /// <summary>
    /// A pending crossmatch row: the unit and the interpretation the user chose.
    /// </summary>
    public class SpecimenXMatchItemViewModel : SpecimenItemViewModel
    {
        private BloodUnitModel _bloodUnitModel;
        private PendingTestResultModel _selectedXMatchInterp;

        public SpecimenXMatchItemViewModel(PendingSpecimenXMatchModel pendingSpecimenXMatchModel) : base(pendingSpecimenXMatchModel)
        {
            _bloodUnitModel = pendingSpecimenXMatchModel.BloodUnitModel?.Clone();
            var interp = pendingSpecimenXMatchModel.XMInterp;
            // Taking the matching entry from XMatchInterpList makes the selection one of the
            // list's own items. If no entry matches, the model's interpretation itself is used,
            // which may be null.
            SelectedXMatchInterp = XMatchInterpList.FirstOrDefault(x => x.TestResultId == interp?.TestResultId) ?? interp;
        }

        public PendingSpecimenXMatchModel PendingSpecimenXMatchModel
        {
            get { return PendingTestModel as PendingSpecimenXMatchModel; }
        }

        public IList<PendingTestResultModel> XMatchInterpList
        {
            get { return PendingSpecimenXMatchModel.XMatchInterpList; }
        }

        /// <summary>
        /// A new unit re-validates the crossmatch against it.
        /// </summary>
        public BloodUnitModel BloodUnitModel
        {
            get { return _bloodUnitModel; }
            set
            {
                _bloodUnitModel = value;
                RaisePropertyChanged(() => BloodUnitModel);
                // The pending model validates against the new unit after the change notice, and
                // the result replaces the row's TestValidation, which IsDirty compares.
                TestValidation = PendingSpecimenXMatchModel.Validate(_bloodUnitModel);
            }
        }

        public PendingTestResultModel SelectedXMatchInterp
        {
            get { return _selectedXMatchInterp; }
            set
            {
                _selectedXMatchInterp = value;
                RaisePropertyChanged(() => SelectedXMatchInterp);
            }
        }

        public override bool IsDirty()
        {
            // The interpretation is compared by TestResultId, not by instance, so choosing the
            // model's own interpretation again does not count as a change.
            return base.IsDirty() || !Equals(BloodUnitModel, PendingSpecimenXMatchModel.BloodUnitModel) ||
                   SelectedXMatchInterp?.TestResultId != PendingSpecimenXMatchModel.XMInterp?.TestResultId;
        }
    }
}
