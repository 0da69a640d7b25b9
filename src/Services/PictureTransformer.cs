/*
 * Decodes the photo on a thread-pool thread, scales both sides by one factor to fit the box, and
 * returns the result as base64 PNG.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using SkiaSharp;

namespace Tickets.UI.Services;

public class PictureTransformer : IPictureTransformer
{
    public Task<string> ResizeImageAndConvertToBase64Async(FileResult photo, int maxWidth, int maxHeight, bool upscale) => Task.Run(() =>
    {
        using var bitmap = SKBitmap.Decode(photo.FullPath);
        // The tighter side decides: 3000x2000 into 1500x1500 gives min(0.5, 0.75) = 0.5, so
        // 1500x1000.
        var scale = Math.Min((double)maxWidth / bitmap.Width, (double)maxHeight / bitmap.Height);
        // Without upscale, a 300x200 photo, whose scale would be 5, stays 300x200.
        if (scale > 1 && !upscale)
        {
            scale = 1;
        }

        var size = new SKImageInfo((int)Math.Round(bitmap.Width * scale), (int)Math.Round(bitmap.Height * scale));
        using var resized = bitmap.Resize(size, new SKSamplingOptions(SKCubicResampler.Mitchell));
        using var data = resized.Encode(SKEncodedImageFormat.Png, 100);
        return Convert.ToBase64String(data.ToArray());
    });
}
