using System;
using System.Threading.Tasks;
using Prism.Mvvm;
using VBECS.ClientDomain.Interfaces;
using VBECS.Contract.Interfaces;

namespace VBECS.ClientDomain.ViewModels
{
    /// <summary>
    /// Base of the editing panels of a page: busy while its action runs, dirty while it differs
    /// from the last saved value.
    /// </summary>
    public abstract class UpdateControlViewModel : BindableBase, IUpdateControlViewModel
    {
        private readonly IAppSettingsPresenter _appSettingsPresenter;
        private bool _isBusy;
        private bool _isDirty;

        protected UpdateControlViewModel(IAppSettingsPresenter appSettingsPresenter)
        {
            _appSettingsPresenter = appSettingsPresenter;
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsDirty
        {
            get => _isDirty;
            set => SetProperty(ref _isDirty, value);
        }

        public abstract void Reset();

        /// <summary>A running action blocks a new one unless the settings turn blocking off.</summary>
        protected bool IsBlocked => IsBusy && (_appSettingsPresenter?.IsBlockingCommands ?? true);

        /// <summary>Runs the caller's action off the UI thread while busy, then hands on whether it succeeded.</summary>
        protected void run_action(Func<bool> action, Action<bool> executed)
        {
            IsBusy = true;
            Task.Run(() =>
            {
                executed(action());
                IsBusy = false;
            });
        }
    }
}
