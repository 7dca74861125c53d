/*
 * Extension methods that turn exceptions into log text: messages of nested inner exceptions are
 * joined one per line, and HandleException adds a formatted caller message and the stack trace,
 * then logs it at Exception level.
 */
using System;

namespace qualelia.View.velveNor
{
    public static class CamViewExtensions
    {
        public static void HandleException(this Exception ex, string baseMsg = "Unknown exception", params object[] args)
        {
            try
            {
                // A null or empty baseMsg becomes empty text; otherwise it is formatted with args,
                // so placeholders without matching args throw here.
                string msg = string.Format("Exception occured: {0}\r\nDetails : {1}\r\nStack Trace : {2}", !string.IsNullOrEmpty(baseMsg) ? string.Format(baseMsg, args) : string.Empty, GetExceptionString(ex), ex.StackTrace);
                qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Exception, msg);
            }
            catch (Exception)
            {
            }
        }

        public static string GetExceptionString(this Exception ex)
        {
            if (ex == null)
            {
                return string.Empty;
            }

            string logmsg = ex.Message;
            if (ex.InnerException != null)
            {
                // Recursion walks the whole chain outermost first, e.g. outer "A" with inner "B"
                // gives "A\r\nB".
                logmsg = string.Format("{0}\r\n{1}", logmsg, GetExceptionString(ex.InnerException));
            }

            return logmsg;
        }

        public static string GetTaskExceptionString(this AggregateException ex)
        {
            if (ex == null || ex.InnerExceptions == null)
            {
                return string.Empty;
            }

            string logmsg = "Task inner exceptions;";
            foreach (Exception innerEx in ex.InnerExceptions)
            {
                // Each aggregated exception goes on a new line after the header, with its own
                // inner chain expanded.
                logmsg = string.Format("{0}\r\n{1}", logmsg, GetExceptionString(innerEx));
            }
            return logmsg;
        }
    }
}
