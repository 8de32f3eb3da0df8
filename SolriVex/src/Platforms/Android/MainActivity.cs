/*
 * Keeps the running activity in a static field and turns photo-picker results into a list of URI
 * strings, which it passes to the callback that PickMediaImpl stored.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using SolriVex.Views;

namespace SolriVex.Platforms.Android;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
    public static MainActivity Instance { get; private set; }
    public static PickPhotosResult HandlePickPhotoResult;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // PickMediaImpl starts the chooser through Instance, so picking needs OnCreate to have
        // run.
        Instance = this;
    }

    //选图结果：把选中图片的路径交给回调
    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);
        // Results with another request code, a cancelled pick or no data are ignored, and the
        // callback is not called.
        if (requestCode != PickMediaImpl.PICK_PHOTO_RESULT_CODE || resultCode != Result.Ok || data == null) return;
        var paths = new List<string>();
        // Multiple selections arrive in ClipData and take precedence over the single Data URI;
        // with neither, the callback gets an empty list.
        if (data.ClipData != null)
        {
            for (int i = 0; i < data.ClipData.ItemCount; i++) paths.Add(data.ClipData.GetItemAt(i).Uri.ToString());
        }
        else if (data.Data != null)
        {
            paths.Add(data.Data.ToString());
        }
        HandlePickPhotoResult?.Invoke(paths);
    }
}
