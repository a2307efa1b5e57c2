// Stand-in for Xamarin.Forms' Android platform services and renderers' bookkeeping (the real ones
// need a device): one UI thread with its SynchronizationContext, Device.PlatformServices and
// Device.Info, the system resources, Application.Properties kept in a file, and what the renderers
// do as pages come and go: IsPlatformEnabled, Appearing/Disappearing, modal pages, popups, alerts
// and the back key; a WebView's address is loaded and its navigation events raised. Nothing is
// drawn; HeadlessConsole reads the pages as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class HeadlessPlatform
    {
        static readonly UiThread ui = new UiThread();
        static readonly HashSet<Timer> timers = new HashSet<Timer>();
        static readonly List<Page> shown = new List<Page>();
        static Application app;
        static int httpPending;
        static long lastActivity = Stopwatch.GetTimestamp();
        static bool initialized, refreshing, again;
        /// <summary>Alerts and action sheets waiting for an answer (AlertArguments / ActionSheetArguments), newest last.</summary>
        internal static readonly List<object> Alerts = new List<object>();

        /// <summary>The folder for the app's own files: $VELVETEC_DATA, default ~/.velvetec.</summary>
        public static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("VELVETEC_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".velvetec");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>Runs the action on the UI thread and waits for it (Android's part: the lifecycle calls go through here).</summary>
        public static void Invoke(Action action) => ui.Send(() => { action(); return 0; });

        public static T Invoke<T>(Func<T> func) => ui.Send(func);

        /// <summary>Waits until the UI thread has had nothing to do and no HTTP call was pending for settleMs.</summary>
        public static bool WaitIdle(int settleMs = 300, int timeoutMs = 20000)
        {
            if (ui.IsCurrent)
                throw new InvalidOperationException("WaitIdle cannot run on the UI thread.");
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < timeoutMs)
            {
                if (ui.Pending == 0 && Volatile.Read(ref httpPending) == 0
                    && Stopwatch.GetElapsedTime(Interlocked.Read(ref lastActivity)).TotalMilliseconds >= settleMs)
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }

        internal static void Touch() => Interlocked.Exchange(ref lastActivity, Stopwatch.GetTimestamp());

        static void OnUi(Action action)
        {
            if (ui.IsCurrent) action(); else ui.Post(_ => action(), null);
        }

        internal static void Init()
        {
            if (initialized)
                return;
            initialized = true;
            Device.PlatformServices = new Services();
            Device.Info = new Info();
            // The idiom is fixed to Phone here, whereas Xamarin.Forms on Android picks Tablet or
            // Phone from the device's smallest screen width.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesFile>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            // A popup is a window of its own over the activity: no parent, so its back key is its own.
            PopupNavigation.Pushed += (s, popup) => OnUi(() =>
            {
                Enable(popup);
                popup.SendAppearing();
            });
            PopupNavigation.Popped += (s, popup) => OnUi(popup.SendDisappearing);
            MessagingCenter.Subscribe<Page, AlertArguments>(ui, "Xamarin.SendAlert", (p, a) => OnUi(() => { if (!OfFinishedActivity(p)) Alerts.Add(a); }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(ui, "Xamarin.ShowActionSheet", (p, a) => OnUi(() => { if (!OfFinishedActivity(p)) Alerts.Add(a); }));
        }

        /// <summary>A page of an earlier activity (its timer may still tick): Android shows its alerts in no window.</summary>
        static bool OfFinishedActivity(Element page)
        {
            while (page.Parent != null)
                page = page.Parent;
            return page is Application && page != app;
        }

        internal static FormsAppCompatActivity Activity { get; private set; }

        internal static void Load(FormsAppCompatActivity activity, Application application)
        {
            Activity = activity;
            if (app != null)
            {
                app.PropertyChanged -= OnChanged;
                app.DescendantAdded -= OnDescendantAdded;
            }
            PopupNavigation.PopAllAsync();
            // The previous activity's pages left the screen with it.
            foreach (var page in shown.AsEnumerable().Reverse().ToList())
                page.SendDisappearing();
            shown.Clear();
            Alerts.Clear();
            app = application;
            Application.Current = application;
            application.NavigationProxy.Inner = new ModalNavigation();
            application.PropertyChanged += OnChanged;
            application.DescendantAdded += OnDescendantAdded;
            Refresh();
        }

        // What a WebView's renderer does: it loads the view's address once the view is created, and again when its Source changes.
        static void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            if (!(e.Element is WebView web))
                return;
            web.PropertyChanged -= OnWebChanged;
            web.PropertyChanged += OnWebChanged;
            ui.Post(_ => LoadWeb(web), null);
        }

        static void OnWebChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
                ui.Post(_ => LoadWeb((WebView)sender), null);
        }

        /// <summary>Loads a UrlWebViewSource for real (GET, following redirects and, while the view is on screen, a
        /// page's meta refresh after its delay) and raises Navigating and Navigated with the URLs.</summary>
        static async void LoadWeb(WebView web, string address = null)
        {
            if (!(web.Source is UrlWebViewSource source) || string.IsNullOrEmpty(address ??= source.Url))
                return;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, address);
            web.SendNavigating(navigating);
            if (navigating.Cancel)
                return;
            var (url, result, html) = (address, WebNavigationResult.Success, "");
            try
            {
                // Only the raw HTML is fetched and scanned for a meta refresh. Unlike Android's
                // WebView, no script runs and nothing is rendered, so Navigating and Navigated
                // fire only for the first address and for meta-refresh targets, not for links or
                // script-driven loads.
                using var response = await Services.Http.GetAsync(address);
                url = response.RequestMessage.RequestUri.ToString();
                html = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) result = WebNavigationResult.Failure;
            }
            catch (Exception) { result = WebNavigationResult.Failure; }
            WebPages.AddOrUpdate(web, html);
            web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, result));
            var refresh = Regex.Match(html, @"<meta\s+http-equiv=""refresh""\s+content=""(\d+);\s*url=([^""]+)""", RegexOptions.IgnoreCase);
            if (!refresh.Success)
                return;
            await Task.Delay(int.Parse(refresh.Groups[1].Value) * 1000);
            if (web.Source == source && shown.Contains(PageOf(web)))
                LoadWeb(web, new Uri(new Uri(url), WebUtility.HtmlDecode(refresh.Groups[2].Value)).ToString());
        }

        /// <summary>The page each WebView last loaded (HTML), for the console.</summary>
        internal static readonly ConditionalWeakTable<WebView, string> WebPages = new ConditionalWeakTable<WebView, string>();

        static Page PageOf(Element e) => e == null || e is Page ? (Page)e : PageOf(e.Parent);

        /// <summary>The page under the popups: the top modal page, else the main page.</summary>
        internal static Page Root => app == null ? null : app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;

        /// <summary>The pages on screen from the root down: what the user sees, with its containers.</summary>
        internal static List<Page> VisiblePath()
        {
            var path = new List<Page>();
            for (var page = Root; page != null;)
            {
                path.Add(page);
                page = page is FlyoutPage flyout ? (flyout.IsPresented ? flyout.Flyout : flyout.Detail)
                    : (page as IPageContainer<Page>)?.CurrentPage;
            }
            return path;
        }

        // Pages attached to the window: a flyout's menu and detail both, a container's current page.
        static IEnumerable<Page> Attached(Page page)
        {
            if (page == null)
                yield break;
            yield return page;
            var children = page is FlyoutPage flyout ? new[] { flyout.Flyout, flyout.Detail }
                : new[] { (page as IPageContainer<Page>)?.CurrentPage };
            foreach (var child in children)
                foreach (var p in Attached(child))
                    yield return p;
        }

        static void OnChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName is "MainPage" or "CurrentPage" or "Detail" or "Flyout" or "Master" or "IsPresented")
                Refresh();
        }

        /// <summary>Sends Disappearing to pages that left the screen and Appearing to those that came.</summary>
        internal static void Refresh()
        {
            if (refreshing) { again = true; return; }
            refreshing = true;
            try
            {
                do
                {
                    again = false;
                    var now = Attached(Root).ToList();
                    foreach (var page in shown.AsEnumerable().Reverse().Where(p => !now.Contains(p)).ToList())
                    {
                        shown.Remove(page);
                        page.SendDisappearing();
                    }
                    foreach (var page in now)
                    {
                        page.PropertyChanged -= OnChanged;
                        page.PropertyChanged += OnChanged;
                        Enable(page);
                    }
                    foreach (var page in now.Where(p => !shown.Contains(p)))
                    {
                        if (again) break;
                        shown.Add(page);
                        page.SendAppearing();
                    }
                } while (again);
            }
            finally { refreshing = false; }
        }

        internal static void Enable(Element element)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsPlatformEnabled)
                    visual.IsPlatformEnabled = true;
                visual.FocusChangeRequested -= OnFocusRequested;
                visual.FocusChangeRequested += OnFocusRequested;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Enable(child);
        }

        /// <summary>Focus() as a renderer takes it: the view gets (or loses) the focus; a hidden picker so focused shows its dialog.</summary>
        static void OnFocusRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            ((VisualElement)sender).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
            e.Result = true;
        }

        /// <summary>Answers the newest alert with the button of that text (null: dismissed); false if no such button.</summary>
        internal static bool Answer(string button)
        {
            var pending = Alerts.LastOrDefault();
            bool Is(string text) => text != null && string.Equals(text, button?.Trim(), StringComparison.OrdinalIgnoreCase);
            if (pending is AlertArguments alert && (button == null || Is(alert.Accept) || Is(alert.Cancel)))
            {
                Alerts.Remove(alert);
                alert.SetResult(button != null && Is(alert.Accept));
                return true;
            }
            if (pending is ActionSheetArguments sheet)
            {
                var choice = button == null ? sheet.Cancel
                    : sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).FirstOrDefault(Is);
                if (choice == null && button != null)
                    return false;
                Alerts.Remove(sheet);
                sheet.SetResult(choice);
                return true;
            }
            return false;
        }

        /// <summary>The back key: an open alert, the top popup, an open menu, then the pages; false if nothing took it.</summary>
        internal static bool SendBack()
        {
            if (Alerts.Count > 0)
                return Answer(null);
            var popup = PopupNavigation.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.PopAsync();
                return true;
            }
            var root = Root;
            var menu = Attached(root).OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (menu != null)
            {
                menu.IsPresented = false;
                return true;
            }
            if (root == null || root.SendBackButtonPressed())
                return root != null;
            if (app.NavigationProxy.ModalStack.Count == 0)
                return false;
            app.NavigationProxy.PopModalAsync();
            return true;
        }

        /// <summary>What a timer's tick is posted with: ticks are not activity that WaitIdle waits out (a clock ticking
        /// each second, as an exam's, would never let it settle).</summary>
        static readonly object Tick = new object();

        sealed class UiThread : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            readonly Thread thread;
            int pending;

            public UiThread()
            {
                thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
                thread.Start();
            }

            public bool IsCurrent => Thread.CurrentThread == thread;
            public int Pending => Volatile.Read(ref pending);

            void Loop()
            {
                SetSynchronizationContext(this);
                foreach (var (callback, state) in queue.GetConsumingEnumerable())
                {
                    try { callback(state); }
                    catch (Exception e) { Console.Error.WriteLine("UI thread: " + e); }
                    finally
                    {
                        if (state != Tick) Touch();
                        Interlocked.Decrement(ref pending);
                    }
                }
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                Interlocked.Increment(ref pending);
                queue.Add((d, state));
            }

            public override void Send(SendOrPostCallback d, object state) => Send(() => { d(state); return 0; });

            public T Send<T>(Func<T> func)
            {
                if (IsCurrent)
                    return func();
                T result = default;
                ExceptionDispatchInfo error = null;
                using var done = new ManualResetEventSlim();
                Post(_ =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                }, null);
                done.Wait();
                error?.Throw();
                return result;
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class Services : IPlatformServices
        {
            internal static readonly HttpClient Http = new HttpClient();

            public bool IsInvokeRequired => !ui.IsCurrent;
            /// <summary>
            /// This is always Light, where Forms on Android follows the system's night-mode
            /// setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);
            public Ticker CreateTicker() => new FrameTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new Store();
            /// <summary>
            /// The URI is only written to standard error. Forms on Android starts an activity to
            /// view it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.Error.WriteLine("open " + uri);
            public void QuitApplication() => Activity?.Finish();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small or NamedSize.Caption => 12,
                NamedSize.Medium or NamedSize.Body or NamedSize.Subtitle => 16,
                NamedSize.Large or NamedSize.Title => 20,
                NamedSize.Header => 24,
                _ => typeof(InputView).IsAssignableFrom(targetElementType) ? 16 : 14,
            };

            // Text views measure by their text at about half an em a character; others as a small box.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView)?.Text ?? "";
                double em = GetNamedSize(NamedSize.Default, view.GetType(), false);
                // Forms on Android measures the native view; here, for example, a Label "Hello" at
                // the default size of 14 gets a width of max(28, 5 × 14 / 2 = 35) = 35 and a
                // height of 21, each capped by its constraint.
                var size = new Size(Math.Min(widthConstraint, Math.Max(em * 2, text.Length * em / 2)), Math.Min(heightConstraint, em * 1.5));
                return new SizeRequest(size);
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => ui.Post(__ =>
                {
                    bool more = false;
                    try { more = callback(); }
                    finally
                    {
                        lock (timers)
                        {
                            if (more) timer.Change(interval, Timeout.InfiniteTimeSpan);
                            else if (timers.Remove(timer)) timer.Dispose();
                        }
                    }
                }, Tick));
                lock (timers) timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>Drives Forms animations at about 60 frames a second on the UI thread.</summary>
        sealed class FrameTicker : Ticker
        {
            Timer timer;
            protected override void EnableTimer() => timer = new Timer(_ => ui.Post(__ => SendSignals(), null), null, 16, 16);
            protected override void DisableTimer() { timer?.Dispose(); timer = null; }
        }

        sealed class Info : DeviceInfo
        {
            /// <summary>
            /// These are fixed at 1080×1920 pixels and scale 3 for every run, where Forms on
            /// Android reads them from the display.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// This is empty here. On Android, Forms fills it with the Device.Styles entries
            /// (TitleStyle, BodyStyle and the like), so lookups of those keys find nothing.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Modal pages over the main page (the application's navigation hands them here); Android has no global push stack.</summary>
        sealed class ModalNavigation : INavigation
        {
            readonly List<Page> modals = new List<Page>();

            public IReadOnlyList<Page> ModalStack => modals.ToList();
            public IReadOnlyList<Page> NavigationStack => new List<Page>();
            public Task PushModalAsync(Page page) => PushModalAsync(page, true);
            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task PushModalAsync(Page page, bool animated)
            {
                modals.Add(page);
                Refresh();
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync(bool animated)
            {
                var page = modals.LastOrDefault();
                if (page != null)
                    modals.Remove(page);
                Refresh();
                return Task.FromResult(page);
            }

            static InvalidOperationException Global(string what) =>
                new InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");
            public Task PushAsync(Page page) => throw Global("PushAsync");
            public Task PushAsync(Page page, bool animated) => throw Global("PushAsync");
            public Task<Page> PopAsync() => throw Global("PopAsync");
            public Task<Page> PopAsync(bool animated) => throw Global("PopAsync");
            public Task PopToRootAsync() => throw Global("PopToRootAsync");
            public Task PopToRootAsync(bool animated) => throw Global("PopToRootAsync");
            public void InsertPageBefore(Page page, Page before) => throw Global("InsertPageBefore");
            public void RemovePage(Page page) => throw Global("RemovePage");
        }

        /// <summary>The app's isolated storage (UriImageSource's image cache): the folder DataFolder/isolated.</summary>
        sealed class Store : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(DataFolder, "isolated", path);
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTime(Full(path)));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        /// <summary>Application.Properties in DataFolder/properties.json: key to [type, invariant text].</summary>
        sealed class PropertiesFile : IDeserializer
        {
            static string FilePath => Path.Combine(DataFolder, "properties.json");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                var properties = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var entry in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
                        properties[entry.Key] = entry.Value[0] == null ? null
                            : entry.Value[0] == typeof(DateTime).FullName ? DateTime.Parse(entry.Value[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                            : Convert.ChangeType(entry.Value[1], Type.GetType(entry.Value[0]), CultureInfo.InvariantCulture);
                return Task.FromResult<IDictionary<string, object>>(properties);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                // A value that is not IConvertible, or whose type Type.GetType cannot find by its
                // full name alone, is left out of the file and gone after a restart. Forms on
                // Android stores Application.Properties with DataContractSerializer instead of
                // JSON.
                var entries = properties.Where(p => p.Value == null || p.Value is IConvertible && Type.GetType(p.Value.GetType().FullName) != null)
                    .ToDictionary(p => p.Key, p => p.Value == null ? new string[2]
                        : new[] { p.Value.GetType().FullName, p.Value is DateTime d ? d.ToString("o") : Convert.ToString(p.Value, CultureInfo.InvariantCulture) });
                var temp = FilePath + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(entries));
                File.Move(temp, FilePath, true);
                return Task.CompletedTask;
            }
        }

        /// <summary>Counts HTTP requests in flight through HttpClient's diagnostic events.</summary>
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref httpPending);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Touch();
                    Interlocked.Decrement(ref httpPending);
                }
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
