/*
 * Starts the example WebAssembly app with App rendered into the #app element. Each service added
 * here by hand is scoped, so the components in one running app share one HttpClient, one backend
 * service and one directory service.
 */
using BlazorApplicationInsights;
using BlazorApplicationInsights.Interfaces;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;
using QuariVio.Example;
using SSHCertificatesClientSide.Services;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddScoped<HTTPClientBackendService>();
builder.Services.AddScoped<IGraphHTTPClientService, GraphHTTPClientService>();
builder.Services.AddScoped<IApplicationInsights, LoggingApplicationInsights>();
builder.Services.AddMudServices();
builder.Services.AddAuthorizationCore();
builder.Services.AddScoped<AuthenticationStateProvider, SignedInAuthenticationStateProvider>();

await builder.Build().RunAsync();
