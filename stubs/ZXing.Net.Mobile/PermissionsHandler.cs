// Stand-in for ZXing.Net.Mobile.Android (not available here): PermissionsHandler, which completes the camera
// permission request of the scanner; the device's camera needs none, so no request is ever pending.
namespace ZXing.Net.Mobile.Android
{
    /// <summary>
    /// Answers of the camera permission requests.
    /// </summary>
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
