// Stand-in for the Prism library, written from this project's callers.
using Prism.Common;
using System;

namespace Prism.Regions
{
    public class NavigationParameters : ParametersBase
    {
    }

    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri, NavigationParameters navigationParameters)
        {
            NavigationService = navigationService;
            Uri = uri;
            Parameters = navigationParameters ?? new NavigationParameters();
        }

        public IRegionNavigationService NavigationService { get; }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }
}
