using System;

namespace VBECS.Common2.Exceptions
{
    /// <summary>
    /// Represents exceptions due to unauthorized access.
    /// </summary>
    /// <seealso cref="System.Exception" />
    public class VistALinkUnauthorizedAccess : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VistALinkUnauthorizedAccess"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public VistALinkUnauthorizedAccess(string message) : base(message)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="VistALinkUnauthorizedAccess"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public VistALinkUnauthorizedAccess(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
