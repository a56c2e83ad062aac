/*
 * Backs the deploy page. It loads the preferences file into the shared PreferenceReader when
 * created and keeps the install configuration that a navigation hands over. It also collects
 * edited preference values. Opening a policy sends the right panel to PreferenceControl with that
 * policy. When a later navigation brings a PreferenceData, OnNavigatedTo replaces or removes the
 * matching entry, so Preferences holds at most one value per App and ID.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using OfficeToolPlus.Core;
using OfficeToolPlus.Core.Base;
using OfficeToolPlus.Core.Mvvm;
using OfficeToolPlus.Libraries.Office.Preference;
using OfficeToolPlus.Libraries.Office.XML;
using Prism.Commands;
using Prism.Regions;

namespace OfficeToolPlus.Modules.Deploy.ViewModels;

public class DeployContentViewModel : RegionViewModelBase
{
    private XMLConfiguration _installConfig;
    private DelegateCommand<PreferencePolicy> _openPreferenceCommand;

    public DeployContentViewModel(IRegionManager regionManager) : base(regionManager)
    {
        // Clearing first replaces whatever an earlier load left in the shared reader. If the file
        // is missing, the reader keeps its previous contents.
        if (File.Exists(ComponentsPath.PreferencesPath))
        {
            PreferenceReader.Clear();
            PreferenceReader.Load(ComponentsPath.PreferencesPath);
        }
    }

    public XMLConfiguration InstallConfig
    {
        get => _installConfig;
        set => SetProperty(ref _installConfig, value);
    }

    /// <summary>
    /// Read from the static reader on every get, so it reflects the latest load.
    /// </summary>
    public List<PreferencePolicy> Policies => PreferenceReader.GetPolicies();

    public ObservableCollection<PreferenceData> Preferences { get; } = new ObservableCollection<PreferenceData>();

    public DelegateCommand<PreferencePolicy> OpenPreferenceCommand => _openPreferenceCommand ??= new DelegateCommand<PreferencePolicy>(ExecuteOpenPreferenceCommand);

    private void ExecuteOpenPreferenceCommand(PreferencePolicy policy)
    {
        // The policy is looked up again by name in the same preferences file, and that result is
        // what PreferenceControl receives.
        var parameters = new NavigationParameters { { "preference", PreferenceReader.GetPolicyByName(ComponentsPath.PreferencesPath, policy.Name) } };
        RegionManager.RequestNavigate(RegionNames.RightPanelRegion, "PreferenceControl", parameters);
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (navigationContext.Parameters["installConfig"] is XMLConfiguration installConfig)
        {
            InstallConfig = installConfig;
        }

        if (navigationContext.Parameters["preference"] is PreferenceData preference)
        {
            // Entries match by App and ID, not by reference. A new key goes to the end, and an
            // existing key keeps its place: with A, B, C and a new value for B, index is 1, B is
            // removed and the new value is inserted at 1.
            var entry = Preferences.FirstOrDefault(p => p.App == preference.App && p.ID == preference.ID);
            var index = entry == null ? Preferences.Count : Preferences.IndexOf(entry);
            // With a null entry, Remove finds nothing and changes nothing.
            Preferences.Remove(entry);

            // A null Value drops the entry and inserts nothing.
            if (preference.Value != null)
            {
                Preferences.Insert(index, preference);
            }
        }
    }
}
