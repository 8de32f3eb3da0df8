namespace SolriVex;

public partial class App : Application
{
    public static TService GetService<TService>() => CurrentServices.GetService<TService>();
    /// <summary>
    /// Android-only: resolves through MauiApplication; unregistered types yield default.
    /// </summary>
    public static IServiceProvider CurrentServices => MauiApplication.Current.Services;

    public App()
    {
        InitializeComponent();
        MainPage = new AppShell();
    }
}
