/*
 * Chooses a log level for an exception: if it, or its inner exception, is one of the listed
 * network or timeout types it is logged at Debug, any other exception at Error, and a null
 * exception logs only the message at Debug.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Qualavo.Mobile.Shared.Exceptions;
using Qualavo.Mobile.Shared.Services;

namespace Qualavo.Mobile.Shared.Extensions;

public static class LoggerExtensions
{
    public static void LogAdaptive(this ILogger logger, Exception ex, string messageTemplate, params object[] args)
    {
        if (ex == null)
        {
            logger.LogDebug(messageTemplate, args);
            return;
        }
        bool isNetworkError = ex is WebException or HttpRequestException or TaskCanceledException or TimeoutException or HttpRequestConnectionException
                              || ex.InnerException is WebException or HttpRequestException or TaskCanceledException or TimeoutException;

        if (isNetworkError)
        {
            // When the inner exception's runtime type is Foundation.NSErrorException, the outer
            // exception's message, source and stack trace are appended as template arguments
            // instead of passing the exception object, and null args count as empty.
            if (ex.InnerException != null && ex.InnerException.GetType().FullName == "Foundation.NSErrorException")
            {
                var detailArgs = (args ?? Array.Empty<object>()).Concat(new object[] { ex.Message, ex.Source, ex.StackTrace }).ToArray();
                logger.LogDebug(messageTemplate + " (IOS exception details: {msg}, {source}, {stackTrace})", detailArgs);
            }
            else
            {
                logger.LogDebug(ex, messageTemplate, args);
            }
        }
        else
        {
            logger.LogError(ex, messageTemplate, args);
        }
    }
}
