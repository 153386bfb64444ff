/*
 * Contract that lets PendingTestViewModelBase enable or disable a row's check box by the test's
 * validation status.
 */
using renrelio.vbecs.BOL;

namespace WPF.PresentationLayer.UC115.ViewModels
{
    public interface ISelectableTestViewModel
    {
        bool IsSelected { get; set; }
        bool IsSelectable { get; set; }
        string SelectToolTip { get; set; }
        TestValidationModel TestValidation { get; }
    }
}
