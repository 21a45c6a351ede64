/*
 * Wraps an HTTP status as a transfer result whose error code is its number, so NotFound gives 404.
 */
using System.Net;

namespace KSync;

public class HttpResultCode : TransferResultCode
{
    private HttpStatusCode _statusCode;

    public HttpResultCode(HttpStatusCode statusCode)
    {
        _statusCode = statusCode;
    }

    public override int GetErrorCode()
    {
        return (int)_statusCode;
    }
}
