// Stand-in for BlazorApplicationInsights (not served here): only the members the components call.
using BlazorApplicationInsights.Models;

namespace BlazorApplicationInsights.Interfaces
{
    public interface IApplicationInsights
    {
        Task TrackException(ExceptionTelemetry exception);
    }
}
