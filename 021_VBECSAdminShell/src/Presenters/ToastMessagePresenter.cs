/*
 * Collects each toast published through the event aggregator, for the shell to show. A toast whose
 * Timeout has a value is removed again after that many milliseconds.
 */
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using VBECS.Contract.Events;
using VBECS.Contract.Interfaces;
using VBECS.Contract.Models.ToastMessage;

namespace VBECS.AdminShell.Presenters
{
    /// <summary>
    /// The toast host: shows each published toast on the UI thread, and takes it away when its timeout ends.
    /// </summary>
    public class ToastMessagePresenter : IToastMessagePresenter
    {
        public ToastMessagePresenter(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<AddToastMessageEvent>().Subscribe(p => show(p.ToastMessage), ThreadOption.UIThread);
        }

        public ObservableCollection<IToastMessage> Toasts { get; } = new ObservableCollection<IToastMessage>();

        private void show(IToastMessage toast)
        {
            Toasts.Add(toast);
            if (toast.Timeout.HasValue)
            {
                // The delay's continuation runs on a pool thread, so the context is captured first
                // and the removal is posted back to it. This keeps changes to the bound collection
                // on the UI thread.
                var context = SynchronizationContext.Current;
                Task.Delay((int)toast.Timeout.Value).ContinueWith(t =>
                {
                    // If the user already closed the toast, Remove finds nothing and does nothing.
                    if (context != null) context.Post(_ => Toasts.Remove(toast), null);
                    else Toasts.Remove(toast);
                });
            }
        }
    }
}
