/*
 * Gives the main window two navigation commands and the shared application commands. A command's
 * parameter names a view, which is shown in either the content region or the right panel region.
 */
using OfficeToolPlus.Core;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace OfficeToolPlus.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private readonly IRegionManager _regionManager;
        private DelegateCommand<string> _navigateCommand;
        private DelegateCommand<string> _openPanelCommand;

        public MainWindowViewModel(IRegionManager regionManager, IApplicationCommands applicationCommands)
        {
            _regionManager = regionManager;
            ApplicationCommands = applicationCommands;
        }

        public IApplicationCommands ApplicationCommands { get; }

        /// <summary>
        /// Each command is created on first read and reused afterwards, so bindings always receive
        /// the same instance.
        /// </summary>
        public DelegateCommand<string> NavigateCommand => _navigateCommand ??= new DelegateCommand<string>(page => _regionManager.RequestNavigate(RegionNames.ContentRegion, page));

        public DelegateCommand<string> OpenPanelCommand => _openPanelCommand ??= new DelegateCommand<string>(panel => _regionManager.RequestNavigate(RegionNames.RightPanelRegion, panel));
    }
}
