/*
 * Implements the settings interface with one writable flag.
 */
using VBECS.Contract.Interfaces;

namespace VBECS.Module.Connect.Presenters
{
    public class AppSettingsPresenter : IAppSettingsPresenter
    {
        /// <summary>
        /// Starts true until a caller sets it false.
        /// </summary>
        public bool IsBlockingCommands { get; set; } = true;
    }
}
