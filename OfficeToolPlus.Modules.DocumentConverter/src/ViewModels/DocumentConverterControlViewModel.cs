/*
 * Backs the document conversion view. Users queue Word, PowerPoint or Excel files one by one or
 * from a folder. Each entry carries the output extension and index chosen in that application's
 * combo boxes. Before queuing, the App Paths registry key is checked for the application. A run
 * hands each application's files to Converter on a background task. Afterwards, every entry whose
 * output file exists is dropped from the queue and, if requested, its source is deleted. A task
 * message, the start/cancel button visibility and a pop message report each run, and one
 * cancellation source per run is shared with Cancel.
 */
using System;
using System.Windows;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using OfficeToolPlus.Core.Events.PopMessage;
using OfficeToolPlus.Core.Events.TaskMessage;
using OfficeToolPlus.Libraries.OpenFolderDialog;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using OfficeToolPlus.Core;
using System.Threading;
using OfficeToolPlus.Modules.DocumentConverter.Conversion;
using System.Collections.Generic;
using System.Windows.Controls;
using GoogleAnalytics;
using OfficeApp = OfficeToolPlus.Core.Base.TargetApp;
using OpenFolderDialog = OfficeToolPlus.Libraries.OpenFolderDialog.OpenFolderDialog;

namespace OfficeToolPlus.Modules.DocumentConverter.ViewModels;

public class DocumentConverterControlViewModel : BindableBase, INavigationAware, IActiveAware
{
    /// <summary>
    /// Null until the first OnNavigatedTo, then replaced on every navigation to this view; GoBack
    /// and CanGoBack read it.
    /// </summary>
    private IRegionNavigationService navigationService;
    private readonly IEventAggregator _ea;
    private readonly IApplicationCommands _applicationCommands;
    /// <summary>
    /// Holds the source of the latest run and stays set after that run ends, so Cancel finds a
    /// non-null value once any run has started.
    /// </summary>
    private CancellationTokenSource convertCancellationToken;

    public DocumentConverterControlViewModel(IEventAggregator ea, IApplicationCommands applicationCommands)
    {
        _ea = ea;
        _applicationCommands = applicationCommands;
        // ObservesCanExecute re-queries CanGoBack whenever PropertyChanged is raised for it, which
        // OnNavigatedTo does after storing the service.
        GoBackCommand = new DelegateCommand(GoBack).ObservesCanExecute(() => CanGoBack);
        // Registered with the application-wide go-back command, so invoking that shared command
        // reaches this view's GoBack.
        _applicationCommands.GoBackCommand.RegisterCommand(GoBackCommand);
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning true makes the region reuse this instance on every navigation, so queued files
        // and chosen options persist between visits.
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {

    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        navigationService = navigationContext.NavigationService;
        // CanGoBack depends on the service just stored, so raising the change here makes the
        // go-back command re-evaluate whether it can execute.
        RaisePropertyChanged(nameof(CanGoBack));

        AnalyticsManager.Current.DefaultTracker.Send(HitBuilder.CreateScreenView("Convert").Build());
    }

    /// <summary>
    /// Starts true; the setter raises IsActiveChanged even when the value does not change.
    /// </summary>
    private bool _isActivate = true;
    #region Implement IActiveAware

    public event EventHandler IsActiveChanged;

    public bool IsActive
    {
        get { return _isActivate; }
        set
        {
            _isActivate = value;
            OnIsActiveChanged();
        }
    }
    private void OnIsActiveChanged()
    {
        // Mirrors activity onto the go-back command, which a composite command that monitors
        // activity uses to decide whether to include it.
        GoBackCommand.IsActive = IsActive;
        IsActiveChanged?.Invoke(this, new EventArgs());
    }
    #endregion

    #region GoBackCommand & CanGoBack Property

    /// <summary>
    /// Reads the journal of the navigation service captured in OnNavigatedTo; before the first
    /// navigation no service is known, so it is false.
    /// </summary>
    public bool CanGoBack => navigationService?.Journal.CanGoBack ?? false;
    public DelegateCommand GoBackCommand { get; private set; }

    private void GoBack()
    {
        // Clearing the journal first leaves Home with no back entry, so CanGoBack is false there.
        navigationService.Journal.Clear();
        navigationService.RequestNavigate("Home");
    }

    #endregion

    private void SendPopMessage(string caption, string message, PopMessageIcon messageKind)
    {
        _ea.GetEvent<PopMessageSentEvent>().Publish(new PopMessage
        {
            Caption = caption,
            Message = message,
            MessageKind = messageKind
        });
    }

    private void SendTaskMessage(TaskMessage taskMessage)
    {
        // A run publishes the same TaskMessage object twice, first as New and then as Completed,
        // so subscribers can pair the two by TaskID.
        _ea.GetEvent<TaskSettedEvent>().Publish(taskMessage);
    }

    #region ConvertDocument

    private ObservableCollection<ConversionFile> _convertFileList;
    public ObservableCollection<ConversionFile> ConvertFileList
    {
        // Created on first read, so bindings and commands see null only if the setter is given
        // null.
        get => _convertFileList ?? (_convertFileList = new ObservableCollection< ConversionFile>());
        set => SetProperty(ref _convertFileList, value);
    }

    /// <summary>
    /// Each input/output pair holds the selected combo box items: ToolTip carries the file
    /// extension, including its dot, and Tag carries an integer output index read with int.Parse.
    /// </summary>
    private ComboBoxItem _convertWordInput;
    public ComboBoxItem ConvertWordInput
    {
        get => _convertWordInput;
        set => SetProperty(ref _convertWordInput, value);
    }

    private ComboBoxItem _convertWordOutput;
    public ComboBoxItem ConvertWordOutput
    {
        get => _convertWordOutput;
        set => SetProperty(ref _convertWordOutput, value);
    }

    private ComboBoxItem _convertPowerPointInput;
    public ComboBoxItem ConvertPowerPointInput
    {
        get => _convertPowerPointInput;
        set => SetProperty(ref _convertPowerPointInput, value);
    }

    private ComboBoxItem _convertPowerPointOutput;
    public ComboBoxItem ConvertPowerPointOutput
    {
        get => _convertPowerPointOutput;
        set => SetProperty(ref _convertPowerPointOutput, value);
    }

    private ComboBoxItem _convertExcelInput;
    public ComboBoxItem ConvertExcelInput
    {
        get => _convertExcelInput;
        set => SetProperty(ref _convertExcelInput, value);
    }

    private ComboBoxItem _convertExcelOutput;
    public ComboBoxItem ConvertExcelOutput
    {
        get => _convertExcelOutput;
        set => SetProperty(ref _convertExcelOutput, value);
    }

    /// <summary>
    /// Read by the background run only after the converters return, so a change made mid-run still
    /// decides whether sources are deleted.
    /// </summary>
    private bool _convertDeleteSourceFile;
    public bool ConvertDeleteSourceFile
    {
        get => _convertDeleteSourceFile;
        set => SetProperty(ref _convertDeleteSourceFile, value);
    }

    /// <summary>
    /// Selects recursive listing through GetFilesByPath instead of the chosen folder's top-level
    /// files only.
    /// </summary>
    private bool _convertSearchOnSubfolders;
    public bool ConvertSearchOnSubfolders
    {
        get => _convertSearchOnSubfolders;
        set => SetProperty(ref _convertSearchOnSubfolders, value);
    }

    /// <summary>
    /// Visible is the default Visibility value, so the start button shows and cancel stays hidden
    /// until a run begins.
    /// </summary>
    private Visibility _convertStartVisibility;
    public Visibility ConvertStartVisibility
    {
        get => _convertStartVisibility;
        set => SetProperty(ref _convertStartVisibility, value);
    }

    private Visibility _convertCancelVisibility = Visibility.Collapsed;
    public Visibility ConvertCancelVisibility
    {
        get => _convertCancelVisibility;
        set => SetProperty(ref _convertCancelVisibility, value);
    }

    private bool CheckApplication(string appName)
    {
        // RegistryView.Default opens the view matching the process bitness; the base key is
        // disposed in finally on every return path.
        RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
        try
        {
            using RegistryKey registyKey = hklm.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths", RegistryKeyPermissionCheck.ReadSubTree);
            if (registyKey != null)
            {
                string[] registryNames = registyKey.GetSubKeyNames();
                foreach (string currentName in registryNames)
                {
                    // Substring match ignoring case: "winword" matches a key such as WINWORD.EXE,
                    // and any key whose name contains the text counts as found.
                    if (currentName.Contains(appName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        catch (Exception e)
        {
            // A registry error is shown and reported as not installed, so the caller then also
            // shows its app-not-found message.
            SendPopMessage(AppHelper.GetString("Error"), e.Message, PopMessageIcon.Error);
            return false;
        }
        finally
        {
            hklm.Dispose();
        }
    }

    private DelegateCommand<string> _convertSelectFiles;
    public DelegateCommand<string> ConvertSelectFiles =>
        _convertSelectFiles ?? (_convertSelectFiles = new DelegateCommand<string>(ExecuteConvertSelectFiles));

    void ExecuteConvertSelectFiles(string parameter)
    {
        // Registry keys use executable names, so Word and PowerPoint are mapped while Excel is
        // searched under its own name; this mapping ignores case, but the switches below match
        // exact spelling.
        string appName = parameter;
        if (appName.Equals("Word", StringComparison.OrdinalIgnoreCase))
        {
            appName = "winword";
        }
        else if (appName.Equals("PowerPoint", StringComparison.OrdinalIgnoreCase))
        {
            appName = "powerpnt";
        }
        if (CheckApplication(appName))
        {
            // A parameter other than the three exact names gives Unknown, an empty format and
            // index -1, and such entries are never passed to a converter.
            OfficeApp officeApp = parameter switch
            {
                "Word" => OfficeApp.Word,
                "PowerPoint" => OfficeApp.PowerPoint,
                "Excel" => OfficeApp.Excel,
                _ => OfficeApp.Unknown,
            };
            string inputFormat = parameter switch
            {
                "Word" => ConvertWordInput.ToolTip.ToString(),
                "PowerPoint" => ConvertPowerPointInput.ToolTip.ToString(),
                "Excel" => ConvertExcelInput.ToolTip.ToString(),
                _ => string.Empty,
            };
            string outputFormat = parameter switch
            {
                "Word" => ConvertWordOutput.ToolTip.ToString(),
                "PowerPoint" => ConvertPowerPointOutput.ToolTip.ToString(),
                "Excel" => ConvertExcelOutput.ToolTip.ToString(),
                _ => string.Empty,
            };
            // Tag must hold an integer string, since int.Parse throws otherwise and nothing in
            // this method catches it.
            int outputIndex = parameter switch
            {
                "Word" => int.Parse(ConvertWordOutput.Tag.ToString()),
                "PowerPoint" => int.Parse(ConvertPowerPointOutput.Tag.ToString()),
                "Excel" => int.Parse(ConvertExcelOutput.Tag.ToString()),
                _ => -1,
            };
            // With parameter "Word" and input ".docx", the filter becomes "Word File
            // (*.docx)|*.docx".
            OpenFileDialog openFileDialog = new()
            {
                Filter = parameter + " File (*" + inputFormat + ")|*" + inputFormat,
                Multiselect = true
            };
            bool? dialogResult = openFileDialog.ShowDialog();
            if (dialogResult == true)
            {
                string[] files = openFileDialog.FileNames;
                // Files are appended without a duplicate check, so picking the same file again
                // queues it twice.
                foreach (var file in files)
                {
                    var fileInfo = new FileInfo(file);
                    ConvertFileList.Add(new ConversionFile
                    {
                        OfficeApp = officeApp,
                        NewFormat = outputFormat,
                        FileInfo = fileInfo,
                        Index = outputIndex
                    });
                }
            }
        }
        else
        {
            SendPopMessage(AppHelper.GetString("Error"), string.Format(AppHelper.GetString("ErrAppNotFound"), parameter), PopMessageIcon.Error);
        }
    }

    private DelegateCommand<string> _convertSelectFolder;
    public DelegateCommand<string> ConvertSelectFolder =>
        _convertSelectFolder ?? (_convertSelectFolder = new DelegateCommand<string>(ExecuteConvertSelectFolder));

    /// <summary>
    /// Same setup as ExecuteConvertSelectFiles, but entries come from a folder and are filtered by
    /// extension, ignoring case.
    /// </summary>
    void ExecuteConvertSelectFolder(string parameter)
    {
        string appName = parameter;
        if (appName.Equals("Word", StringComparison.OrdinalIgnoreCase))
        {
            appName = "winword";
        }
        else if (appName.Equals("PowerPoint", StringComparison.OrdinalIgnoreCase))
        {
            appName = "powerpnt";
        }
        if (CheckApplication(appName))
        {
            OfficeApp officeApp = parameter switch
            {
                "Word" => OfficeApp.Word,
                "PowerPoint" => OfficeApp.PowerPoint,
                "Excel" => OfficeApp.Excel,
                _ => OfficeApp.Unknown,
            };
            string inputFormat = parameter switch
            {
                "Word" => ConvertWordInput.ToolTip.ToString(),
                "PowerPoint" => ConvertPowerPointInput.ToolTip.ToString(),
                "Excel" => ConvertExcelInput.ToolTip.ToString(),
                _ => string.Empty,
            };
            string outputFormat = parameter switch
            {
                "Word" => ConvertWordOutput.ToolTip.ToString(),
                "PowerPoint" => ConvertPowerPointOutput.ToolTip.ToString(),
                "Excel" => ConvertExcelOutput.ToolTip.ToString(),
                _ => string.Empty,
            };
            int outputIndex = parameter switch
            {
                "Word" => int.Parse(ConvertWordOutput.Tag.ToString()),
                "PowerPoint" => int.Parse(ConvertPowerPointOutput.Tag.ToString()),
                "Excel" => int.Parse(ConvertExcelOutput.Tag.ToString()),
                _ => -1,
            };
            OpenFolderDialog openFolderDialog = new();
            // The dialog is owned by the main window; any result other than Ok leaves the queue
            // unchanged.
            if (openFolderDialog.ShowDialog(Application.Current.MainWindow) == OpenFolderDialogResult.Ok)
            {
                // Each listing is built in full before the first entry is added, so an I/O or
                // access error shown below leaves the queue as it was.
                try
                {
                    if (ConvertSearchOnSubfolders)
                    {
                        // FileInfo.Extension includes the dot, so the selected input format must
                        // too; for example, "report.DOCX" matches ".docx".
                        GetFilesByPath(openFolderDialog.SelectedFolder).Where(p => p.Extension.Equals(inputFormat, StringComparison.OrdinalIgnoreCase)).ToList().ForEach(x =>
                        {
                            ConvertFileList.Add(new ConversionFile
                            {
                                OfficeApp = officeApp,
                                NewFormat = outputFormat,
                                FileInfo = x,
                                Index = outputIndex
                            });
                        });
                    }
                    else
                    {
                        // Only files directly inside the chosen folder are considered here.
                        foreach (var filePath in Directory.GetFiles(openFolderDialog.SelectedFolder).Where(p => Path.GetExtension(p).Equals(inputFormat, StringComparison.OrdinalIgnoreCase)))
                        {
                            ConvertFileList.Add(new ConversionFile
                            {
                                OfficeApp = officeApp,
                                NewFormat = outputFormat,
                                FileInfo = new FileInfo(filePath),
                                Index = outputIndex
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    SendPopMessage(AppHelper.GetString("Error"), e.Message, PopMessageIcon.Error);
                }
            }
        }
        else
        {
            SendPopMessage(AppHelper.GetString("Error"), string.Format(AppHelper.GetString("ErrAppNotFound"), parameter), PopMessageIcon.Error);
        }
    }

    /// <summary>
    /// Lists a folder's own files first, then recurses depth first into each subfolder; an
    /// unreadable subfolder throws out of the whole call instead of being skipped.
    /// </summary>
    private List<FileInfo> GetFilesByPath(string path)
    {
        var files = new List<FileInfo>();
        string[] filePaths = Directory.GetFiles(path);
        foreach (string filePath in filePaths)
        {
            files.Add(new FileInfo(filePath));
        }
        string[] subDirectories = Directory.GetDirectories(path);
        foreach (string dirPath in subDirectories)
        {
            files.AddRange(GetFilesByPath(dirPath));
        }
        return files;
    }

    private DelegateCommand _convertDocument;
    public DelegateCommand ConvertDocument =>
        _convertDocument ?? (_convertDocument = new DelegateCommand(ExecuteConvertDocument));

    void ExecuteConvertDocument()
    {
        // An empty queue makes the command do nothing, with no task message and no pop message.
        if (ConvertFileList.Any())
        {
            ConvertStartVisibility = Visibility.Collapsed;
            ConvertCancelVisibility = Visibility.Visible;
            // A new source per run; the run's continuation disposes its own source, so Cancel
            // after a finished run calls Cancel on a disposed source.
            convertCancellationToken = new();
            var runCancellation = convertCancellationToken;
            TaskMessage taskMessage = new()
            {
                TaskID = "Task_ConvertDocument",
                Message = AppHelper.GetString("Task_ConvertDocument"),
                MessageKind = TaskMessageKind.New
            };
            SendTaskMessage(taskMessage);
            // The token passed to Task.Run only prevents the start. If it is canceled first, the
            // task ends Canceled and the continuation still runs, showing no pop message.
            Task.Run(() =>
            {
                // Entries with an Unknown application fall into none of these lists and are never
                // converted.
                var wordFiles = ConvertFileList.Where(x => x.OfficeApp == OfficeApp.Word).ToList();
                var pptFiles = ConvertFileList.Where(x => x.OfficeApp == OfficeApp.PowerPoint).ToList();
                var xlsFiles = ConvertFileList.Where(x => x.OfficeApp == OfficeApp.Excel).ToList();
                // The converters skip a file whose output already exists, so its source is kept.
                var skippedFiles = ConvertFileList.Where(x => File.Exists(Path.ChangeExtension(x.FileInfo.FullName, x.NewFormat))).ToList();
                // Applications are converted one after another, Word, then PowerPoint, then Excel,
                // and each converter gets the same token.
                if (wordFiles.Any())
                {
                    Converter.ConvertWordDocument(wordFiles, runCancellation.Token);
                }
                if (pptFiles.Any())
                {
                    Converter.ConvertPowerPointDocument(pptFiles, runCancellation.Token);
                }
                if (xlsFiles.Any())
                {
                    Converter.ConvertExcelDocument(xlsFiles, runCancellation.Token);
                }
                // Iterating backwards keeps the remaining indices valid while entries are removed.
                // Dispatcher.Invoke waits for the UI thread, so each removal finishes before the
                // next index is read.
                for (int i = ConvertFileList.Count - 1; i >= 0; i--)
                {
                    var file = ConvertFileList[i];
                    string outputPath = Path.ChangeExtension(file.FileInfo.FullName, file.NewFormat);
                    // Success is judged only by the output file existing, so entries whose output
                    // was not produced stay queued, while skipped entries are removed as well.
                    if (File.Exists(outputPath))
                    {
                        if (ConvertDeleteSourceFile)
                        {
                            // skippedFiles.Contains compares entry references, since
                            // ConversionFile does not override Equals.
                            if (file.FileInfo.Exists && !skippedFiles.Contains(file))
                            {
                                // The source is deleted only when this run wrote its output, never
                                // for a file that failed or was skipped.
                                file.FileInfo.Delete();
                            }
                        }
                        // The collection is bound to the view, so each removal is marshalled to
                        // the UI thread.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ConvertFileList.Remove(file);
                        }));
                    }
                }
            }, runCancellation.Token).ContinueWith(t =>
            {
                // The continuation runs whatever the outcome; success, fault and cancellation all
                // complete the task message and restore the buttons.
                taskMessage.MessageKind = TaskMessageKind.Completed;
                SendTaskMessage(taskMessage);
                ConvertStartVisibility = Visibility.Visible;
                ConvertCancelVisibility = Visibility.Collapsed;
                if (t.IsCompletedSuccessfully)//Task completed successfully.
                {
                    SendPopMessage(AppHelper.GetString("ConvertDocuments"), AppHelper.GetString("SuccessSave"), PopMessageIcon.Success);
                    AnalyticsManager.Current.DefaultTracker.Send(HitBuilder.CreateCustomEvent("Document", "Convert", "Successfully").Build());
                }
                else if (t.IsFaulted)//An exception was thrown during the execution of the task. (Not set if canceled.)
                {
                    // The task wraps the thrown error in an AggregateException, so the inner
                    // exception's message is preferred when there is one.
                    SendPopMessage(AppHelper.GetString("Error"), (t.Exception.InnerException ?? t.Exception).Message, PopMessageIcon.Error);
                    AnalyticsManager.Current.DefaultTracker.Send(HitBuilder.CreateCustomEvent("Document", "Convert", "Failed").Build());
                }
                // Disposes this run's own source captured in runCancellation, not whatever the
                // field holds if another run has started since.
                runCancellation.Dispose();
            });
        }
    }

    private DelegateCommand _cancelConvert;
    public DelegateCommand CancelConvertDocument =>
        _cancelConvert ?? (_cancelConvert = new DelegateCommand(ExecuteCancelConvertDocument));

    void ExecuteCancelConvertDocument()
    {
        // The field is null only before the first run and afterwards keeps the latest source.
        if (convertCancellationToken != null)
        {
            // Signals the token held by Task.Run and the converters; the buttons below change
            // before the background work has actually stopped.
            convertCancellationToken.Cancel();
            // The buttons are restored at once, and the continuation sets the same values again
            // when the run ends.
            ConvertStartVisibility = Visibility.Visible;
            ConvertCancelVisibility = Visibility.Collapsed;
        }
    }
    #endregion
}
