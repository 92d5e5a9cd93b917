namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// Outcome of a backend call: Success says whether it worked, and Message carries the reason or
    /// the body.
    /// </summary>
    public class APIResultModel
    {
        public APIResultModel()
        {
        }

        public APIResultModel(bool success, string message)
        {
            Success = success;
            Message = message;
        }

        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
