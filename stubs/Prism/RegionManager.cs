// Stands in for Prism (Prism.Regions.RegionManager and region navigation), not served on NuGet.
// A region is a name with the views created for it and one active view; the shell shows the
// active view (ActiveViewChanged / GetActiveView).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Regions
{
    public class RegionManager : IRegionManager, IRegionCollection
    {
        private readonly Func<string, object> _resolveView;
        private readonly Dictionary<string, Region> _regions = new Dictionary<string, Region>();

        /// <param name="resolveView">Creates a view from its name, the target of a navigation Uri.</param>
        public RegionManager(Func<string, object> resolveView)
        {
            _resolveView = resolveView ?? throw new ArgumentNullException(nameof(resolveView));
        }

        /// <summary>Raised with the region name and the view a navigation made active.</summary>
        public event Action<string, object> ActiveViewChanged;

        public IRegionCollection Regions => this;

        IRegion IRegionCollection.this[string regionName] => get_region(regionName);

        /// <summary>Null while nothing has been navigated to in that region.</summary>
        public object GetActiveView(string regionName)
        {
            lock (_regions) return _regions.TryGetValue(regionName, out var region) ? region.ActiveView : null;
        }

        public void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback = null, NavigationParameters navigationParameters = null)
        {
            get_region(regionName).Navigate(source, navigationParameters, navigationCallback, false);
        }

        private Region get_region(string regionName)
        {
            lock (_regions)
            {
                if (!_regions.TryGetValue(regionName, out var region))
                {
                    region = new Region(this, regionName);
                    _regions.Add(regionName, region);
                }
                return region;
            }
        }

        /// <summary>The view itself and its DataContext (views are WPF, so it is read by reflection).</summary>
        private static IEnumerable<object> view_and_view_model(object view)
        {
            yield return view;
            var dataContext = view.GetType().GetProperty("DataContext")?.GetValue(view);
            if (dataContext != null && !ReferenceEquals(dataContext, view))
                yield return dataContext;
        }

        private sealed class Region : IRegion, IRegionNavigationService, IRegionNavigationJournal
        {
            private readonly RegionManager _owner;
            private readonly string _name;
            private readonly List<object> _views = new List<object>();
            private readonly Stack<(Uri Uri, NavigationParameters Parameters)> _back = new Stack<(Uri, NavigationParameters)>();
            private (Uri Uri, NavigationParameters Parameters)? _current;

            public Region(RegionManager owner, string name)
            {
                _owner = owner;
                _name = name;
            }

            public object ActiveView { get; private set; }

            public IRegionNavigationService NavigationService => this;

            public IRegionNavigationJournal Journal => this;

            public bool CanGoBack => _back.Count > 0;

            /// <summary>Navigates again to the previous entry, with that entry's Parameters.</summary>
            public void GoBack()
            {
                if (!CanGoBack) return;
                var entry = _back.Peek();
                Navigate(entry.Uri, entry.Parameters, null, true);
            }

            public void Navigate(Uri source, NavigationParameters parameters, Action<NavigationResult> callback, bool goingBack)
            {
                var context = new NavigationContext(this, source, parameters);
                var finished = false;
                void finish(NavigationResult result)
                {
                    finished = true;
                    callback?.Invoke(result);
                }

                // Every IConfirmNavigationRequest of the page left (view, then view model) must agree.
                var confirmers = ActiveView == null
                    ? new List<IConfirmNavigationRequest>()
                    : view_and_view_model(ActiveView).OfType<IConfirmNavigationRequest>().ToList();
                void confirm(int index)
                {
                    if (index == confirmers.Count)
                        finish(navigate(context, goingBack));
                    else
                        confirmers[index].ConfirmNavigationRequest(context, canNavigate =>
                        {
                            if (canNavigate) confirm(index + 1);
                            else finish(new NavigationResult(context, false));
                        });
                }

                try
                {
                    confirm(0);
                }
                catch (Exception ex) when (!finished)
                {
                    finish(new NavigationResult(context, ex));
                }
            }

            private NavigationResult navigate(NavigationContext context, bool goingBack)
            {
                try
                {
                    if (ActiveView != null)
                        foreach (var aware in view_and_view_model(ActiveView).OfType<INavigationAware>())
                            aware.OnNavigatedFrom(context);

                    // As in Prism, a view of the target's type is reused unless its view or view
                    // model says it is not the target.
                    var target = context.Uri.OriginalString;
                    var view = _views.FirstOrDefault(v => v.GetType().Name == target
                        && view_and_view_model(v).OfType<INavigationAware>().All(a => a.IsNavigationTarget(context)));
                    if (view == null)
                    {
                        view = _owner._resolveView(target)
                            ?? throw new InvalidOperationException($"No view named '{target}' for region '{_name}'.");
                        _views.Add(view);
                    }

                    if (goingBack)
                    {
                        _back.Pop();
                    }
                    else if (_current.HasValue)
                    {
                        _back.Push(_current.Value);
                    }
                    _current = (context.Uri, context.Parameters);

                    ActiveView = view;
                    _owner.ActiveViewChanged?.Invoke(_name, view);

                    foreach (var aware in view_and_view_model(view).OfType<INavigationAware>())
                        aware.OnNavigatedTo(context);

                    return new NavigationResult(context, true);
                }
                catch (Exception ex)
                {
                    return new NavigationResult(context, ex);
                }
            }
        }
    }
}
