/*
 * Logs each unhandled Web API exception to the WebAPI log as Info lines: a separator, the HTTP
 * method, the request URI, the exception message and its inner exception.
 */
using System.Diagnostics;
using System.Web.Http.ExceptionHandling;

using System;
using System.Net.Http;
using System.Net;
using System.Web.Http;
using System.Web.Http.ExceptionHandling;

using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.core.WebApi
{
  public class TraceSourceExceptionLogger : ExceptionLogger
  {
    private readonly TraceSource _traceSource;

    public TraceSourceExceptionLogger(TraceSource traceSource)
    {
      _traceSource = traceSource;
    }

    public override void Log(ExceptionLoggerContext context)
    {
      // A logger only logs: the response to the failed request is left to the exception handler.
      WriteWebApiLogs(context);
    }

    private void WriteWebApiLogs(ExceptionLoggerContext context)
    {

      // The dashed line marks where each exception entry starts in the shared log.
      global::com.selvenex.services.mppa.logger.Log.WebAPI.Info("-----------------------------------------------");
      global::com.selvenex.services.mppa.logger.Log.WebAPI.Info(context.Request.Method);
      global::com.selvenex.services.mppa.logger.Log.WebAPI.Info(context.Request.RequestUri);
      global::com.selvenex.services.mppa.logger.Log.WebAPI.Info("Message:" + context.Exception.Message);
      // A null inner exception leaves only the label; otherwise the inner exception's ToString
      // text, with its stack trace, is appended.
      global::com.selvenex.services.mppa.logger.Log.WebAPI.Info("Inner Exception:" + context.Exception.InnerException);
    }
  }
}
