/*
 * Builds the MauiApp with App as its application and registers the pages' services as singletons.
 * Both HTTP clients take their base address from environment variables read here, so those must be
 * set before CreateMauiApp runs.
 */
using System;
using System.Net.Http;
using CommunityToolkit.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
using Tickets.Api.Clients;
using Tickets.Business.Facades;
using Tickets.UI.Services;
using ZXing.Net.Maui;

namespace Tickets.UI;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>().UseMauiCommunityToolkit().UseBarcodeReader();
        builder.Services.AddMauiBlazorWebView();

        var ekasaUrl = Environment.GetEnvironmentVariable("EKASA_URL") ?? "https://ekasa.financnasprava.sk/mdu/api/v1/opd/";
        // Has no fallback: when it is unset, new Uri(null) below throws and no app is built.
        var ticketsApiUrl = Environment.GetEnvironmentVariable("TICKETS_API_URL");
        builder.Services.AddSingleton<IPictureTransformer, PictureTransformer>();
        builder.Services.AddSingleton(new EkasaClient(new HttpClient { BaseAddress = new Uri(ekasaUrl) }));
        builder.Services.AddSingleton(new ReceiptFacade(new HttpClient { BaseAddress = new Uri(ticketsApiUrl) }));

        return builder.Build();
    }
}
