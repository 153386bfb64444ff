// Stands in for Prism (Prism.Regions region manager contracts), not served on NuGet.
using System;

namespace Prism.Regions
{
    /// <summary>
    /// Prism's IRegionManager also declares CreateRegionManager and other members this stub lacks.
    /// </summary>
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback = null, NavigationParameters navigationParameters = null);
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    public interface IRegion
    {
        IRegionNavigationService NavigationService { get; }
    }

    public interface IRegionNavigationService
    {
        IRegionNavigationJournal Journal { get; }
    }

    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

        void GoBack();
    }
}
