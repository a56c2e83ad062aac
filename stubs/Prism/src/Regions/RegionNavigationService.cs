// Stand-in for the Prism library, written from this project's callers.
using Prism.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Regions
{
    /// <summary>
    /// Navigation of one region: the active views confirm leaving (IConfirmNavigationRequest), an existing
    /// view of the target's type is reused when it agrees (IsNavigationTarget), else the container builds
    /// one; the left views get OnNavigatedFrom, the target is activated, recorded in the journal and gets
    /// OnNavigatedTo. A target is named as registered with RegisterForNavigation.
    /// </summary>
    internal sealed class RegionNavigationService : IRegionNavigationService
    {
        private readonly UnityContainerExtension _container;
        private readonly RegionNavigationJournal _journal;

        public RegionNavigationService(IRegion region, UnityContainerExtension container)
        {
            Region = region;
            _container = container;
            _journal = new RegionNavigationJournal(this);
        }

        public IRegion Region { get; }

        public IRegionNavigationJournal Journal => _journal;

        public void RequestNavigate(string target) => RequestNavigate(target, null);

        public void RequestNavigate(string target, NavigationParameters navigationParameters)
        {
            navigationParameters ??= new NavigationParameters();
            Navigate(target, navigationParameters, () => _journal.Record(target, navigationParameters));
        }

        internal void Navigate(string target, NavigationParameters navigationParameters, Action onNavigated)
        {
            var context = new NavigationContext(this, new Uri(target, UriKind.Relative), navigationParameters);
            List<object> leaving = Region.ActiveViews.ToList();
            Confirm(leaving.SelectMany(ViewAndModel.Of<IConfirmNavigationRequest>).ToList(), 0, context, () =>
            {
                Type viewType = _container.NavigationTargets.TryGetValue(target, out Type registered)
                    ? registered
                    : throw new InvalidOperationException("No view is registered for navigation as '" + target + "'.");
                object view = Region.Views.FirstOrDefault(v => v.GetType() == viewType
                    && ViewAndModel.Of<INavigationAware>(v).All(n => n.IsNavigationTarget(context)));
                if (view == null)
                {
                    view = _container.Resolve(viewType);
                    Region.Add(view);
                }
                foreach (object left in leaving.Where(v => v != view))
                    foreach (INavigationAware aware in ViewAndModel.Of<INavigationAware>(left))
                        aware.OnNavigatedFrom(context);
                Region.Activate(view);
                onNavigated();
                foreach (INavigationAware aware in ViewAndModel.Of<INavigationAware>(view))
                    aware.OnNavigatedTo(context);
            });
        }

        private static void Confirm(List<IConfirmNavigationRequest> confirmers, int index, NavigationContext context, Action proceed)
        {
            if (index == confirmers.Count)
                proceed();
            else
                confirmers[index].ConfirmNavigationRequest(context, canNavigate =>
                {
                    if (canNavigate)
                        Confirm(confirmers, index + 1, context, proceed);
                });
        }
    }

    /// <summary>
    /// Back history of one region's navigation.
    /// </summary>
    internal sealed class RegionNavigationJournal : IRegionNavigationJournal
    {
        private readonly RegionNavigationService _navigationService;
        private readonly Stack<(string Target, NavigationParameters Parameters)> _back = new Stack<(string, NavigationParameters)>();
        private (string Target, NavigationParameters Parameters)? _current;

        public RegionNavigationJournal(RegionNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public bool CanGoBack => _back.Count > 0;

        public void GoBack()
        {
            if (!CanGoBack)
                return;
            var entry = _back.Peek();
            _navigationService.Navigate(entry.Target, entry.Parameters, () =>
            {
                _back.Pop();
                _current = entry;
            });
        }

        public void Clear()
        {
            _back.Clear();
            _current = null;
        }

        internal void Record(string target, NavigationParameters navigationParameters)
        {
            if (_current != null)
                _back.Push(_current.Value);
            _current = (target, navigationParameters);
        }
    }
}
