// Stand-in for the Prism library, written from this project's callers.
using System;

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
        void RemoveAll();
    }

    public interface IRegionNavigationService
    {
        IRegionNavigationJournal Journal { get; }

        void RequestNavigate(string target);
    }

    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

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
