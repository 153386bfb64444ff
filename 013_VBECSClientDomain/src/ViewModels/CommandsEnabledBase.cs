/*
 * Aggregates the dirty and busy states of its panels and puts a single check, can_leave_page,
 * behind both Prism navigation confirmation and the window-closing composite command. A busy panel
 * makes the check publish an information toast and answer no. A dirty panel instead shows an
 * OK/Cancel box that defaults to Cancel. After navigating away, every panel is reset.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using renrelio.vbecs.UI.Resources.Resources;
using VBECS.ClientDomain.Interfaces;
using VBECS.Contract.Events;
using VBECS.Contract.Interfaces;
using VBECS.Contract.Models.ToastMessage;

namespace VBECS.ClientDomain.ViewModels
{
    /// <summary>
    /// A page made of editing panels (InnerViewModels). Leaving the page, or closing the main
    /// window, is refused while a panel is busy and needs a confirmation while one is dirty.
    /// </summary>
    public abstract class CommandsEnabledBase : BindableBase, IConfirmNavigationRequest
    {
        private ObservableCollection<IUpdateControlViewModel> _innerViewModels = new ObservableCollection<IUpdateControlViewModel>();

        protected CommandsEnabledBase(WindowClosingCompositeCommand closingCommand, IEventAggregator eventAggregator, IToastMessagePresenter toastMessagePresenter)
        {
            EventAggregator = eventAggregator;
            // A do-nothing command is registered only for its can-execute, so that the composite
            // command's can-execute reflects can_leave_page. With a null closing command, this
            // registration is skipped.
            closingCommand?.RegisterCommand(new DelegateCommand(() => { }, can_leave_page));
        }

        public IEventAggregator EventAggregator { get; }

        public ObservableCollection<IUpdateControlViewModel> InnerViewModels
        {
            get => _innerViewModels;
            set => SetProperty(ref _innerViewModels, value);
        }

        /// <summary>
        /// Both flags are recomputed from the panels on each read, and no change notification is
        /// raised for them.
        /// </summary>
        public bool IsDirty => InnerViewModels.Any(x => x.IsDirty);

        public bool IsBusy => InnerViewModels.Any(x => x.IsBusy);

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public virtual bool IsNavigationTarget(NavigationContext navigationContext) => true;

        /// <summary>Leaving was confirmed, so unsaved edits are dropped.</summary>
        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
            foreach (var vm in InnerViewModels) vm.Reset();
        }

        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // The answer is given synchronously, so navigation waits while the message box is
            // open.
            continuationCallback(can_leave_page());
        }

        protected bool can_leave_page()
        {
            if (IsBusy)
            {
                EventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(
                    new InformToastMessage(Guid.NewGuid(), "Information", Messages.PendingOperationsWarning)));
                return false;
            }
            // Busy is checked first, so a panel that is both busy and dirty gets the toast and no
            // dialog.
            return !IsDirty || confirm_leave();
        }

        // Kept apart so that only this method needs WPF loaded.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool confirm_leave() =>
            renrelio.vbecs.Control.DialogService.DialogService.Instance.ShowMessageBox(Messages.UncompletedOperationsWarning, "Warning",
                MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) == MessageBoxResult.OK;
    }
}
