using Host;
using Host.Components;
using valbemexBlazor;

var builder = WebApplication.CreateBuilder(args);
// The host runs from its build output: serve the libraries' static files (_content/...) from there.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddZenlaFen(builder.Configuration);

var app = builder.Build();

await ZenlaFenSetup.EnsureDatabaseAsync(app.Services.GetRequiredService<SqlSettings>());

app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(zenlaFen.Model.M_UOM).Assembly);

app.Run();
