using System;
using System.Collections.Generic;

namespace VBECS.Contract.Interfaces
{
    public interface IAppSettingsPresenter
    {
        bool IsBlockingCommands { get; set; }
    }

    /// <summary>
    /// The buttons of the shell's navigation bar; each navigates the configuration region to its first Uri.
    /// </summary>
    public interface INavigationBarPresenter
    {
        void AddButton(string title, string description, string imageKey, List<Uri> uris, bool isSelected, bool isDisabled, bool isVisible, int order);

        void SelectButton(string viewName);
    }

    /// <summary>
    /// The shell's toast host.
    /// </summary>
    public interface IToastMessagePresenter
    {
    }

    /// <summary>
    /// A page that the shell reloads on F5, when CanRefresh allows.
    /// </summary>
    public interface IRefresh
    {
        bool CanRefresh();

        void Refresh();
    }
}
