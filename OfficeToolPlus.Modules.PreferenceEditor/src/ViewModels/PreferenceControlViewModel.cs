/*
 * Drives a side-panel editor for one preference policy passed in the navigation parameter
 * "preference". OnNavigatedTo reads the policy's InputType, shows the matching input control and
 * fills in its caption, limits or choices. Apply turns the user's input into a PreferenceData, and
 * Reset builds one with a null Value. Both are passed on by navigating ContentRegion to
 * DeployContent, and then every view in RightPanelRegion is removed. Navigating here without a
 * policy just closes the panel.
 */
using System.Collections.ObjectModel;
using System.Windows;
using OfficeToolPlus.Libraries.Office.Preference;
using OfficeToolPlus.Core.Base;
using OfficeToolPlus.Core.Base.Preference;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace OfficeToolPlus.Modules.PreferenceEditor.ViewModels
{
    public class PreferenceControlViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IRegionManager _regionManager;
        private PreferencePolicy _preferenceData;
        private string _preferenceCaption;
        private bool _preferenceCheckValue;
        private string _preferenceStringValue;
        private int _preferenceStringMaxValue;
        private long _preferenceSliderValue;
        private long _preferenceSliderMinValue;
        private long _preferenceSliderMaxValue;
        private ObservableCollection<System.Windows.Controls.ComboBoxItem> _preferenceDropdownItems;
        private System.Windows.Controls.ComboBoxItem _preferenceSelectedItem;
        private Visibility _preferenceCheckBoxVisibility = Visibility.Collapsed;
        private Visibility _preferenceTextBoxVisibility = Visibility.Collapsed;
        private Visibility _preferenceSliderVisibility = Visibility.Collapsed;
        private Visibility _preferenceComboBoxVisibility = Visibility.Collapsed;

        private DelegateCommand _closePanelCommand;
        private DelegateCommand _applyPreferenceSetting;
        private DelegateCommand _resetPreferenceSetting;

        /// <summary>
        /// False tells Prism to remove this view from its region when it is deactivated instead of
        /// keeping it cached.
        /// </summary>
        public bool KeepAlive => false;

        /// <summary>
        /// Prism asks this when deciding whether an existing view can handle a new navigation
        /// request. It returns true only when the passed policy has the same Name and Application
        /// as the one already shown. So reopening the same preference reuses this instance, and any
        /// other preference does not.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters["preference"] is PreferencePolicy preference && PreferenceData != null && PreferenceData.Name.Equals(preference.Name) && PreferenceData.Application.Equals(preference.Application))
            {
                return true;
            }

            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A missing parameter, or one that is not a PreferencePolicy, falls through to the
            // else branch, which closes the panel.
            if (navigationContext.Parameters["preference"] is PreferencePolicy preference)
            {
                PreferenceData = preference;
                switch (preference.InputType)
                {
                    case InputType.CheckBox:
                        // A checkbox has no caption, so any caption from an earlier policy is
                        // cleared.
                        PreferenceCaption = null;
                        PreferenceCheckBoxVisibility = Visibility.Visible;
                        break;
                    case InputType.TextBox:
                        // The null-forgiving casts assume InputData matches InputType. A mismatch
                        // throws a NullReferenceException here.
                        PreferenceCaption = (preference.InputData as TextBoxType)!.Caption;
                        PreferenceStringMaxValue = (preference.InputData as TextBoxType)!.MaxLength;
                        PreferenceTextBoxVisibility = Visibility.Visible;
                        break;
                    case InputType.Slider:
                        PreferenceCaption = (preference.InputData as SliderType)!.Caption;
                        // The slider starts at its minimum. For a range of 5 to 50, it opens
                        // showing 5.
                        PreferenceSliderValue = (preference.InputData as SliderType)!.MinValue;
                        PreferenceSliderMinValue = (preference.InputData as SliderType)!.MinValue;
                        PreferenceSliderMaxValue = (preference.InputData as SliderType)!.MaxValue;
                        PreferenceSliderVisibility = Visibility.Visible;
                        break;
                    case InputType.DropdownList:
                        // Only the first entry is marked selected. For KeyValues {1:"Low",
                        // 2:"High"}, "Low" starts selected and its Tag is 1.
                        bool isSelected = true;
                        PreferenceCaption = (preference.InputData as DropdownListType)!.Caption;
                        // A reused view keeps its list, so it is emptied before the items are added.
                        PreferenceDropdownItems.Clear();
                        foreach (var item in (preference.InputData as DropdownListType)!.KeyValues)
                        {
                            PreferenceDropdownItems.Add(new System.Windows.Controls.ComboBoxItem()
                            {
                                Content = item.Value,
                                Tag = item.Key,
                                IsSelected = isSelected
                            });
                            isSelected = false;
                        }

                        PreferenceComboBoxVisibility = Visibility.Visible;
                        break;
                    // Any other input kind shows no control and leaves the current state as it is.
                    default:
                        return;
                }
            }
            else
            {
                // With no policy to edit, the panel is removed instead of showing an empty editor.
                ClosePanelCommand.Execute();
            }
        }

        public PreferenceControlViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        /// <summary>
        /// Hands the built preference to the DeployContent view through navigation, then closes
        /// this panel.
        /// </summary>
        private void SetPreference(PreferenceData preferenceData)
        {
            NavigationParameters parameters = new NavigationParameters { { "preference", preferenceData } };

            // Navigation happens before the panel is closed, while this view model is still
            // active.
            _regionManager.RequestNavigate("ContentRegion", "DeployContent", parameters);

            // Removing every view from RightPanelRegion also removes this view, since KeepAlive is
            // false.
            ClosePanelCommand.Execute();
        }

        public PreferencePolicy PreferenceData
        {
            get => _preferenceData;
            set => SetProperty(ref _preferenceData, value);
        }

        public string PreferenceCaption
        {
            get => _preferenceCaption;
            set => SetProperty(ref _preferenceCaption, value);
        }

        public bool PreferenceCheckValue
        {
            get => _preferenceCheckValue;
            set => SetProperty(ref _preferenceCheckValue, value);
        }

        public string PreferenceStringValue
        {
            get => _preferenceStringValue;
            set => SetProperty(ref _preferenceStringValue, value);
        }

        public int PreferenceStringMaxValue
        {
            get => _preferenceStringMaxValue;
            set => SetProperty(ref _preferenceStringMaxValue, value);
        }

        public long PreferenceSliderValue
        {
            get => _preferenceSliderValue;
            set => SetProperty(ref _preferenceSliderValue, value);
        }

        public long PreferenceSliderMinValue
        {
            get => _preferenceSliderMinValue;
            set => SetProperty(ref _preferenceSliderMinValue, value);
        }

        public long PreferenceSliderMaxValue
        {
            get => _preferenceSliderMaxValue;
            set => SetProperty(ref _preferenceSliderMaxValue, value);
        }

        public ObservableCollection<System.Windows.Controls.ComboBoxItem> PreferenceDropdownItems
        {
            // Created on first read, so the Clear call in OnNavigatedTo always has a list to work
            // on.
            get => _preferenceDropdownItems ??= new ObservableCollection<System.Windows.Controls.ComboBoxItem>();
            set => SetProperty(ref _preferenceDropdownItems, value);
        }

        public System.Windows.Controls.ComboBoxItem PreferenceSelectedItem
        {
            get => _preferenceSelectedItem;
            set => SetProperty(ref _preferenceSelectedItem, value);
        }

        public Visibility PreferenceCheckBoxVisibility
        {
            get => _preferenceCheckBoxVisibility;
            set => SetProperty(ref _preferenceCheckBoxVisibility, value);
        }

        public Visibility PreferenceTextBoxVisibility
        {
            get => _preferenceTextBoxVisibility;
            set => SetProperty(ref _preferenceTextBoxVisibility, value);
        }

        public Visibility PreferenceSliderVisibility
        {
            get => _preferenceSliderVisibility;
            set => SetProperty(ref _preferenceSliderVisibility, value);
        }

        public Visibility PreferenceComboBoxVisibility
        {
            get => _preferenceComboBoxVisibility;
            set => SetProperty(ref _preferenceComboBoxVisibility, value);
        }

        /// <summary>
        /// Created once on first use and returned on every later read. The same pattern is used by
        /// the other two commands.
        /// </summary>
        public DelegateCommand ClosePanelCommand => _closePanelCommand ??= new DelegateCommand(ExecuteClosePanelCommand);

        private void ExecuteClosePanelCommand()
        {
            _regionManager.Regions["RightPanelRegion"].RemoveAll();
        }

        public DelegateCommand ApplyPreferenceSetting => _applyPreferenceSetting ??= new DelegateCommand(ExecuteApplyPreferenceSetting);

        /// <summary>
        /// Turns the current input into a PreferenceData, using the policy already set by
        /// OnNavigatedTo.
        /// </summary>
        private void ExecuteApplyPreferenceSetting()
        {
            // ID and App come from the policy's Name and Application, and the registry value type
            // from RegType. These fields are filled in whatever the input kind is.
            PreferenceData preference = new PreferenceData()
            {
                ID = PreferenceData.Name,
                App = PreferenceData.Application,
                RegistryType = PreferenceData.RegType
            };

            // An input kind outside these four leaves Key, Name and Value unset, but the
            // preference is still sent.
            switch (PreferenceData.InputType)
            {
                case InputType.CheckBox:
                    preference.Key = PreferenceData.Key;
                    // For a checkbox, the value name comes from the policy itself. The other three
                    // kinds take it from their InputData.
                    preference.Name = PreferenceData.ValueName;
                    // Checked sends the text form of EnableValue and unchecked sends DisableValue.
                    // So the stored value is whatever the policy defines, not true or false.
                    preference.Value = PreferenceCheckValue ? (PreferenceData.InputData as CheckBoxType)!.EnableValue.ToString() : (PreferenceData.InputData as CheckBoxType)!.DisableValue.ToString();
                    break;
                case InputType.TextBox:
                    preference.Key = PreferenceData.Key;
                    preference.Name = (PreferenceData.InputData as TextBoxType)!.ValueName;
                    // The text is sent as typed. The length limit comes only from
                    // PreferenceStringMaxValue in the view.
                    preference.Value = PreferenceStringValue;
                    break;
                case InputType.Slider:
                    preference.Key = PreferenceData.Key;
                    preference.Name = (PreferenceData.InputData as SliderType)!.ValueName;
                    // The long slider position is sent as its decimal text. For example, 30
                    // becomes "30".
                    preference.Value = PreferenceSliderValue.ToString();
                    break;
                case InputType.DropdownList:
                    preference.Key = PreferenceData.Key;
                    preference.Name = (PreferenceData.InputData as DropdownListType)!.ValueName;
                    // Tag holds the key set in OnNavigatedTo, so the key is sent rather than the
                    // displayed text. For example, choosing "High" sends "2".
                    preference.Value = PreferenceSelectedItem.Tag.ToString();
                    break;
            }

            SetPreference(preference);
        }

        public DelegateCommand ResetPreferenceSetting => _resetPreferenceSetting ??= new DelegateCommand(ExecuteResetPreferenceSetting);

        /// <summary>
        /// Sends a preference that carries only App and ID, with Value set to null.
        /// </summary>
        private void ExecuteResetPreferenceSetting()
        {
            // Key, Name and RegistryType are left unset here, unlike in Apply.
            var preference = new PreferenceData()
            {
                App = PreferenceData.Application,
                ID = PreferenceData.Name,
                Value = null
            };

            SetPreference(preference);
        }
    }
}
