// Stand-in for the product's server: serves the example app (hosted Blazor WebAssembly) and the
// billing stand-in script, and answers the routes the components call. What it is sent is kept in
// memory, seeded from the files in Data/. JSON goes out with PascalCase names, as the components
// read it case-sensitively. Setting BannerMessage makes the health check fail with that message.
using CTMon.Shared.Models;
using Microsoft.Extensions.FileProviders;
using SSHManWeb.Shared.Models;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

List<T> Load<T>(string file) =>
    JsonSerializer.Deserialize<List<T>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file)));

var stripePlans = Load<PlanModel>("plans.json");
var azurePlans = new List<PlanModel>();
var domains = Load<MonitoredDomainDetailsModel>("domains.json");
var directory = Load<AADObjectModel>("directory.json");

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "Stripe")),
    RequestPath = "/stripe"
});

app.MapGet("api/Health/CheckBannerHealth", () =>
    string.IsNullOrEmpty(app.Configuration["BannerMessage"])
        ? new APIResultModel(true, "Healthy")
        : new APIResultModel(false, app.Configuration["BannerMessage"]));

app.MapGet("api/SignUp/GetStripePlans", () => stripePlans);

APIResultModel StorePlan(List<PlanModel> plans, PlanModel plan)
{
    if (string.IsNullOrWhiteSpace(plan.PlanID))
    {
        return new APIResultModel(false, "Plan ID is required");
    }
    var index = plans.FindIndex(p => p.PlanID == plan.PlanID);
    if (index < 0)
    {
        plans.Add(plan);
    }
    else
    {
        plans[index] = plan;
    }
    return new APIResultModel(true, $"Plan {plan.PlanName} saved");
}

// The plan editors post under both names.
foreach (var admin in new[] { "PlanAdmin", "PapiAdmin" })
{
    app.MapPost($"api/{admin}/SetStripePlan", (PlanModel plan) => StorePlan(stripePlans, plan));
    app.MapPost($"api/{admin}/SetAzurePlan", (PlanModel plan) => StorePlan(azurePlans, plan));
}

app.MapPost("api/Domains/EditMonitorDomain", (MonitoredDomainDetailsModel domain) =>
{
    domains.RemoveAll(d => string.Equals(d.Domain, domain.Domain, StringComparison.OrdinalIgnoreCase));
    domains.Add(domain);
    return new APIResultModel(true, $"{domain.Domain} saved");
});

app.MapPost("api/Domains/StopMonitorDomain", (DomainMonitoringRequestModel request) =>
    domains.RemoveAll(d => string.Equals(d.Domain, request.Domain, StringComparison.OrdinalIgnoreCase)) > 0
        ? new APIResultModel(true, $"Stopped monitoring {request.Domain}")
        : new APIResultModel(false, $"{request.Domain} is not monitored"));

IEnumerable<AADObjectModel> Search(string search, bool usersAndGroupsOnly) =>
    directory.Where(o => (!usersAndGroupsOnly || o.ObjectType is "User" or "Group")
        && o.FriendlyName.Contains(search ?? string.Empty, StringComparison.OrdinalIgnoreCase));

app.MapGet("api/Graph/SearchUsersAndGroups", (string search) => Search(search, true));
app.MapGet("api/Graph/SearchAllObjects", (string search) => Search(search, false));

app.MapFallbackToFile("index.html");

app.Run();
