// Stand-in for ZXing.Net.Mobile (not available here): namespace ZXing.Mobile, imported by the app but not used
// by it; the scanning options type is here so that the namespace exists.
namespace ZXing.Mobile
{
    /// <summary>
    /// Options of a scan.
    /// </summary>
    public class MobileBarcodeScanningOptions
    {
    }
}
