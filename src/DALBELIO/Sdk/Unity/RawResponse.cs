using System;

namespace DALBELIO.Sdk.Unity
{
    /// <summary>
    /// One HTTP answer. Without an answer StatusCode is 0 and Data is empty; Exception is null only
    /// for a 2xx answer.
    /// </summary>
    public class RawResponse
    {
        public int StatusCode { get; }
        public string Data { get; }
        public Exception Exception { get; }

        public RawResponse(int statusCode, string data, Exception exception)
        {
            StatusCode = statusCode;
            Data = data;
            Exception = exception;
        }
    }
}
