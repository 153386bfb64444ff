/*
 * One row of the map-new-divisions dialog. Code and name are fixed at construction, and IsSelected
 * raises change notification through SetProperty so a bound check box stays in step.
 */
using Prism.Mvvm;

namespace VBECS.Module.ConfigureDivisions.ViewModels
{
    /// <summary>
    /// A division of the map-new-divisions list; IsSelected marks it for mapping.
    /// </summary>
    public class DivisionListItemViewModel : BindableBase
    {
        private bool _isSelected;

        public DivisionListItemViewModel(string divisionCode, string divisionName)
        {
            DivisionCode = divisionCode;
            DivisionName = divisionName;
        }

        public string DivisionCode { get; }

        public string DivisionName { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
