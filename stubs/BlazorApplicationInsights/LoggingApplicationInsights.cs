// Stand-in for BlazorApplicationInsights (not served here): writes each tracked exception to the
// log, which a WebAssembly host shows in the browser console.
using BlazorApplicationInsights.Interfaces;
using BlazorApplicationInsights.Models;
using Microsoft.Extensions.Logging;

namespace BlazorApplicationInsights
{
    public class LoggingApplicationInsights : IApplicationInsights
    {
        private readonly ILogger<LoggingApplicationInsights> _logger;

        public LoggingApplicationInsights(ILogger<LoggingApplicationInsights> logger)
        {
            _logger = logger;
        }

        public Task TrackException(ExceptionTelemetry exception)
        {
            _logger.LogError("{Severity} {Name}: {Message} {Stack}", exception.SeverityLevel, exception.Exception?.Name,
                exception.Exception?.Message, exception.Exception?.Stack);
            return Task.CompletedTask;
        }
    }
}
