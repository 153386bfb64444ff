/*
 * ToggleCheckBoxesEnabledState recomputes every row's IsSelectable and tooltip against one
 * reference checked row. UncheckAll clears every check and then recomputes, which makes every row
 * selectable again.
 */
using System.Collections.Generic;
using System.Linq;
using renrelio.vbecs.BOL;
using renrelio.vbecs.Common;
using renrelio.vbecs.GUI;
using renrelio.vbecs.GUI.WPF;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    /// <summary>
    /// Base of the review tabs: the hosting form, the tab's help topic and the selection rule
    /// that only tests of one validation status are selected together.
    /// </summary>
    public abstract class PendingTestViewModelBase : ViewModelBase
    {
        protected PendingTestViewModelBase(VbecsBaseForm vbecsBaseForm, StringResourceItem helpFileTopic)
        {
            VbecsBaseForm = vbecsBaseForm;
            HelpFileTopic = helpFileTopic;
        }

        public StringResourceItem HelpFileTopic { get; private set; }

        protected void ToggleCheckBoxesEnabledState(ISelectableTestViewModel toggled, IEnumerable<ISelectableTestViewModel> items)
        {
            // The reference row is the toggled row if it is now checked, otherwise the first
            // checked row, or null when none is checked. Example: unchecking the last checked row
            // gives null, so all rows are enabled.
            var selected = toggled != null && toggled.IsSelected ? toggled : items.FirstOrDefault(x => x.IsSelected);
            foreach (var item in items)
            {
                // A checked row stays selectable even when its status differs, so it can still be
                // unchecked. Rows with no TestValidation have a null status and match only each
                // other.
                bool selectable = selected == null || item.IsSelected || status(item) == status(selected);
                item.IsSelectable = selectable;
                item.SelectToolTip = selectable ? null : "Tests of a different validation status cannot be selected together.";
            }
        }

        protected void UncheckAll(IEnumerable<ISelectableTestViewModel> items)
        {
            foreach (var item in items)
                item.IsSelected = false;
            // The null toggled row makes the search for a checked row find none, so every row is
            // enabled and its tooltip cleared.
            ToggleCheckBoxesEnabledState(null, items);
        }

        private static TestValidationStatus? status(ISelectableTestViewModel item)
        {
            return item.TestValidation == null ? (TestValidationStatus?)null : item.TestValidation.TestValidationStatus;
        }
    }
}
