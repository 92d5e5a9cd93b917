/*
 * Gives each component test a bUnit context wired like the host, except that HTTP goes to an
 * in-memory handler and telemetry goes to a list. Tests set answers on Backend before rendering,
 * act on the component, then assert on Backend.Requests, Telemetry and Snackbars.
 */
using System.Net;
using BlazorApplicationInsights.Interfaces;
using BlazorApplicationInsights.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using SSHCertificatesClientSide.Services;

namespace QuariVio.Tests
{
    /// <summary>
    /// Joins the components as the host does: the real HTTPClientBackendService and
    /// GraphHTTPClientService over an HttpClient whose handler answers per path, MudBlazor's
    /// services, and loose JSInterop for the page functions. MudBlazor's services dispose only
    /// asynchronously, so xunit is asked for the async dispose.
    /// </summary>
    public abstract class ComponentTestBase : BunitContext, IAsyncLifetime
    {
        /// <summary>
        /// The HttpClient registered below uses this handler, so answers set here apply to every
        /// request a component makes.
        /// </summary>
        protected readonly BackendHandler Backend = new BackendHandler();
        protected readonly List<ExceptionTelemetry> Telemetry = new List<ExceptionTelemetry>();

        protected ComponentTestBase()
        {
            // In loose mode, JS calls that no test set up return default results instead of
            // failing the test.
            JSInterop.Mode = JSRuntimeMode.Loose;
            Services.AddMudServices();
            // The handler keys answers on path and query only, so the host in this base address
            // does not matter.
            Services.AddScoped(sp => new HttpClient(Backend) { BaseAddress = new Uri("http://localhost/") });
            Services.AddScoped<HTTPClientBackendService>();
            Services.AddScoped<IGraphHTTPClientService, GraphHTTPClientService>();
            // Registered as a singleton over the Telemetry list, so exceptions the components
            // track land where the test can assert on them.
            Services.AddSingleton<IApplicationInsights>(new RecordingTelemetry(Telemetry));
        }

        Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;

        Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

        /// <summary>
        /// Clicks the first button whose trimmed text equals text exactly. First throws when no
        /// button matches, which fails the test.
        /// </summary>
        protected static Task ClickButtonAsync<TComponent>(IRenderedComponent<TComponent> cut, string text) where TComponent : IComponent =>
            cut.FindAll("button").First(b => b.TextContent.Trim() == text).ClickAsync(new MouseEventArgs());

        /// <summary>
        /// Messages of the snackbars MudBlazor's service holds at the moment of reading.
        /// </summary>
        protected List<string> Snackbars => Services.GetRequiredService<ISnackbar>().ShownSnackbars.Select(s => s.Message).ToList();

        protected class BackendHandler : HttpMessageHandler
        {
            public Dictionary<string, (HttpStatusCode Status, string Body)> Answers = new Dictionary<string, (HttpStatusCode, string)>();
            public List<(string Path, string Body)> Requests = new List<(string, string)>();

            public void Answer(string pathAndQuery, string body, HttpStatusCode status = HttpStatusCode.OK) => Answers[pathAndQuery] = (status, body);

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Each request is recorded before it is answered, including ones that end in the
                // thrown error below, so tests can count attempts.
                Requests.Add((request.RequestUri.PathAndQuery, request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken)));
                // A null body stands for a call that never reaches the server.
                if (Answers.TryGetValue(request.RequestUri.PathAndQuery, out var answer) && answer.Body == null)
                {
                    throw new HttpRequestException("Connection refused");
                }
                // A path with no answer gets 404 with no content, which HTTPClientBackendService
                // turns into Success false.
                return Answers.ContainsKey(request.RequestUri.PathAndQuery)
                    ? new HttpResponseMessage(answer.Status) { Content = new StringContent(answer.Body) }
                    : new HttpResponseMessage(HttpStatusCode.NotFound);
            }
        }

        private class RecordingTelemetry : IApplicationInsights
        {
            private readonly List<ExceptionTelemetry> _tracked;
            public RecordingTelemetry(List<ExceptionTelemetry> tracked) => _tracked = tracked;
            public Task TrackException(ExceptionTelemetry exception)
            {
                _tracked.Add(exception);
                return Task.CompletedTask;
            }
        }
    }
}
