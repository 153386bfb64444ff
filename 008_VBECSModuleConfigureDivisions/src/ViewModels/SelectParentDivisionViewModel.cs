/*
 * Specializes the generic select-field view model for parent-division fields, forwarding the list,
 * action callback, title and action name to the base.
 */
using System;
using System.Collections.Generic;
using VBECS.ClientDomain.ViewModels;
using VBECS.Contract.Interfaces;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    public class SelectParentDivisionViewModel : SelectFieldViewModel<ParentDivisionField>
    {
        public SelectParentDivisionViewModel(IList<ParentDivisionField> fields,
            Func<ParentDivisionField, bool> actionCommandExt, string title,
            string actionName, IAppSettingsPresenter appSettingsPresenter = null)
            : base(fields, null, actionCommandExt, title, actionName, appSettingsPresenter)
        {
        }
    }
}
