/*
 * Android entry handler that hides the native text-field underline by setting an empty state-list
 * background before base setup.
 */
using Microsoft.Maui.Handlers;

namespace SolriVex.Platforms.Android;

public class MyEntryHandler : EntryHandler {
	protected override void ConnectHandler(AndroidX.AppCompat.Widget.AppCompatEditText platformView) {
		platformView.Background = new AndroidX.AppCompat.Graphics.Drawable.AnimatedStateListDrawableCompat();
		base.ConnectHandler(platformView);
	}
}
