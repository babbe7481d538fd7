// Stand-in for ZXing.Net.Mobile.Forms.Android (not available here): Platform.Init, which on Android keeps the
// scanner view's renderer from being linked away; nothing is rendered here, so there is nothing to keep.
namespace ZXing.Net.Mobile.Forms.Android
{
    /// <summary>
    /// Android set-up of the scanner page.
    /// </summary>
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}
