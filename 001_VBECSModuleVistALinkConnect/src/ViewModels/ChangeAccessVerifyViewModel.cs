using VBECS.ClientDomain.ViewModels;
using VBECS.Module.VistALinkConnect.Validators;

namespace VBECS.Module.VistALinkConnect.ViewModels
{
    /// <summary>
    /// The Change Verify Code dialog, shown when VistA says the verify code has expired.
    /// </summary>
    public class ChangeAccessVerifyViewModel : ValidatableControlViewModel
    {
        private string _currentVerify;
        private string _newVerify;
        private string _confirmNewVerify;

        public ChangeAccessVerifyViewModel() : base(new ChangeAccessVerifyViewModelValidator(), null)
        {
        }

        public string CurrentVerify
        {
            get => _currentVerify;
            set { SetProperty(ref _currentVerify, value); IsDirty = true; }
        }

        public string NewVerify
        {
            get => _newVerify;
            set { SetProperty(ref _newVerify, value); IsDirty = true; }
        }

        public string ConfirmNewVerify
        {
            get => _confirmNewVerify;
            set { SetProperty(ref _confirmNewVerify, value); IsDirty = true; }
        }

        // A dialog has no saved value to go back to.
        public override void Reset()
        {
        }
    }
}
