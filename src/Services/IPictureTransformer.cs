using System.Threading.Tasks;
using Microsoft.Maui.Storage;

namespace Tickets.UI.Services;

public interface IPictureTransformer
{
    /// <summary>
    /// Fits the photo into maxWidth x maxHeight, keeping its aspect ratio; a smaller photo is enlarged only when
    /// upscale is true. Returns the result as PNG in base64.
    /// </summary>
    Task<string> ResizeImageAndConvertToBase64Async(FileResult photo, int maxWidth, int maxHeight, bool upscale);
}
