/*
 * Specializes the generic select-field view model for facility fields, passing every constructor
 * argument straight to the base unchanged.
 */
using System;
using System.Collections.Generic;
using VBECS.ClientDomain.ViewModels;
using VBECS.Contract.Interfaces;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    public class SelectFacilityViewModel : SelectFieldViewModel<FacilityField>
    {
        /// <summary>
        /// The caller supplies the initially selected facility, and the action callback takes a
        /// FacilityField and returns a bool.
        /// </summary>
        public SelectFacilityViewModel(IList<FacilityField> fields, FacilityField selectedField,
            Func<FacilityField, bool> actionCommandExt, string title,
            string actionName, IAppSettingsPresenter appSettingsPresenter = null) :
            base(fields, selectedField, actionCommandExt, title, actionName, appSettingsPresenter)
        {
        }
    }
}
