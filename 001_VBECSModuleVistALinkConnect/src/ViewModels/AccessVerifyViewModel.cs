using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.Dto.VistALink;
using VBECS.Module.VistALinkConnect.Validators;

namespace VBECS.Module.VistALinkConnect.ViewModels
{
    /// <summary>
    /// The Access/Verify dialog: OK is enabled once the codes are entered and valid.
    /// </summary>
    public class AccessVerifyViewModel : ValidatableControlViewModel
    {
        private string _access;
        private string _verify;

        public AccessVerifyViewModel() : base(new AccessVerifyViewModelValidator(), null)
        {
        }

        public VistAServerInfoDto VistAServerInfo { get; set; }

        public bool PivMode { get; set; }

        public string Access
        {
            get => _access;
            set { SetProperty(ref _access, value); IsDirty = true; }
        }

        public string Verify
        {
            get => _verify;
            set { SetProperty(ref _verify, value); IsDirty = true; }
        }

        // A dialog has no saved value to go back to.
        public override void Reset()
        {
        }
    }
}
