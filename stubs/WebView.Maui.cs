// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served here): the BlazorWebView only holds its
// settings, as no web view runs here; example/ serves the root component over Blazor Server instead.
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    public class BlazorWebView : View
    {
        public string HostPage { get; set; }

        public string StartPath { get; set; }

        public IList<RootComponent> RootComponents { get; } = new List<RootComponent>();
    }

    public class RootComponent
    {
        public string Selector { get; set; }

        public Type ComponentType { get; set; }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) => services;
    }
}
