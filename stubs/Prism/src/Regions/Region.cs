// Stand-in for the Prism library, written from this project's callers.
using Prism.Navigation;
using Prism.Unity;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Prism.Regions
{
    /// <summary>
    /// A ContentControl host shows its one active view; an ItemsControl host shows all views, each
    /// active once added. A view that is deactivated and does not keep alive is removed; a removed view
    /// (and its view model) is destroyed.
    /// </summary>
    internal sealed class Region : IRegion
    {
        private readonly DependencyObject _host;
        private readonly ObservableCollection<object> _views = new ObservableCollection<object>();
        private readonly List<object> _activeViews = new List<object>();

        public Region(DependencyObject host, UnityContainerExtension container)
        {
            _host = host;
            NavigationService = new RegionNavigationService(this, container);
            if (host is ItemsControl itemsControl)
                itemsControl.ItemsSource = _views;
        }

        public IEnumerable<object> Views => _views;

        public IEnumerable<object> ActiveViews => _activeViews;

        public RegionNavigationService NavigationService { get; }

        private bool ShowsAll => _host is ItemsControl;

        public void Add(object view)
        {
            _views.Add(view);
            if (ShowsAll || _activeViews.Count == 0)
                Activate(view);
        }

        public void Activate(object view)
        {
            // A view never added is activated without a check, unlike Prism, which throws
            // ArgumentException.
            if (_activeViews.Contains(view))
                return;
            if (!ShowsAll)
                _activeViews.ToList().ForEach(Deactivate);
            _activeViews.Add(view);
            if (_host is ContentControl contentControl)
                contentControl.Content = view;
            SetIsActive(view, true);
        }

        /// <summary>
        /// On an ItemsControl host this stub deactivates the view and may remove it, unlike Prism,
        /// whose all-active region throws InvalidOperationException on Deactivate.
        /// </summary>
        public void Deactivate(object view)
        {
            if (!Hide(view))
                return;
            if (!ViewAndModel.Of<IRegionMemberLifetime>(view).All(l => l.KeepAlive))
                Remove(view);
        }

        public void Remove(object view)
        {
            Hide(view);
            // A view not in the region is ignored here, unlike Prism, whose Remove throws
            // ArgumentException.
            if (!_views.Remove(view))
                return;
            foreach (IDestructible destructible in ViewAndModel.Of<IDestructible>(view))
                destructible.Destroy();
        }

        public void RemoveAll()
        {
            _views.ToList().ForEach(Remove);
        }

        private bool Hide(object view)
        {
            if (!_activeViews.Remove(view))
                return false;
            if (_host is ContentControl contentControl && contentControl.Content == view)
                contentControl.Content = null;
            SetIsActive(view, false);
            return true;
        }

        private static void SetIsActive(object view, bool isActive)
        {
            foreach (IActiveAware activeAware in ViewAndModel.Of<IActiveAware>(view))
                activeAware.IsActive = isActive;
        }
    }

    internal static class ViewAndModel
    {
        /// <summary>
        /// The view itself and its view model (DataContext), where they implement T.
        /// </summary>
        internal static IEnumerable<T> Of<T>(object view)
        {
            if (view is T self)
                yield return self;
            if (view is FrameworkElement element && element.DataContext is T viewModel && !ReferenceEquals(viewModel, view))
                yield return viewModel;
        }
    }
}
