// Stand-in for BlazorApplicationInsights (not served here): the telemetry models the components build.
namespace BlazorApplicationInsights.Models
{
    public class Error
    {
        public string Name { get; set; }
        public string Message { get; set; }
        public string Stack { get; set; }
    }

    public class ExceptionTelemetry
    {
        public Error Exception { get; set; }
        public SeverityLevel? SeverityLevel { get; set; }
    }

    public enum SeverityLevel
    {
        Verbose,
        Information,
        Warning,
        Error,
        Critical
    }
}
