// The phone's part on this machine: starts the app as the phone would, then serves its Routes over Blazor Server
// on the address given with --urls, with the page's services taken from the MauiApp.
using Example;
using Microsoft.Maui;
using Tickets.Api.Clients;
using Tickets.Business.Facades;
using Tickets.UI;
using Tickets.UI.Services;

Tickets.Stubs.Phone.Install();
var mauiApp = MauiProgram.CreateMauiApp();
mauiApp.Services.GetRequiredService<IApplication>();

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddSingleton(mauiApp.Services.GetRequiredService<IPictureTransformer>());
builder.Services.AddSingleton(mauiApp.Services.GetRequiredService<EkasaClient>());
builder.Services.AddSingleton(mauiApp.Services.GetRequiredService<ReceiptFacade>());

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<Root>().AddInteractiveServerRenderMode().AddAdditionalAssemblies(typeof(Routes).Assembly);
app.Run();
