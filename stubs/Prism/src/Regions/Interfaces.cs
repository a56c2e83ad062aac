// Stand-in for the Prism library, written from this project's callers.
using System;
using System.Collections.Generic;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    public interface IRegion
    {
        string Name { get; }

        IEnumerable<object> Views { get; }

        IEnumerable<object> ActiveViews { get; }

        IRegionNavigationService NavigationService { get; }

        void Add(object view);

        void Remove(object view);

        void RemoveAll();

        void Activate(object view);

        void Deactivate(object view);
    }

    public interface IRegionNavigationService
    {
        IRegion Region { get; }

        IRegionNavigationJournal Journal { get; }

        void RequestNavigate(string target);

        void RequestNavigate(string target, NavigationParameters navigationParameters);
    }

    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

        void GoBack();

        void Clear();
    }

    public interface INavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IConfirmNavigationRequest : INavigationAware
    {
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }

    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }
}
