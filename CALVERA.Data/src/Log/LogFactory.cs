using System;

namespace DALRAVIK.Log
{
    /// <summary>
    /// Hands out the loggers of the application.
    /// </summary>
    public static class LogFactory
    {
        public static Logger MainLogger { get; } = new Logger();
    }

    /// <summary>
    /// Writes each logged error, with its time, to standard error.
    /// </summary>
    public class Logger
    {
        public void LogError(Exception ex)
        {
            Console.Error.WriteLine("{0:yyyy-MM-dd HH:mm:ss} ERROR {1}", DateTime.Now, ex);
        }
    }
}
