/*
 * Builds a page whose whole content is a BlazorWebView that renders Routes into the host page's
 * #app element, starting at /receipts.
 */
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Controls;

namespace Tickets.UI;

public class MainPage : ContentPage
{
    public MainPage()
    {
        var blazorWebView = new BlazorWebView { HostPage = "wwwroot/index.html", StartPath = "/receipts" };
        blazorWebView.RootComponents.Add(new RootComponent { Selector = "#app", ComponentType = typeof(Routes) });
        Content = blazorWebView;
    }
}
