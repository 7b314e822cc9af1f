/*
 * Popup that scans barcodes and closes with the value of the first detected result, or with no
 * result when cancelled. Both paths switch detection off before closing, so scanning stops first.
 */
using CommunityToolkit.Maui.Views;
using ZXing.Net.Maui;

namespace Qualavo.Mobile.MauiPages;

public partial class ScanBarcodePage : Popup
{
    public ScanBarcodePage()
    {
        InitializeComponent();
    }

    private async void Scanner_BarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        scanner.IsDetecting = false;
        await Dispatcher.DispatchAsync(() =>
        {
            Close(e.Results.Select(s => s.Value).FirstOrDefault());
        });
    }

    private void CancelButton_Clicked(object? sender, EventArgs e)
    {
        scanner.IsDetecting = false;
        Close();
    }
}
