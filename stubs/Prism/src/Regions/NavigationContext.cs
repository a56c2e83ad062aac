// Stand-in for the Prism library, written from this project's callers.
using Prism.Common;

namespace Prism.Regions
{
    public class NavigationParameters : ParametersBase
    {
    }

    public class NavigationContext
    {
        /// <summary>
        /// Unlike Prism's, this takes no Uri, so no query-string values are merged into Parameters.
        /// </summary>
        public NavigationContext(IRegionNavigationService navigationService, NavigationParameters navigationParameters)
        {
            NavigationService = navigationService;
            Parameters = navigationParameters ?? new NavigationParameters();
        }

        public IRegionNavigationService NavigationService { get; }

        public NavigationParameters Parameters { get; }
    }
}
