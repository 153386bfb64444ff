using System.ComponentModel;

namespace VBECS.Module.ConfigureInterfaces.ViewModels
{
    /// <summary>
    /// Various states of an interface
    /// </summary>
    public enum InterfaceStateEnum
    {
        /// <summary>
        /// VBECS local service
        /// </summary>
        [Description("VBECS local service")]
        Internal = 1,

        /// <summary>
        /// Remote communication side interface VBECS talks to
        /// </summary>
        [Description("Remote communication side interface VBECS talks to")]
        External = 2,

        /// <summary>
        /// Interface is currently enabled
        /// </summary>
        [Description("Interface is currently enabled")]
        Enabled = 3,

        /// <summary>
        /// Interface is currently disabled
        /// </summary>
        [Description("Interface is currently disabled")]
        Disabled = 4
    }
}
