/*
 * Backs the pop-up input panel. Navigation hands it an InputData, and the view binds InputValue.
 * Confirm passes that text to the callback, then clears the panel's region.
 */
using OfficeToolPlus.Modules.PopInputDialog.PopInputData;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace OfficeToolPlus.Modules.PopInputDialog.ViewModels
{
    public class PopInputPanelViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IRegionManager _regionManager;

        private InputData _inputData;
        private string _inputValue;
        private bool _isFocused;

        private DelegateCommand _cancelCommand;
        private DelegateCommand _comfirmCommand;

        /// <summary>
        /// False lets Prism drop this view from the region when it is deactivated instead of
        /// keeping it alive.
        /// </summary>
        public bool KeepAlive => false;

        public PopInputPanelViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Without an InputData parameter nothing is set, so confirm would close the panel
            // without calling back.
            if (navigationContext.Parameters["inputData"] is InputData inputData)
            {
                InputData = inputData;
                IsFocused = true;
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so navigating here may reuse an existing instance.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }


        public InputData InputData
        {
            get => _inputData;
            set => SetProperty(ref _inputData, value);
        }

        public string InputValue
        {
            get => _inputValue;
            set => SetProperty(ref _inputValue, value);
        }

        public bool IsFocused
        {
            get => _isFocused;
            set => SetProperty(ref _isFocused, value);
        }

        public DelegateCommand CancelComand => _cancelCommand ?? (_cancelCommand = new DelegateCommand(ExecuteCancelComand));

        void ExecuteCancelComand()
        {
            // Removes every view in that region, not only this panel, and never invokes the
            // callback.
            _regionManager.Regions["InputPanelRegion"].RemoveAll();
        }

        public DelegateCommand ConfirmCommand => _comfirmCommand ?? (_comfirmCommand = new DelegateCommand(ExecuteConfirmCommand));

        void ExecuteConfirmCommand()
        {
            // The callback runs before the region is cleared. A null InputData or Action skips it
            // but still closes the panel, and InputValue stays null if nothing was typed.
            InputData?.Action?.Invoke(InputValue);
            _regionManager.Regions["InputPanelRegion"].RemoveAll();
        }
    }
}
