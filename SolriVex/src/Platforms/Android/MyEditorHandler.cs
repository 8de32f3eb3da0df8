/*
 * Android handlers for date pickers and multi-line editors. Each swaps the native view's
 * background for an empty state-list drawable before base setup, which removes the default
 * underline.
 */
using Microsoft.Maui.Handlers;


namespace SolriVex.Platforms.Android;

public class MyDatePickerHandler : DatePickerHandler {

	protected override void ConnectHandler(Microsoft.Maui.Platform.MauiDatePicker platformView) {
		//使用一个空白列表状态，不然下面有一行波浪线
		platformView.Background = new AndroidX.AppCompat.Graphics.Drawable.AnimatedStateListDrawableCompat();
		base.ConnectHandler(platformView);
	}
}
public class MyEditorHandler : EditorHandler {

	protected override void ConnectHandler(AndroidX.AppCompat.Widget.AppCompatEditText platformView) {
		// This is the same background swap as the date picker handler, applied to the editor's
		// text view.
		platformView.Background = new AndroidX.AppCompat.Graphics.Drawable.AnimatedStateListDrawableCompat();
		base.ConnectHandler(platformView);
	}
}
