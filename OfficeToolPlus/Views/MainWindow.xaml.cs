/*
 * Builds the shell window and keeps it in step with the settings. Window state, topmost, opacity
 * and blur apply at once, and the background waits until a native handle exists. After that, each
 * SettingsUpdatedEvent re-applies only the part it names. A background is either a system accent
 * set through SetWindowCompositionAttribute or a picture. The picture comes from a stored path or
 * from BingWallpaper, which is fetched on a worker thread.
 */
using OfficeToolPlus.Core;
using OfficeToolPlus.Core.Events.Settings;
using OfficeToolPlus.Core.Type;
using OfficeToolPlus.Libraries.Server;
using Prism.Events;
using Prism.Regions;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OfficeToolPlus.Views
{
    /// <summary>
    /// The shell applies the settings that no view applies itself: always on top, window state,
    /// background, transparency, blur and theme.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow(IEventAggregator ea, IRegionManager regionManager)
        {
            InitializeComponent();
            // Restored before the window shows; the Closed handler below stores it for the next
            // start.
            WindowState = ApplicationSettings.WindowStates;
            ApplyDisplay();
            // The accent needs a native window handle, which exists only from SourceInitialized
            // onward. Making the composition background transparent lets the effect show behind
            // the WPF content.
            SourceInitialized += (s, e) =>
            {
                HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).CompositionTarget.BackgroundColor = Colors.Transparent;
                ApplyBackground();
            };
            // Navigating on Loaded ensures the content region exists when Home is requested.
            Loaded += (s, e) => regionManager.RequestNavigate(RegionNames.ContentRegion, "Home");
            Closed += (s, e) => ApplicationSettings.WindowStates = WindowState;
            ea.GetEvent<SettingsUpdatedEvent>().Subscribe(SettingsUpdated);
        }

        private void SettingsUpdated(SettingsKind kind)
        {
            // Settings kinds other than these three are ignored here.
            switch (kind)
            {
                case SettingsKind.Display:
                    ApplyDisplay();
                    break;
                case SettingsKind.Background:
                    ApplyBackground();
                    break;
                case SettingsKind.Theme:
                    App.ApplyTheme(ApplicationSettings.AppTheme);
                    break;
            }
        }

        private void ApplyDisplay()
        {
            Topmost = ApplicationSettings.AlwaysOnTop;
            BackgroundImage.Opacity = ApplicationSettings.Transparency;
            BackgroundBlur.Radius = ApplicationSettings.Blur;
        }

        private void ApplyBackground()
        {
            var background = ApplicationSettings.Background;
            // Blur and Acrylic pick their accent states. Every other background, pictures
            // included, turns the accent off and restores the themed brush.
            SetAccent(background == BackgroundType.Blur ? AccentBlurBehind : background == BackgroundType.Acrylic ? AccentAcrylic : AccentDisabled);
            // Cleared first, so leaving a picture background removes the old image even when no
            // new one follows.
            BackgroundImage.Source = null;
            if (background == BackgroundType.Bing)
                Task.Run(BingWallpaper.GetWallpaper).ContinueWith(t =>
                {
                    // This continuation runs on the UI thread. It drops a failed or null result,
                    // and also one that arrives after the user has switched to another background.
                    if (t.Status == TaskStatus.RanToCompletion && t.Result != null && ApplicationSettings.Background == BackgroundType.Bing)
                        BackgroundImage.Source = new BitmapImage(new Uri(t.Result));
                }, TaskScheduler.FromCurrentSynchronizationContext());
            else if ((background == BackgroundType.Local || background == BackgroundType.Server) && !string.IsNullOrEmpty(ApplicationSettings.BackgroundPicture))
                BackgroundImage.Source = new BitmapImage(new Uri(ApplicationSettings.BackgroundPicture));
        }

        #region Windows composition

        private const int AccentDisabled = 0;
        private const int AccentBlurBehind = 3;
        private const int AccentAcrylic = 4;
        private const int WcaAccentPolicy = 19;

        /// <summary>
        /// Sequential layout keeps the fields in the order the native call reads them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct AccentPolicy
        {
            public int AccentState;
            public int AccentFlags;
            public uint GradientColor;
            public int AnimationId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WindowCompositionAttributeData
        {
            public int Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }

        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        /// <summary>
        /// The window's own background is cleared while an effect is on, so the effect shows through.
        /// </summary>
        private void SetAccent(int accentState)
        {
            // The brush is set as a resource reference, so a later theme change still reaches it.
            if (accentState == AccentDisabled)
                SetResourceReference(BackgroundProperty, "BackgroundBrush");
            else
                Background = Brushes.Transparent;
            var accent = new AccentPolicy { AccentState = accentState, GradientColor = 0x40FFFFFF };
            // The native call takes a pointer, so the struct is copied into unmanaged memory and
            // freed as soon as the call returns.
            var size = Marshal.SizeOf(accent);
            var accentPtr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(accent, accentPtr, false);
            var data = new WindowCompositionAttributeData { Attribute = WcaAccentPolicy, Data = accentPtr, SizeOfData = size };
            SetWindowCompositionAttribute(new WindowInteropHelper(this).Handle, ref data);
            Marshal.FreeHGlobal(accentPtr);
        }

        #endregion
    }
}
