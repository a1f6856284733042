using System;

namespace MIROLIX.Flux.Result
{
    /// <summary>
    /// Outcome of a call: the class that reported it and, on failure, the exception.
    /// </summary>
    public class FluxResult
    {
        public string ClassName { get; }
        public Exception Exception { get; }

        /// <summary>
        /// Success
        /// </summary>
        public FluxResult(string className)
            : this(className, null)
        {
        }

        /// <summary>
        /// Failure
        /// </summary>
        public FluxResult(string className, Exception exception)
        {
            ClassName = className;
            Exception = exception;
        }
    }
}
