/*
 * Keeps the navigation bar's buttons sorted by Order and marks which one is selected. Pressing a
 * button runs its command, which selects that button, clears the others and navigates the
 * configuration region to the button's first Uri. SelectButton marks the button that lists a given
 * view name, without navigating. Of a button's states, only IsSelected raises change notice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using VBECS.Contract.Interfaces;

namespace VBECS.AdminShell.Presenters
{
    /// <summary>
    /// The buttons the modules add to the navigation bar; a button navigates the configuration region to its first Uri.
    /// </summary>
    public class NavigationBarPresenter : INavigationBarPresenter
    {
        /// <summary>
        /// MainWindow compares region names against this constant to decide which views it shows.
        /// </summary>
        public const string ConfigurationSectionRegion = "VbecsAdmin.ConfigurationSectionRegion";

        private readonly IRegionManager _regionManager;

        public NavigationBarPresenter(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public ObservableCollection<NavigationButton> Buttons { get; } = new ObservableCollection<NavigationButton>();

        public void AddButton(string title, string description, string imageKey, List<Uri> uris, bool isSelected, bool isDisabled, bool isVisible, int order)
        {
            var button = new NavigationButton(title, description, uris, order, b => select(b, true)) { IsSelected = isSelected, IsEnabled = !isDisabled, IsVisible = isVisible };
            // The insert index is the count of buttons whose Order is at most the new one, so a
            // sorted list stays sorted and ties keep the order they were added in. Example: orders
            // 1, 3, 3, 5 plus a new 3 give index 3, after both 3s and before 5.
            Buttons.Insert(Buttons.Count(x => x.Order <= order), button);
        }

        public void SelectButton(string viewName)
        {
            // A view name is matched exactly against each Uri's OriginalString; a name no button
            // lists leaves the selection as it is.
            var button = Buttons.FirstOrDefault(x => x.Uris.Any(u => u.OriginalString == viewName));
            if (button != null)
                select(button, false);
        }

        private void select(NavigationButton button, bool navigate)
        {
            foreach (var b in Buttons)
                b.IsSelected = ReferenceEquals(b, button);
            if (navigate)
                _regionManager.RequestNavigate(ConfigurationSectionRegion, button.Uris.First());
        }
    }

    public class NavigationButton : BindableBase
    {
        private bool _isSelected;

        public NavigationButton(string title, string description, IList<Uri> uris, int order, Action<NavigationButton> navigate)
        {
            Title = title;
            Description = description;
            Uris = uris;
            Order = order;
            NavigateCommand = new DelegateCommand(() => navigate(this));
        }

        public string Title { get; }
        public string Description { get; }
        public IList<Uri> Uris { get; }
        public int Order { get; }
        public bool IsEnabled { get; set; }
        public bool IsVisible { get; set; }
        public DelegateCommand NavigateCommand { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
