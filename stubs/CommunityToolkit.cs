// Stand-in for CommunityToolkit.Maui (not served here): a Popup closed with a result, ShowPopupAsync that waits for
// that result, and UseMauiCommunityToolkit().
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui.Views
{
    public class Popup : Element
    {
        private readonly TaskCompletionSource<object> _closed = new();

        public View Content { get; set; }

        public void Close(object result = null) => _closed.TrySetResult(result);

        internal Task<object> Closed => _closed.Task;
    }

    public static class PopupExtensions
    {
        public static Task<object> ShowPopupAsync(this Page page, Popup popup)
        {
            popup.Parent = page;
            return popup.Closed;
        }
    }
}

namespace CommunityToolkit.Maui
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}
