using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Funq;
using log4net;
using RenvoNix.Device.QUALETRO.Pipeline;
using RenvoNix.Utils;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using static RenvoNix.Device.OSD.OSDContext;
using static QUALETRO.Types.Decoder.Context;
using Context = QUALETRO.Types.Decoder.Context;
using ContextDetails = QUALETRO.Types.Decoder.ContextDetails;

namespace RenvoNix.Device.OSD
{
    /// <summary>
    /// Controller for the OSD functionality
    /// </summary>
    public class OSDController
        : IOSDController, IInitializableService, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="container">IOC injection container</param>
        public OSDController(Container container)
        {
            // default constructor is empty
        }

        /// <summary>
        /// Destructor. Cleans up resources with respect to System.IDisposable.
        /// </summary>
        ~OSDController()
        {
            // Called from the finalizer with false, so no managed objects are touched.
            Dispose(false);
        }
        #endregion // Constructors

        #region Constants

        /// <summary>
        /// The time (in seconds) after which the OSD menu times out.
        /// </summary>
        public const uint OSDMenuTimeoutSec = 10;

        #endregion Constants

        #region Properties
        /// <summary>
        /// Gets a value indicating whether the OSD is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                lock (syncObject)
                {
                    // The OSD counts as enabled while any menu is open.
                    return context?.CurrentMenu != null;
                }
            }
        }

        #endregion Properties

        #region Public Functions

        /// <summary>
        /// Initializes the component instance
        /// </summary>
        /// <param name="container">Service container to use for initialization</param>
        ///
        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "Not so essential to refactor, will do in the future")]
        public void Initialize(Container container)
        {
            IDeviceContext deviceContext = container.TryResolve<IDeviceContext>();
            deviceContext?.AddLog(new string[] { "OSDController: initialization begins" });

            buttonProvider = container.TryResolve<IButtonProvider>();
            timeProvider = container.TryResolve<ITimeProvider>();

            osdView = container.TryResolve<IOSDView>();
            osdBorder = container.TryResolve<IOSDBorder>();
            fullscreenFeatureCtrl = container.TryResolve<IPipelineController>();
            backgroundTaskManager = container.TryResolve<IBackgroundTaskManager>();

            // Resolve rather than TryResolve: the controller cannot work without a context, and
            // Funq throws if none is registered.
            context = container.Resolve<IOSDContext>();

            MenuEntryContext demostreamsMenuItem = new MenuEntryContext()
            {
                Id = Constants.DemoStreamsMenuId,
                Title = "View decoded content",
            };

            demostreamsMenuItem.AddSubMenus(
                new MenuEntryContext()
                {
                    Id = Constants.CyclePanelMenuId,
                    Title = "Select region for full-screen viewing",
                    ActivateAction = (IOSDContext osdContext, MenuEntryContext menu) =>
                    {
                        // A new state object on each activation, so no step is carried over from a
                        // previous visit.
                        osdContext.MenuState = new SubMenuStates.CyclePanelState();

                        // in addition to enable OSD and showing the decode preview
                        // make the move between panels visible
                        // by initially showing the border around the selected panel
                        fullscreenFeatureCtrl?.DrawLayoutBorder();
                    },
                    DeactivateAction = (IOSDContext osdContext, MenuEntryContext menu) =>
                    {
                        fullscreenFeatureCtrl?.ResetOSDFullscreenFeatures();
                        // Clearing the flag on exit means the flag never outlives its menu.
                        osdContext.MenuState.OSDFunctionActivated = false;
                    },
                    Action = CyclePlayPanelAction
                });

            context.RootMenuEntry.AddSubMenus(demostreamsMenuItem);

            context.RootMenuEntry.AddSubMenus(
                new MenuEntryContext()           // add this for state handling
                {
                    Id = Constants.DeviceInfoMenuId,
                    Title = "Device information",
                    ActivateAction = (IOSDContext osdContext, MenuEntryContext menu) =>
                    {
                        // The state is active from the start, so the device information page has
                        // no automatic timeout.
                        osdContext.MenuState = new SubMenuStates.DeviceInfoState()
                        {
                            DeviceContext = deviceContext,
                            OSDFunctionActivated = true
                        };
                    },
                    DeactivateAction = (IOSDContext osdContext, MenuEntryContext menu) =>
                            {
                                osdContext.MenuState.OSDFunctionActivated = false;
                            },
                    PeriodicUpdateAction = DevicePreviewUpdateAction,
                    MenuView = new ContainerView(
                    new DeviceInfoView(container, 0),
                    new DeviceInfoView(container, 1),
                    new DeviceInfoView(container, 2),
                    new DeviceInfoView(container, 3))
                });

            // Without a button provider nothing can open the menu.
            if (buttonProvider != null)
                buttonProvider.ButtonEvent += ButtonCallback;

            // Without a time provider there is no timer, and the menu never closes itself.
            if (timeProvider != null)
            {
                // construct the OSD reset timer
                osdResetTimer = timeProvider.NewTimer();
                // The interval is in milliseconds: 10 * 1000 = 10000. With AutoReset off it fires
                // once, and only a button press arms it again.
                osdResetTimer.Interval = OSDMenuTimeoutSec * 1000;
                osdResetTimer.AutoReset = false;
                osdResetTimer.Elapsed += OnOsdResetTimeout;
            }

            deviceContext?.AddLog(new string[] { "OSDController: initialization ends" });
        }

        /// <summary>
        /// Resets the component.
        /// </summary>
        public void Reset()
        {
            lock (syncObject)
            {
                ResetInternal();
            }
        }

        /// <summary>
        /// Releases the resources and cleans up as per <see cref="System.IDisposable"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Everything is already released, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Redraws the OSD views, which are required because some functions require an update regardless of menu interactions.
        /// </summary>
        public void RedrawOSD()
        {
            lock (syncObject)
            {
                // redrawing is required because some functions require an update regardless of menu interactions
                osdView?.Redraw();

                // using an explicit eval here, submenu / ContainerView is updated separately as part of each menu entry's periodic update action
                if (context?.CurrentMenu?.MenuView != null)
                {
                    // The top-level view is always redrawn, while the current menu's view is only
                    // redrawn when it has one.
                    context?.CurrentMenu?.MenuView.Redraw();
                }
            }
        }

        /// <summary>
        /// Redraws the borders of the OSD views.
        /// </summary>
        /// <param name="layout">Layout configuration of the video output</param>
        /// <param name="panel">Active panel regions of the video output</param>
        public void RedrawOSDBorder(VideoLayout layout, VideoPanel panel)
        {
            lock (syncObject)
            {
                // A border is optional, and without one the layout and panel are not stored.
                if (osdBorder != null)
                {
                    osdBorder.VideoLayout = layout;
                    osdBorder.VideoPanel = panel;
                    osdBorder.Redraw();
                }
            }
        }

        /// <summary>
        /// Releases the resources and cleans up as per <see cref="System.IDisposable"/>.
        /// </summary>
        /// <param name="disposing">just forwards to virtual function</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The timer is disposed first so no timeout runs during teardown.
                    osdResetTimer?.Dispose();

                    context.CurrentMenu?.MenuView?.Clear();
                    osdView?.Clear();

                    if (buttonProvider != null)
                    {
                        buttonProvider.ButtonEvent -= ButtonCallback;
                        backgroundTaskManager?.Dispose();
                    }
                }

                // The flag makes repeated Dispose calls do nothing.
                disposedValue = true;
            }
        }

        #endregion Public Functions

        #region Private Static Functions

        /// <summary>
        /// OSD context to control state sequence for playlist demo.
        /// </summary>
        /// <param name="context">OSD context</param>
        /// <param name="menuEntry">OSD menu entry context</param>
        /// <param name="buttonPressed">Button pressed</param>
        private static void CyclePlayListAction(IOSDContext context, MenuEntryContext menuEntry, ButtonId buttonPressed)
        {
            // Only Enter advances, from layout to panel and then to stream selection. Other
            // buttons and steps are ignored.
            if (!(context.MenuState is SubMenuStates.CyclePlayListState cplState))
            {
                return;
            }

            switch (cplState.CurrentStep)
            {
                case SubMenuStates.CyclePlayListState.Steps.SelectLayout:
                    if (buttonPressed == ButtonId.Enter)
                    {
                        cplState.CurrentStep = SubMenuStates.CyclePlayListState.Steps.SelectPanel;
                    }
                    break;

                case SubMenuStates.CyclePlayListState.Steps.SelectPanel:
                    if (buttonPressed == ButtonId.Enter)
                    {
                        cplState.CurrentStep = SubMenuStates.CyclePlayListState.Steps.SelectStream;
                    }
                    break;
            }
        }
        #endregion Private Static Functions
        #region Private Functions

        private void DevicePreviewUpdateAction(IOSDContext context, MenuEntryContext menuEntry)
        {
            if (!(context.MenuState is SubMenuStates.DeviceInfoState dpState))
            {
                return;
            }
            Context decoderContext = dpState.DeviceContext.Context;
            if (decoderContext == null)
            {
                return;
            }
            ContextDetails.StaticInformation staticInformation = decoderContext.Info.StaticInformation;
            ContextDetails.GenericInformation generalInformation = decoderContext.Info.GenericInformation;
            ContextDetails.PipelineInformation pipelineInformation = decoderContext.Info.PipelineInformation;
            ContextDetails.StreamInformation streamsInformation = decoderContext.Info.StreamsInformation;

            string ntpSyncInfo = dpState.DeviceContext.IsNTPSynchronized ? " (NTP synchronized)" : string.Empty;
            DateTime localNow = (DateTime.Now);
            // The local UTC offset is attached so the displayed time carries its offset.
            System.DateTimeOffset localTime = new DateTimeOffset(localNow, TimeZoneInfo.Local.GetUtcOffset(localNow));
            dpState.Time = localTime.ToString() + ntpSyncInfo;

            dpState.ProductName = staticInformation.ProductName;
            dpState.ProductSerialNumber = staticInformation.SerialNumber;
            // The IPv4 address comes first, followed by every IPv6 address, all separated by
            // spaces.
            dpState.NetworkAddresses = string.Join(' ', generalInformation.EthernetInterface1.Ipv4Address, string.Join(' ', generalInformation.EthernetInterface1.Ipv6Addresses));
            dpState.HDCPInformation = dpState.DeviceContext.IsHDCPEnabled ? "activated" : "disabled";
            // There are four slots, one per output port, each defaulting to the disconnected text.
            // PortIndex must be 0 to 3 to fit.
            string[] portInfo = new[] { "(no monitor information / disconnected)", "(no monitor information / disconnected)", "(no monitor information / disconnected)", "(no monitor information / disconnected)" };
            // Only outputs that carry video are listed.
            foreach (var info in pipelineInformation.OutputsInformation.Where(s => s.AVSupport.HasFlag(AVCombination.Video)))
            {
                // An output without a video mode is shown with its label as disconnected.
                if (info.VideoMode == null)
                {
                    portInfo[info.PortIndex] = $"{info.DeviceLabel}: (no monitor information / disconnected)";
                    continue;
                }

                string hdcpInfo = info.IsHDCPCapable ? ", (HDCP capable)" : string.Empty;
                string interlaceInfo = info.VideoMode.IsInterlaced ? ", (interlaced)" : string.Empty;
                // The result reads as label, frame size, rate in Hz, then the optional interlaced
                // and HDCP suffixes.
                portInfo[info.PortIndex] = $"{info.DeviceLabel}: {info.VideoMode.FrameSize}, {info.VideoMode.FrameRate}Hz{interlaceInfo}{hdcpInfo}";
            }
            dpState.MonitorsInformation = portInfo;
            // Each stream yields its output-port bitmask and two text lines, the URI and the
            // friendly information. Select is deferred, so the text is built when the sequence is
            // enumerated.
            dpState.StreamsInformations = streamsInformation.ActiveStreamInformationList.Select(s => (new BitVector32(s.OutputPortsUsed), new string[] { s.DiscoveredInformation.Uri.ToString(), s.FriendlyStreamInformation }.ToList().AsEnumerable()));

            fullscreenFeatureCtrl.RedrawOSDView(false);
        }

        private void CyclePlayPanelAction(IOSDContext context, MenuEntryContext menuEntry, ButtonId buttonPressed)
        {
            if (!(context.MenuState is SubMenuStates.CyclePanelState cpState))
            {
                return;
            }

            // ignore dpad buttons when there is no panel to modify
            switch (cpState.CurrentStep)
            {
                // move between the layouts and switch to first panel
                case SubMenuStates.CyclePanelState.Steps.SelectLayout:
                    switch (buttonPressed)
                    {
                        case ButtonId.Up:
                            fullscreenFeatureCtrl?.SelectPreviousLayout();
                            break;
                        case ButtonId.Down:
                            fullscreenFeatureCtrl?.SelectNextLayout();
                            break;

                        case ButtonId.Enter:
                            cpState.CurrentStep = SubMenuStates.CyclePanelState.Steps.SelectPanel;
                            fullscreenFeatureCtrl?.ShowPanelInFullScreen();
                            // Marking the function active keeps the timeout stopped once a panel
                            // is shown full-screen. This applies because this menu has no sub
                            // menus.
                            cpState.OSDFunctionActivated = true;
                            break;
                    }
                    break;
                // move between the panels
                case SubMenuStates.CyclePanelState.Steps.SelectPanel:
                    switch (buttonPressed)
                    {
                        case ButtonId.Up:
                            fullscreenFeatureCtrl?.SelectPreviousPanel(true);
                            // Moving between panels counts as activity and keeps the timeout
                            // stopped.
                            cpState.OSDFunctionActivated = true;
                            break;
                        case ButtonId.Down:
                            fullscreenFeatureCtrl?.SelectNextPanel(true);
                            cpState.OSDFunctionActivated = true;
                            break;
                    }
                    break;
            }

        }

        private Task PeriodicUpdateActionCallSubTaskAsync(SubTask subtask, CancellationToken token)
        {
            lock (syncObject)
            {
                // This runs under the same lock as button handling, so an update never interleaves
                // with a menu change.
                context.CurrentMenu.PeriodicUpdateAction?.Invoke(context, context.CurrentMenu);
            }
            return Task.CompletedTask;
        }

        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "Not so essential to refactor, will do in the future")]
        private void ButtonCallback(ButtonId buttonPressed)
        {
            // local function that can only be accessed from the method that it's defined in (in this case, ButtonCallback)
            void ChangeSelectedMenuIndex(MenuEntryContext selectedMenu, int offset)
            {
                MenuEntryContext parentMenu = selectedMenu?.ParentMenu;
                if (parentMenu != null)
                {
                    int selectedIndex = parentMenu.SubMenus.FindIndex(p => p == selectedMenu);
                    // Adding Count before the modulo keeps the operand non-negative, because C# %
                    // keeps the sign of the left side. With 3 entries, index 0 and offset -1: (3 +
                    // 0 - 1) % 3 = 2, so Up on the first entry wraps to the last one.
                    int newIndex = (parentMenu.SubMenus.Count + selectedIndex + offset) % parentMenu.SubMenus.Count;
                    context.SelectedMenu = parentMenu.SubMenus[newIndex];
                }
            }

            lock (syncObject)
            {
                try
                {
                    if (context == null)
                    {
                        return;
                    }

                    switch (buttonPressed)
                    {
                        case ButtonId.Menu:
                            if (context.CurrentMenu == null)
                            {
                                context.CurrentMenu = context.RootMenuEntry;
                                // The root menu needs at least one sub menu. First throws
                                // otherwise, and the catch below turns that into a reset.
                                context.SelectedMenu = context.RootMenuEntry.SubMenus.First();
                            }
                            else
                            {
                                // Leaving a menu clears its view and deactivates it. The menu
                                // being left becomes the selection, so the cursor lands on it in
                                // the parent.
                                context.CurrentMenu?.MenuView?.Clear();
                                context.CurrentMenu?.DeactivateAction?.Invoke(context, context.CurrentMenu);
                                context.SelectedMenu = context.CurrentMenu;
                                context.CurrentMenu = context.CurrentMenu?.ParentMenu;
                                // Leaving the root menu has no parent, which closes the OSD, so
                                // the selection is cleared as well.
                                if (context.CurrentMenu == null)
                                {
                                    context.SelectedMenu = null;
                                }
                            }
                            break;

                        case ButtonId.Enter:
                            if (context.CurrentMenu?.Action == null)
                            {
                                // please note that although we will always hit the check on SelectedMenu != null,
                                // we will NOT modify contxt.CurrentMenu when we're inside a menus' Action-delegate
                                if (context.SelectedMenu != null)
                                {
                                    context.CurrentMenu = context.SelectedMenu;
                                    context.SelectedMenu = context.SelectedMenu?.SubMenus?.First();

                                    // This runs after CurrentMenu has switched, so the activate
                                    // action sees the entered menu.
                                    context.CurrentMenu?.ActivateAction?.Invoke(context, context.CurrentMenu);
                                }
                            }
                            else
                            {
                                // A menu with an Action receives Enter, Up and Down itself. Only
                                // the Menu button leaves it.
                                context.CurrentMenu?.Action(context, context.CurrentMenu, buttonPressed);
                            }
                            break;

                        case ButtonId.Up:
                            if (context.CurrentMenu?.Action == null)
                            {
                                ChangeSelectedMenuIndex(context.SelectedMenu, -1);
                            }
                            else
                            {
                                context.CurrentMenu?.Action(context, context.CurrentMenu, buttonPressed);
                            }
                            break;

                        case ButtonId.Down:
                            if (context.CurrentMenu?.Action == null)
                            {
                                ChangeSelectedMenuIndex(context.SelectedMenu, 1);
                            }
                            else
                            {
                                context.CurrentMenu?.Action(context, context.CurrentMenu, buttonPressed);
                            }
                            break;
                    }

                    // Redrawing happens after every button, including ones no case handles.
                    fullscreenFeatureCtrl?.RedrawOSDView(false);

                    // The background task stores the menu's PeriodicUpdateAction as its State. It
                    // is swapped only when that delegate differs, so a menu with the same action
                    // keeps its task. With no menu open and no task, both sides are null and
                    // nothing changes.
                    bool hasMenuChanged = (context.CurrentMenu?.PeriodicUpdateAction != periodicUpdateTask?.State);

                    if (hasMenuChanged && periodicUpdateTask != null)
                    {
                        backgroundTaskManager.Remove(periodicUpdateTask.Callback);
                        periodicUpdateTask = null;
                    }

                    if (hasMenuChanged)
                    {
                        if (context.CurrentMenu?.PeriodicUpdateAction != null)
                        {
                            // The rate is clamped to at least one second and written back to the
                            // menu entry. A zero rate becomes 1 s, while 2.5 s stays 2.5 s.
                            context.CurrentMenu.PeriodicUpdateRate = TimeSpan.FromSeconds(Math.Max(1, context.CurrentMenu.PeriodicUpdateRate.TotalSeconds));
                            periodicUpdateTask = backgroundTaskManager?.Add(PeriodicUpdateActionCallSubTaskAsync, context.CurrentMenu.PeriodicUpdateRate, context.CurrentMenu?.PeriodicUpdateAction);
                        }
                    }

                    if (osdResetTimer != null)
                    {
                        // The timer runs whenever a menu is open. A leaf menu with a MenuState
                        // keeps it stopped while OSDFunctionActivated is true, so device info and
                        // an active full-screen panel are never closed by the timeout.
                        bool startTimer = context.CurrentMenu != null;
                        if (context.MenuState != null)
                        {
                            if (context.CurrentMenu?.SubMenus == null || context.CurrentMenu?.SubMenus.Count == 0)
                            {
                                // if there are no sub menus as e.g. the device info state, don't start the timer unless there is
                                // a special state handling that indicates that the close will closed automatically once done
                                startTimer = !context.MenuState.OSDFunctionActivated;
                            }
                        }

                        if (startTimer)
                        {
                            // Stop then Start restarts the full interval. The start time is
                            // recorded first, so the timeout handler measures against this
                            // restart.
                            osdResetTimer.Stop();
                            osdResetTimerStartTime = timeProvider.UtcNow;
                            osdResetTimer.Start();
                        }
                        else
                        {
                            osdResetTimer.Stop();
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Debug("OSD: Exception " + e.Message + " caught, reseting OSD");
                    ResetInternal();
                }
            }
        }

        /// <summary>
        /// Reset without lock, can be called via buttonpressed-callback, so timers
        /// need to be re-entrant.
        /// </summary>
        private void ResetInternal()
        {
            // The timer is stopped first so no timeout fires into a half-reset state.
            osdResetTimer?.Stop();

            // Clearing the view and deactivating both read CurrentMenu, so they run before the
            // context reset.
            context.CurrentMenu?.MenuView?.Clear();
            context.CurrentMenu?.DeactivateAction?.Invoke(context, context.CurrentMenu);
            osdView?.Clear();
            context?.Reset();
            fullscreenFeatureCtrl?.ResetOSDFullscreenFeatures();
        }

        /// <summary>
        /// OSD timer callback when OSD functionality may exit autonomously after a fixed timer.
        /// </summary>
        /// <param name="source">Sending instance</param>
        /// <param name="e">Event Arguments</param>
        private void OnOsdResetTimeout(object source, System.Timers.ElapsedEventArgs e)
        {
            // Usually we always reset with a lock, but this callback can be triggered
            // from the buttonPressed-callback that is already locked.
            // Also locking here works sufficent as long as there is only one timer
            // and the buttonPressed-callback triggers it always with a lock into a non-
            // recurring timer, as the locking will prevent this here from working too early.
            lock (syncObject)
            {
                // Both times are converted to UTC so the difference does not depend on the
                // DateTimeKind of either value.
                double timerDiffMS = (e.SignalTime.ToUniversalTime() - osdResetTimerStartTime.ToUniversalTime()).TotalMilliseconds;
                Log.Debug(string.Format("OSD: OnOsdResetTimeout: TimerStarted={0}, timerDiffMS={1}.", osdResetTimer.Started, timerDiffMS));
                // Each button press restarts the countdown, so an Elapsed event already queued
                // from an earlier start may arrive late. It only resets the OSD if the timer is
                // still started and at least Interval minus 50 ms has passed since the latest
                // start: the timer counts on a coarser clock than SignalTime, so it may fire a few
                // ms early. With 10000 ms, a signal only 4000 ms after a restart is ignored.
                if (osdResetTimer.Started && timerDiffMS >= (osdResetTimer.Interval - 50))
                {
                    ResetInternal();
                }
            }
        }
        #endregion Private Functions

        #region Variables
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly object syncObject = new object();

        private IButtonProvider buttonProvider;
        private ITimeProvider timeProvider;
        private IOSDContext context;

        private IView osdView;
        private IOSDBorder osdBorder;
        private IFullscreenFeatureController fullscreenFeatureCtrl;
        private IBackgroundTaskManager backgroundTaskManager;
        private SubTask periodicUpdateTask = null;
        private bool disposedValue = false;
        private ITimer osdResetTimer;
        private DateTime osdResetTimerStartTime = DateTime.MinValue;
        #endregion Variables
    }
}
