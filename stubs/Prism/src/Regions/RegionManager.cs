// Stand-in for the Prism library, written from this project's callers.
using Prism.Unity;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Prism.Regions
{
    /// <summary>
    /// An element named with RegionName (a ContentControl or an ItemsControl) becomes a region of the
    /// app's region manager at once; views registered for that name before it existed are added then.
    /// </summary>
    public class RegionManager : IRegionManager, IRegionCollection
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private readonly UnityContainerExtension _container;
        private readonly Dictionary<string, Region> _regions = new Dictionary<string, Region>();
        private readonly Dictionary<string, List<Type>> _pendingViews = new Dictionary<string, List<Type>>();

        internal RegionManager(UnityContainerExtension container)
        {
            _container = container;
        }

        internal static RegionManager Current { get; set; }

        public IRegionCollection Regions => this;

        public IRegion this[string regionName] => Find(regionName);

        private Region Find(string regionName) =>
            _regions.TryGetValue(regionName, out Region region)
                ? region
                : throw new KeyNotFoundException("The region '" + regionName + "' does not exist.");

        public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (_regions.TryGetValue(regionName, out Region region))
                region.Add(CreateView(viewType));
            else
            {
                if (!_pendingViews.TryGetValue(regionName, out List<Type> pending))
                    _pendingViews[regionName] = pending = new List<Type>();
                pending.Add(viewType);
            }
            return this;
        }

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters) =>
            Find(regionName).NavigationService.RequestNavigate(source, navigationParameters);

        private object CreateView(Type viewType) => _container.Resolve(viewType);

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionManager manager = Current;
            if (manager == null || !(e.NewValue is string name))
                return;
            var region = new Region(d, manager._container);
            // Naming a second element with a name already in use replaces the earlier region in
            // this stub; Prism's region collection throws on a duplicate region name.
            manager._regions[name] = region;
            if (manager._pendingViews.Remove(name, out List<Type> pending))
                pending.ForEach(t => region.Add(manager.CreateView(t)));
        }
    }
}
