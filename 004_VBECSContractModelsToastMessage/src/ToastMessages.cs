/*
 * Toast message models: one read-only interface, an abstract base that stores every value from its
 * constructor, and four message kinds. Inform, success and warning toasts differ from one another
 * only by their type. Error toasts also carry an exception. Warning toasts have shorter
 * constructors that generate the id themselves.
 */
using System;

namespace VBECS.Contract.Models.ToastMessage
{
    public interface IToastMessage
    {
        Guid Id { get; }
        string Title { get; }
        string Message { get; }
        /// <summary>
        /// Milliseconds the toast stays; null keeps it until closed.
        /// </summary>
        double? Timeout { get; }
        bool HideOnClose { get; }
    }

    public abstract class ToastMessageBase : IToastMessage
    {
        /// <summary>
        /// The constructor is protected, so only the four kinds can be created, and every property
        /// is fixed from then on.
        /// </summary>
        protected ToastMessageBase(Guid id, string title, string message = null, double? timeout = null, bool hideOnClose = false)
        {
            Id = id;
            Title = title;
            Message = message;
            Timeout = timeout;
            HideOnClose = hideOnClose;
        }

        public Guid Id { get; }
        public string Title { get; }
        public string Message { get; }
        public double? Timeout { get; }
        public bool HideOnClose { get; }
    }

    public class InformToastMessage : ToastMessageBase
    {
        public InformToastMessage(Guid id, string title, string message = null, double? timeout = null, bool hideOnClose = false)
            : base(id, title, message, timeout, hideOnClose) { }
    }

    public class SuccessToastMessage : ToastMessageBase
    {
        public SuccessToastMessage(Guid id, string title, string message = null, double? timeout = null, bool hideOnClose = false)
            : base(id, title, message, timeout, hideOnClose) { }
    }

    public class WarningToastMessage : ToastMessageBase
    {
        /// <summary>
        /// Generates a new Guid for each toast; hideOnClose stays false.
        /// </summary>
        public WarningToastMessage(string title, string message = null, double? timeout = null)
            : base(Guid.NewGuid(), title, message, timeout) { }

        /// <summary>
        /// Example: new WarningToastMessage("Saved", 5000) gives a new id, a null message and a
        /// 5000 ms timeout.
        /// </summary>
        public WarningToastMessage(string title, double? timeout) : this(title, null, timeout) { }

        public WarningToastMessage(Guid id, string title, string message = null, double? timeout = null, bool hideOnClose = false)
            : base(id, title, message, timeout, hideOnClose) { }
    }

    public class ErrorToastMessage : ToastMessageBase
    {
        /// <summary>
        /// The exception is optional and is only stored, not used by the message itself.
        /// </summary>
        public ErrorToastMessage(Guid id, string title, string message = null, double? timeout = null, bool hideOnClose = false, Exception exception = null)
            : base(id, title, message, timeout, hideOnClose)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
