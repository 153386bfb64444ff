/*
 * Defines a warning toast subtype whose constructors pass every argument unchanged to
 * WarningToastMessage, adding no state or behavior of its own.
 */
namespace VBECS.Contract.Models.ToastMessage
{
    /// <summary>
    /// Warning toast message raised for a VistA problem.
    /// </summary>
    public class VistAWarningToastMessage : WarningToastMessage
    {
        public VistAWarningToastMessage(string title): base (title) {}

        public VistAWarningToastMessage(string title, double? displayInterval) : base(title, displayInterval) { }

        public VistAWarningToastMessage(string title, string message, double? displayInterval)
            : base(title, message, displayInterval) {}

        /// <summary>
        /// The only overload that takes a caller-supplied id and hideOnClose flag.
        /// </summary>
        public VistAWarningToastMessage(System.Guid id, string title, string message, double? displayInterval, bool hideOnClose) : base(id, title, message, displayInterval, hideOnClose) { }
    }
}
