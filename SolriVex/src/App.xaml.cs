namespace SolriVex;

public partial class App : Application
{
    public static TService GetService<TService>() => CurrentServices.GetService<TService>();
    /// <summary>
    /// Resolves through the running MAUI application; unregistered types yield default.
    /// </summary>
#if ANDROID
    public static IServiceProvider CurrentServices => MauiApplication.Current.Services;
#else
    public static IServiceProvider CurrentServices => IPlatformApplication.Current.Services;
#endif

    public App()
    {
        InitializeComponent();
        MainPage = new AppShell();
    }
}
