/*
 * Keeps an editable copy of one pending blood-unit test for a selectable list row. The constructor
 * copies the review comment and clones the pending test's blood unit and validation result, so
 * edits stay apart from the pending model until saved. Assigning a blood unit re-runs validation
 * through the pending model. IsDirty compares the working copies against the pending model's own
 * values.
 */
using System;
using renrelio.vbecs.BOL;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    public class BloodUnitItemViewModel : SelectableTestViewModel
    {
        private BloodUnitModel _bloodUnitModel;

        public IPendingBloodUnitTestModel PendingBloodUnitTestModel
        {
            // Cast with "as" on the base class's PendingTestModel, so this yields null if that
            // property holds some other IPendingTestModel type.
            get { return PendingTestModel as IPendingBloodUnitTestModel; }
            set
            {
                PendingTestModel = value;
                RaisePropertyChanged(() => PendingBloodUnitTestModel);
            }
        }

        public BloodUnitModel BloodUnitModel
        {
            get { return _bloodUnitModel; }
            set
            {
                _bloodUnitModel = value;
                RaisePropertyChanged(() => BloodUnitModel);
                // Validation re-runs on every assignment, so the pending model must already be
                // set. The base constructor guarantees this before the constructor body assigns a
                // unit.
                TestValidation = this.PendingBloodUnitTestModel.Validate(_bloodUnitModel);
            }
        }

        public bool PromptForBloodUnit { get; private set; }

        public BloodUnitItemViewModel(IPendingBloodUnitTestModel pendingBloodUnitModel) : base(pendingBloodUnitModel)
        {
            if (pendingBloodUnitModel == null)
                throw new ArgumentNullException("pendingBloodUnitModel");

            // Fixed at construction: true only when the pending test arrived without a blood unit.
            PromptForBloodUnit = (pendingBloodUnitModel.BloodUnitModel == null);

            ReviewComment = pendingBloodUnitModel.ReviewComment;

            if (pendingBloodUnitModel.BloodUnitModel != null)
            {
                // Cloning keeps edits off the pending model's unit. Without it IsDirty would
                // compare an object with itself and report false.
                BloodUnitModel = pendingBloodUnitModel.BloodUnitModel.Clone();
            }

            // Runs after the blood unit assignment above, so any stored validation replaces the
            // result that setter just computed.
            if (null != pendingBloodUnitModel.TestValidation)
            {
                TestValidation = pendingBloodUnitModel.TestValidation.Clone();
            }
        }

        public override bool IsDirty()
        {
            // object.Equals treats two nulls as equal and otherwise relies on each model's own
            // Equals override.
            return (ReviewComment != PendingTestModel.ReviewComment ||
                    !object.Equals(BloodUnitModel, PendingBloodUnitTestModel.BloodUnitModel) ||
                    !object.Equals(TestValidation, PendingBloodUnitTestModel.TestValidation));
        }
    }
}
