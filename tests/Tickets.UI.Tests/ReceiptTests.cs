using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Tickets.Api.Clients;
using Tickets.Business.Facades;
using Tickets.Stubs;
using Tickets.UI;
using Tickets.UI.Services;
using Xunit;

namespace Tickets.UI.Tests;

/// <summary>
/// The app started as example/ starts it, its page rendered at the MainPage's start path, against the stand-in servers.
/// </summary>
public class ReceiptTests : IAsyncLifetime
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own empty upload folder,
    /// which lets the send test expect a single file.
    /// </summary>
    private readonly string _uploads = Directory.CreateTempSubdirectory().FullName;
    private readonly BunitContext _context = new();
    private WebApplication _servers;

    public async Task InitializeAsync()
    {
        // Port 0 lets the OS pick a free port, and the arguments also set the UploadsFolder
        // setting that the server reads.
        _servers = StubServers.Build(["--urls", "http://127.0.0.1:0", "--UploadsFolder", _uploads]);
        await _servers.StartAsync();
        // The trailing slash keeps relative request paths appended to the base address. Both
        // variables are set before Start, because CreateMauiApp reads them.
        Environment.SetEnvironmentVariable("EKASA_URL", _servers.Urls.First() + "/");
        Environment.SetEnvironmentVariable("TICKETS_API_URL", _servers.Urls.First() + "/");
        Phone.Install();
    }

    public async Task DisposeAsync()
    {
        _context.Dispose();
        await _servers.DisposeAsync();
    }

    private static void Camera(string file) => Environment.SetEnvironmentVariable("TICKETS_CAMERA", Path.Combine(AppContext.BaseDirectory, "data", file));

    private IRenderedComponent<IComponent> Start()
    {
        var mauiApp = MauiProgram.CreateMauiApp();
        // The app's MainPage holds the BlazorWebView, whose start path and root component the
        // render below reuses.
        var app = (Application)mauiApp.Services.GetRequiredService<Microsoft.Maui.IApplication>();
        var webView = (BlazorWebView)((ContentPage)app.MainPage).Content;
        // Lets components resolve EkasaClient, ReceiptFacade and IPictureTransformer from the
        // MauiApp, as example/Program.cs does with its singletons.
        _context.Services.AddFallbackServiceProvider(mauiApp.Services);
        // Navigating before rendering lets the router match the start path on the first render.
        _context.Services.GetRequiredService<NavigationManager>().NavigateTo(webView.StartPath);
        return _context.Render(builder =>
        {
            builder.OpenComponent(0, webView.RootComponents.Single().ComponentType);
            builder.CloseComponent();
        });
    }

    private static Task Click(IRenderedComponent<IComponent> page, string text) => Button(page, text).ClickAsync(new());

    /// <summary>
    /// Single throws unless exactly one button has exactly this text, so a duplicate or missing
    /// button fails the test.
    /// </summary>
    private static AngleSharp.Dom.IElement Button(IRenderedComponent<IComponent> page, string text) => page.FindAll("button").Single(b => b.TextContent == text);

    [Fact]
    public void StartSetsMainPageAndResolvesThePageServices()
    {
        var mauiApp = MauiProgram.CreateMauiApp();
        var app = mauiApp.Services.GetRequiredService<Microsoft.Maui.IApplication>();

        Assert.Same(app, Application.Current);
        Assert.IsType<MainPage>(Application.Current.MainPage);
        Assert.NotNull(mauiApp.Services.GetRequiredService<IPictureTransformer>());
        Assert.NotNull(mauiApp.Services.GetRequiredService<EkasaClient>());
        Assert.NotNull(mauiApp.Services.GetRequiredService<ReceiptFacade>());
    }

    [Fact]
    public async Task ScanningAKnownCodeShowsItsDetailsAndItems()
    {
        Camera("receipt-2.png");
        var page = Start();

        await Click(page, "Naskenovať bloček");

        Assert.Equal("O-2B9C4D6E8F1A3B5C7D9E0F1A2B3C4D5E", page.Find("input").GetAttribute("value"));
        var details = page.FindAll("span.font-medium").Select(e => e.TextContent).Take(5);
        Assert.Equal(["34.90€", "1", "02.12.2026 17:05:48", "Košice", "Cestovná kancelária Tatry a.s."], details);
        Assert.False(Button(page, "Odoslať bloček").HasAttribute("disabled"));

        // A lambda, evaluated again after each click, so the assertions see the current markup
        // rather than a stale element.
        var items = () => page.FindAll("div").Single(e => e.TextContent.Contains(" ks") && e.ClassList.Contains("rounded-lg"));
        Assert.Contains("hide", items().ClassList);
        // The span toggles the item list: the first click shows it and turns its label into a
        // dash, and the second hides it again.
        await page.Find("span.w-12").ClickAsync(new());
        Assert.DoesNotContain("hide", items().ClassList);
        Assert.Equal("-", page.Find("span.w-12").TextContent);
        await page.Find("span.w-12").ClickAsync(new());
        Assert.Contains("hide", items().ClassList);
    }

    [Fact]
    public async Task ScanningAnUnknownCodeShowsTheHintAndKeepsSendDisabled()
    {
        Camera("unknown.png");
        var page = Start();

        await Click(page, "Naskenovať bloček");

        Assert.Contains("Naskenovaný bloček sa nenašiel", page.Markup);
        Assert.True(Button(page, "Odoslať bloček").HasAttribute("disabled"));
    }

    [Fact]
    public async Task PhotoIsAddedResizedShownInTheModalDeletedAndACancelledRetakeLeavesNone()
    {
        Camera("receipt-1.png");
        var page = Start();
        await Click(page, "Naskenovať bloček");

        await Click(page, "Pridať fotku");
        // The expected src is computed with the same transformer and box, so the test checks the
        // page's wiring rather than the image maths.
        var photo = await new PictureTransformer().ResizeImageAndConvertToBase64Async(new FileResult(Environment.GetEnvironmentVariable("TICKETS_CAMERA")), 1500, 1500, false);
        Assert.Equal("data:image/png;base64," + photo, page.Find("img.max-h-24").GetAttribute("src"));
        await page.Find("div.inset-0").ClickAsync(new());
        Assert.False(page.Find("div.modal").HasAttribute("hidden"));
        await Click(page, "Zatvoriť");
        Assert.True(page.Find("div.modal").HasAttribute("hidden"));
        await Click(page, "Vymazať fotku");
        Assert.Empty(page.FindAll("img.max-h-24"));

        await Click(page, "Pridať fotku");
        // The camera is switched before the retake, so the new shot yields no file.
        Camera("missing.png");
        await Click(page, "Odfotiť znovu");
        Assert.Empty(page.FindAll("img.max-h-24"));
        Assert.NotNull(Button(page, "Pridať fotku"));
    }

    [Fact]
    public async Task SendingUploadsTheReceiptAndEmptiesTheForm()
    {
        Camera("receipt-1.png");
        var page = Start();
        await Click(page, "Naskenovať bloček");
        await Click(page, "Pridať fotku");

        await Click(page, "Odoslať bloček");

        Assert.Contains("Nahrávanie bolo úspešné.", page.Markup);
        Assert.DoesNotContain("Detail bločku", page.Markup);
        Assert.True(Button(page, "Odoslať bloček").HasAttribute("disabled"));
        // Only this test's folder is read, so Single proves that exactly one upload was stored.
        var upload = File.ReadAllText(Directory.GetFiles(_uploads).Single());
        Assert.Contains("\"qrCode\":\"O-7F3A2C1B9D8E4F60A1B2C3D4E5F60718\"", upload);
        Assert.Contains("\"municipality\":\"Bratislava\"", upload);
        // At least 100 base64 characters show that the photo was sent, without pinning its bytes.
        Assert.Matches("\"image\":\"[A-Za-z0-9+/]{100,}", upload);
    }

    [Fact]
    public async Task WithTheServersStoppedSendShowsTheErrorKeepingTheDataAndScanShowsTheHint()
    {
        Camera("receipt-1.png");
        var page = Start();
        await Click(page, "Naskenovať bloček");
        // The servers stop after the scan, so the form keeps the found receipt while sending and
        // scanning again both lose their connection.
        await _servers.StopAsync();

        await Click(page, "Odoslať bloček");

        Assert.Contains("Pri nahrávaní došlo k chybe.", page.Markup);
        Assert.Contains("Bratislava", page.Markup);
        Assert.False(Button(page, "Odoslať bloček").HasAttribute("disabled"));

        await Click(page, "Naskenovať bloček");
        Assert.Contains("Naskenovaný bloček sa nenašiel", page.Markup);
    }
}
