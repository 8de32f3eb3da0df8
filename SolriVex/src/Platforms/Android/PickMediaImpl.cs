/*
 * Starts the system chooser for images with multiple selection allowed and stores the callback in
 * MainActivity, whose OnActivityResult matches request code 666 and passes the picked URIs on.
 */
using Android.Content;
using Android.Provider;

namespace SolriVex.Platforms.Android;

public class PickMediaImpl : Views.IPickMedia {
    public static int PICK_PHOTO_RESULT_CODE = 666;

	public void PickPhotos(Views.PickPhotosResult callback) {
		MainActivity.HandlePickPhotoResult = callback;
		Intent photoPickerIntent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
		photoPickerIntent.SetType("image/*");
		photoPickerIntent.SetAction(Intent.ActionGetContent);
		photoPickerIntent.PutExtra(Intent.ExtraAllowMultiple, true);
		MainActivity.Instance.StartActivityForResult(Intent.CreateChooser(photoPickerIntent, "选择图片"), PICK_PHOTO_RESULT_CODE);
	}
}
