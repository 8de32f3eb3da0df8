using CommunityToolkit.Maui;
#if ANDROID
using SolriVex.Platforms.Android;
using SolriVex.Views;
#endif

namespace SolriVex;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>().UseMauiCommunityToolkit();
#if ANDROID
        builder.ConfigureMauiHandlers(handlers =>
        {
            handlers.AddHandler<Entry, MyEntryHandler>();
            handlers.AddHandler<Editor, MyEditorHandler>();
            handlers.AddHandler<DatePicker, MyDatePickerHandler>();
        });
        builder.Services.AddSingleton<IPickMedia, PickMediaImpl>();
#endif
        return builder.Build();
    }
}
