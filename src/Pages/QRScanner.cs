using CommunityToolkit.Maui.Views;
using ZXing.Net.Maui;

namespace Tickets.UI.Pages;

/// <summary>
/// Popup with the camera reading QR codes. It closes with the detected BarcodeResult[] on the UI thread, as the
/// camera raises its event on a thread of its own.
/// </summary>
public class QRScanner : Popup
{
    public QRScanner(bool multiple)
    {
        var reader = new CameraBarcodeReaderView
        {
            Options = new BarcodeReaderOptions { Formats = BarcodeFormat.QrCode, Multiple = multiple },
        };
        reader.BarcodesDetected += (sender, e) => Dispatcher.Dispatch(() =>
        {
            reader.IsDetecting = false;
            Close(e.Results);
        });
        Content = reader;
        reader.IsDetecting = true;
    }
}
