// Stand-in for the Android phone that hosts SolriVex: a main UI thread, the platform application, the keyboard and
// screen (standard input and output), and the photo gallery. Tests start the app through it too.
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using SolriVex;
using SolriVex.Views;

namespace Phone;

public class PhoneHost
{
    static PhoneHost current;
    static readonly object startLock = new();

    readonly BlockingCollection<Action> queue = new();
    readonly Thread ui;
    public App App { get; private set; }
    public Shell Shell { get; private set; }
    public MainPage Page { get; private set; }

    /// <summary>The one phone of this process; the app starts on its first use.</summary>
    public static PhoneHost Current
    {
        get
        {
            lock (startLock)
            {
                if (current == null)
                {
                    current = new PhoneHost();
                    current.Invoke(current.StartApp);
                }
                return current;
            }
        }
    }

    PhoneHost()
    {
        ui = new Thread(Loop) { IsBackground = true, Name = "main" };
        ui.Start();
        var dispatcher = new PhoneDispatcher(this);
        DispatcherProvider.SetCurrent(new PhoneDispatcherProvider(dispatcher));
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, new object[] { (Func<bool>)(() => IsMainThread), (Action<Action>)Post });
    }

    public bool IsMainThread => Thread.CurrentThread == ui;

    void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(new PhoneSyncContext(this));
        foreach (var action in queue.GetConsumingEnumerable())
        {
            // An exception from a posted action is written to standard error and the loop
            // continues, whereas an unhandled exception on Android's main thread ends the app.
            try { action(); }
            catch (Exception ex) { Console.Error.WriteLine(ex); }
        }
    }

    public void Post(Action action) => queue.Add(action);

    /// <summary>Runs the action on the main thread and waits for it.</summary>
    public void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

    public T Invoke<T>(Func<T> func)
    {
        if (IsMainThread) return func();
        var done = new TaskCompletionSource<T>();
        Post(() =>
        {
            try { done.SetResult(func()); }
            catch (Exception ex) { done.SetException(ex); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    void StartApp()
    {
        var mauiApp = MauiProgram.CreateMauiApp();
        IPlatformApplication.Current = new PhoneApplication(mauiApp.Services);
        App = (App)mauiApp.Services.GetRequiredService<IApplication>();
        ((PhoneApplication)IPlatformApplication.Current).Application = App;
        var context = new MauiContext(IPlatformApplication.Current.Services);
        App.Handler = new PhoneAppHandler(context);
        Shell = (Shell)((IApplication)App).CreateWindow(new ActivationState(context)).Content;
        Shell.Handler = new PhoneAppHandler(context);
        var content = Shell.CurrentItem.CurrentItem.CurrentItem;
        Page = (MainPage)((IShellContentController)content).GetOrCreateContent();
        Screen.Watch(this);
    }

    /// <summary>Waits until 运行 can be tapped again and the main thread has nothing left to do.</summary>
    public void WaitIdle()
    {
        while (true)
        {
            Thread.Sleep(20);
            if (Invoke(() => Page.GetRunBtn().IsEnabled) && queue.Count == 0) return;
        }
    }

    /// <summary>Types a line into the console's entry and taps 运行, as a person would once 运行 is enabled.</summary>
    public void Type(string line)
    {
        WaitIdle();
        Invoke(() =>
        {
            var entry = Page.GetLineEntry();
            entry.Text = line;
            entry.CursorPosition = line.Length;
            Page.GetRunBtn().SendClicked();
        });
    }
}

class PhoneSyncContext(PhoneHost host) : SynchronizationContext
{
    public override void Post(SendOrPostCallback d, object state) => host.Post(() => d(state));
    public override void Send(SendOrPostCallback d, object state) => host.Invoke(() => d(state));
}

class PhoneDispatcherProvider(IDispatcher dispatcher) : IDispatcherProvider
{
    public IDispatcher GetForCurrentThread() => dispatcher;
}

class PhoneDispatcher(PhoneHost host) : IDispatcher
{
    public bool IsDispatchRequired => !host.IsMainThread;

    public bool Dispatch(Action action)
    {
        host.Post(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => host.Post(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new PhoneTimer(host);
}

class PhoneTimer(PhoneHost host) : IDispatcherTimer
{
    Timer timer;
    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => timer != null;
    public event EventHandler Tick;

    public void Start()
    {
        Stop();
        timer = new Timer(_ => host.Post(() =>
        {
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        timer?.Dispose();
        timer = null;
    }
}

/// <summary>The platform application: the app's services, and the phone's gallery as IPickMedia.</summary>
class PhoneApplication(IServiceProvider services) : IPlatformApplication, IServiceProvider
{
    readonly IPickMedia gallery = new Gallery();
    public IServiceProvider Services => this;
    public IApplication Application { get; set; }

    /// <summary>
    /// IPickMedia is answered by the folder gallery rather than by the app's own registration;
    /// every other type is looked up in the app's services.
    /// </summary>
    public object GetService(Type serviceType) => serviceType == typeof(IPickMedia) ? gallery : services.GetService(serviceType);
}

/// <summary>The handler of the application and its shell: it only hands the app's services to the pages that Shell creates.</summary>
class PhoneAppHandler(IMauiContext context) : IViewHandler
{
    /// <summary>
    /// Unlike a platform handler, this one creates no native view: its views are null, measuring
    /// gives zero size, and arranging, updates and commands do nothing.
    /// </summary>
    public object PlatformView => null;
    public IElement VirtualView { get; private set; }
    IView IViewHandler.VirtualView => VirtualView as IView;
    public bool HasContainer { get; set; }
    public object ContainerView => null;
    public Microsoft.Maui.Graphics.Size GetDesiredSize(double widthConstraint, double heightConstraint) => Microsoft.Maui.Graphics.Size.Zero;
    public void PlatformArrange(Microsoft.Maui.Graphics.Rect frame) { }
    public IMauiContext MauiContext => context;
    public void SetMauiContext(IMauiContext mauiContext) { }
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object args = null) { }
    public void DisconnectHandler() { }
}

/// <summary>The photo gallery: the image files of the folder that the setting SOLRIVEX_GALLERY names.</summary>
public class Gallery : IPickMedia
{
    static readonly string[] imageTypes = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp" };

    public void PickPhotos(PickPhotosResult callback)
    {
        var folder = Environment.GetEnvironmentVariable("SOLRIVEX_GALLERY");
        // Unlike the Android picker, nothing is chosen and the callback runs at once: every image
        // file in the folder, sorted, is returned as a file URI, or an empty list is returned when
        // the setting is missing or the folder does not exist.
        var paths = string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? new List<string>() :
            Directory.GetFiles(folder).Where(f => imageTypes.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Order().Select(f => new Uri(Path.GetFullPath(f)).AbsoluteUri).ToList();
        callback(paths);
    }
}
