// Stand-in for ZXing.Net.Maui (not served here): the camera's frame is the image file named by TICKETS_CAMERA,
// read on another thread once detection starts and decoded with ZXing.Net; a frame with no code raises nothing.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using SkiaSharp;
using ZXing.Common;

namespace ZXing.Net.Maui;

[Flags]
public enum BarcodeFormat
{
    QrCode = 1,
}

public record BarcodeResult(string Value, BarcodeFormat Format);

public class BarcodeReaderOptions
{
    public BarcodeFormat Formats { get; set; }

    public bool Multiple { get; set; }
}

public class BarcodeDetectionEventArgs(BarcodeResult[] results) : EventArgs
{
    public BarcodeResult[] Results { get; } = results;
}

public class CameraBarcodeReaderView : View
{
    private bool _isDetecting;

    public BarcodeReaderOptions Options { get; set; } = new();

    public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

    public bool IsDetecting
    {
        get => _isDetecting;
        set
        {
            _isDetecting = value;
            if (value)
            {
                // Reads one frame each time this is set to true, whereas ZXing.Net.Maui keeps
                // scanning camera frames while detecting.
                Task.Run(ReadFrame);
            }
        }
    }

    private void ReadFrame()
    {
        var path = Environment.GetEnvironmentVariable("TICKETS_CAMERA");
        using var decoded = File.Exists(path) ? SKBitmap.Decode(path) : null;
        using var bitmap = decoded?.Copy(SKColorType.Bgra8888);
        if (bitmap is null || !Options.Formats.HasFlag(BarcodeFormat.QrCode))
        {
            return;
        }

        var reader = new BarcodeReaderGeneric { Options = new DecodingOptions { PossibleFormats = [ZXing.BarcodeFormat.QR_CODE] } };
        var format = RGBLuminanceSource.BitmapFormat.BGRA32;
        var found = Options.Multiple
            ? reader.DecodeMultiple(bitmap.Bytes, bitmap.Width, bitmap.Height, format)
            : reader.Decode(bitmap.Bytes, bitmap.Width, bitmap.Height, format) is { } one ? [one] : null;
        if (found?.Length > 0 && IsDetecting)
        {
            BarcodesDetected?.Invoke(this, new(found.Select(result => new BarcodeResult(result.Text, BarcodeFormat.QrCode)).ToArray()));
        }
    }
}

public static class AppHostBuilderExtensions
{
    /// <summary>
    /// Returns the builder unchanged here, whereas ZXing.Net.Maui's UseBarcodeReader registers the
    /// camera view's handlers.
    /// </summary>
    public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
}
