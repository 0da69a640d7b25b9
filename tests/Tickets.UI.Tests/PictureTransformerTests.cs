/*
 * Writes a blank JPEG of the given size to a temporary file and runs it through PictureTransformer
 * with a 1500x1500 box. It then checks that the returned base64 decodes as a PNG of the expected
 * size.
 */
using Microsoft.Maui.Storage;
using SkiaSharp;
using Tickets.UI.Services;
using Xunit;

namespace Tickets.UI.Tests;

public class PictureTransformerTests
{
    /// <summary>
    /// The cases are a large photo halved by the width limit, a small one kept as it is without
    /// upscale, and the same small one enlarged fivefold with upscale.
    /// </summary>
    [Theory]
    [InlineData(3000, 2000, false, 1500, 1000)]
    [InlineData(300, 200, false, 300, 200)]
    [InlineData(300, 200, true, 1500, 1000)]
    public async Task PhotoFitsIntoTheBoxKeepingItsAspectRatio(int width, int height, bool upscale, int expectedWidth, int expectedHeight)
    {
        var path = Path.GetTempFileName();
        using (var photo = new SKBitmap(width, height))
        {
            File.WriteAllBytes(path, photo.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
        }

        var base64 = await new PictureTransformer().ResizeImageAndConvertToBase64Async(new FileResult(path), 1500, 1500, upscale);

        using var codec = SKCodec.Create(new MemoryStream(Convert.FromBase64String(base64)));
        Assert.Equal(SKEncodedImageFormat.Png, codec.EncodedFormat);
        Assert.Equal((expectedWidth, expectedHeight), (codec.Info.Width, codec.Info.Height));
    }
}
