/*
 * Carries an operation's outcome as a success flag, a message, an optional exception and an error
 * code, with static factories for the success, failure and exception cases; the generic subclass
 * adds a Result payload. Callers inspect Succeeded, or call Throw to turn the outcome back into an
 * exception.
 */
using System.Runtime.ExceptionServices;

namespace MiveNia.Exporter.Core;

public class OperationResult
{
    public bool Succeeded { get; set; }
    public string Message { get; set; }
    public Exception Ex { get; set; }
    public string ErrorCode { get; set; }

    /// <summary>
    /// Protected, so non-generic results are built only through the factories below or by
    /// subclasses.
    /// </summary>
    protected OperationResult(bool succeeded, string message, Exception ex, string errorCode)
    {
        Succeeded = succeeded;
        Message = message;
        Ex = ex;
        ErrorCode = errorCode;
    }

    public static OperationResult GetSuccessResult(string message = null)
    {
        return new OperationResult(true, message, null, null);
    }

    public static OperationResult GetFailureResult(string message, string errorCode = null)
    {
        return new OperationResult(false, message, null, errorCode);
    }

    public static OperationResult GetResultForException(Exception ex, string messageOverride = null, string errorCode = null)
    {
        return new OperationResult(false, messageOverride ?? ex.Message, ex, errorCode);
    }

    public static OperationResult<TResult> GetSuccessResult<TResult>(TResult result, string message = null)
    {
        return new OperationResult<TResult>(true, message, null, null, result);
    }

    /// <summary>
    /// A failure that still carries a result value; no error code is set.
    /// </summary>
    public static OperationResult<TResult> GetFailureResult<TResult>(TResult result, string message = null)
    {
        return new OperationResult<TResult>(false, message, null, null, result);
    }

    public static OperationResult<TResult> GetFailureResult<TResult>(string message, string errorCode = null)
    {
        return new OperationResult<TResult>(false, message, null, errorCode, default);
    }

    public static OperationResult<TResult> GetResultForException<TResult>(TResult result, Exception ex, string messageOverride = null)
    {
        return new OperationResult<TResult>(false, messageOverride ?? ex.Message, ex, null, result);
    }

    public static OperationResult<TResult> GetResultForException<TResult>(Exception ex, string messageOverride = null, string errorCode = null)
    {
        return new OperationResult<TResult>(false, messageOverride ?? ex.Message, ex, errorCode, default);
    }

    /// <summary>
    /// Copies status, message, exception and code but not a value: converting to
    /// OperationResult&lt;int&gt; leaves Result at 0.
    /// </summary>
    public static OperationResult<TResult> FromOperationResult<TResult>(OperationResult result)
    {
        return new OperationResult<TResult>(result.Succeeded, result.Message, result.Ex, result.ErrorCode, default);
    }

    /// <summary>
    /// Does not check Succeeded; with no stored exception it throws a plain Exception carrying
    /// Message.
    /// </summary>
    public void Throw()
    {
        if (Ex == null)
        {
            throw new Exception(Message);
        }

        // Rethrowing through ExceptionDispatchInfo keeps the original stack trace, which throw Ex
        // would reset.
        ExceptionDispatchInfo.Capture(Ex).Throw();
    }
}

public class OperationResult<TResult> : OperationResult
{
    public TResult Result { get; set; }

    public OperationResult(bool succeeded, string message, Exception ex, string errorCode, TResult result) : base(succeeded, message, ex, errorCode)
    {
        Result = result;
    }

}
