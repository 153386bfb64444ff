/*
 * A Prism pub/sub event that carries a toast message from publishers to subscribers, together with
 * a flag saying whether it should be shown as modal.
 */
using Prism.Events;
using VBECS.Contract.Models.ToastMessage;

namespace VBECS.Contract.Events
{
    public class AddToastMessageEvent : PubSubEvent<AddToastMessageEventPayload>
    {
    }

    public class AddToastMessageEventPayload
    {
        public AddToastMessageEventPayload(IToastMessage toastMessage, bool isModal = false)
        {
            ToastMessage = toastMessage;
            IsModal = isModal;
        }

        public IToastMessage ToastMessage { get; }

        public bool IsModal { get; }
    }
}
