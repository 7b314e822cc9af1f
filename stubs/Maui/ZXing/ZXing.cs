// Stand-in for ZXing.Net.Maui's camera barcode reader: while it is on screen (in an open popup) and detecting,
// it reports the barcode that whoever runs the app holds up to the camera through Qualavo.Stubs.Maui.DeviceState.
using Microsoft.Maui.Controls;

namespace ZXing.Net.Maui
{
    public class BarcodeReaderOptions
    {
        public bool AutoRotate { get; set; }
    }

    public class BarcodeResult(string value)
    {
        public string Value { get; } = value;
    }

    public class BarcodeDetectionEventArgs(BarcodeResult[] results) : EventArgs
    {
        public BarcodeResult[] Results { get; } = results;
    }
}

namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : View
    {
        bool _isDetecting = true;

        public BarcodeReaderOptions Options { get; set; } = new();

        public bool IsDetecting
        {
            get => _isDetecting;
            set
            {
                _isDetecting = value;
                Qualavo.Stubs.Maui.DeviceState.OnChanged();
            }
        }

        public event EventHandler<BarcodeDetectionEventArgs>? BarcodesDetected;

        /// <summary>The camera sees a barcode: reported while detecting.</summary>
        internal bool See(string value)
        {
            if (!IsDetecting)
                return false;
            BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs([new BarcodeResult(value)]));
            return true;
        }
    }
}
