using System.Linq;
using renrelio.vbecs.BOL;
using renrelio.vbecs.GUI;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    /// <summary>
    /// Base for a test the user can select for processing. It holds the review comment and
    /// validation results, and each subclass decides when its edits count as unsaved.
    /// </summary>
    public abstract class SelectableTestViewModel : renrelio.vbecs.Common.NotifyPropertyChanged, ISelectableTestViewModel
    {
        #region Fields

        private bool isSelected;
        private bool isSelectable;
        private string selectToolTip;

        // private backing fields for properties below
        private renrelio.vbecs.BOL.IPendingTestModel pendingTestModel;
        private string _reviewComment;
        private renrelio.vbecs.BOL.TestValidationModel _testValidation;

        #endregion

        #region Properties

        /// <summary>
        /// True when the tests is selected for continue processing (encompasses "enabled" checking)
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// True when the test is available for selection.  Data may have already been entered or may need to be entered.
        /// </summary>
        public bool IsSelectable
        {
            get { return isSelectable; }
            set
            {
                isSelectable = value;
                RaisePropertyChanged(() => IsSelectable);
            }
        }

        public string SelectToolTip
        {
            get { return selectToolTip; }
            set
            {
                selectToolTip = value;
                RaisePropertyChanged(() => SelectToolTip);
            }
        }

        /// <summary>
        /// Db reference to the pending test along with the specimen/performing test information
        /// </summary>
        public renrelio.vbecs.BOL.IPendingTestModel PendingTestModel
        {
            get { return pendingTestModel; }
            set
            {
                pendingTestModel = value;
                RaisePropertyChanged(() => PendingTestModel);
            }
        }

        public string ReviewComment
        {
            get { return _reviewComment; }
            set
            {
                _reviewComment = value;
                RaisePropertyChanged(() => ReviewComment);
            }
        }

        /// <summary>
        /// Result of the test validation: warnings to show the user and exceptions that need an override comment.
        /// </summary>
        public renrelio.vbecs.BOL.TestValidationModel TestValidation
        {
            get { return _testValidation; }
            set
            {
                _testValidation = value;
                RaisePropertyChanged(() => TestValidation);
            }
        }
        #endregion

        public SelectableTestViewModel(renrelio.vbecs.BOL.IPendingTestModel pendingTestModel)
        {
            // New tests start selectable but not selected, since IsSelected keeps its default of
            // false.
            IsSelectable = true;

            PendingTestModel = pendingTestModel;
        }

        /// <summary>
        /// Shows each warning in list order, one message box at a time. Nothing is returned, so
        /// warnings inform the user but never block.
        /// </summary>
        internal void PromptUserWithWarnings(VbecsBaseForm vbecsBaseForm)
        {
            if (TestValidation == null || TestValidation.UserWarningPromptList == null)
                return;

            foreach (var item in TestValidation.UserWarningPromptList)
            {
                GuiMessenger.ShowMessageBox(item);
            }
        }

        /// <summary>
        /// Prompts only for exceptions with no override comment yet, so calling this again picks up
        /// where an earlier call stopped.
        /// </summary>
        internal void PromptForExceptionOverrides(VbecsBaseForm vbecsBaseForm)
        {
            if (TestValidation == null || TestValidation.ExceptionForDisplayList == null)
                return;

            foreach (ExceptionForDisplayModel item in TestValidation.ExceptionForDisplayList)
            {
                if (string.IsNullOrWhiteSpace(item.OverrideMessage))
                {
                    var dlgOverrideComment = new renrelio.vbecs.GUI.DlgOverrideComment(item.PromptCaption, item.PromptMessage, item.CannedCommentCategory);
                    dlgOverrideComment.ShowDialog(vbecsBaseForm);

                    // A non-OK result ends the loop and leaves the remaining exceptions without
                    // comments. AreAllExceptionOverridesProcessed then returns false.
                    if (dlgOverrideComment.DialogResult != System.Windows.Forms.DialogResult.OK)
                        break;

                    // A comment that trims to empty still counts as unprocessed.
                    item.OverrideMessage = dlgOverrideComment.Comment.Trim();
                }
            }
        }

        /// <summary>
        /// Returns true when there is no validation, no list, or an empty list. It returns false if
        /// any exception lacks a non-blank override comment.
        /// </summary>
        internal bool AreAllExceptionOverridesProcessed()
        {
            // Don't mess with null container or list, let other code handle those conditions

            if (TestValidation != null && TestValidation.ExceptionForDisplayList != null)
            {
                // then find any of the override icons that have not completed processing
                if (TestValidation.ExceptionForDisplayList.Any(x => string.IsNullOrWhiteSpace(x.OverrideMessage)))
                    return false;
            }

            return true;
        }


        public abstract bool IsDirty();
    }
}
