// Stand-in for ZXing.Net.Mobile.Forms (not available here): the camera scanner page. It scans while shown
// (IsScanning turns true on appearing, false on disappearing, or as the app sets it).
// Device-facing: DeliverScan(string text, BarcodeFormat format) is the device's camera reading a bar code; it
// raises OnScanResult (on the calling thread, as the camera's thread would) when IsScanning, and says so.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// A page showing the camera and reporting the bar codes it reads.
    /// </summary>
    public class ZXingScannerPage : ContentPage
    {
        #region Events
        public delegate void ScanResultDelegate(ZXing.Result result);

        /// <summary>
        /// Raised for each bar code read while scanning.
        /// </summary>
        public event ScanResultDelegate OnScanResult;
        #endregion

        #region Properties
        public bool IsScanning { get; set; }
        #endregion

        #region Lifecycle
        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
        #endregion

        #region Device
        /// <summary>
        /// The camera reads a bar code: raises OnScanResult when scanning; false when not scanning.
        /// </summary>
        public bool DeliverScan(string text, BarcodeFormat format)
        {
            if (!IsScanning)
                return false;
            OnScanResult?.Invoke(new ZXing.Result(text, null, null, format));
            return true;
        }
        #endregion
    }
}
