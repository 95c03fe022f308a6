namespace MiveNia.Exporter.Core
{
    /// <summary>
    /// The state of a company or of one integration, with the error that stopped it, if any.
    /// </summary>
    public class InitializationStatus
    {
        public InitializationStatus(StatusCode statusCode, string errorMessage = null, Exception exception = null)
        {
            StatusCode = statusCode;
            ErrorMessage = errorMessage;
            Exception = exception;
        }

        public StatusCode StatusCode { get; }
        public string ErrorMessage { get; }
        public Exception Exception { get; }
    }
}
