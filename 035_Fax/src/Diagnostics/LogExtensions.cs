namespace Fax.Diagnostics.Extensions
{
    /// <summary>
    /// Shorthands for <see cref="Log"/> that log at <see cref="LogLevel.Normal"/>.
    /// </summary>
    public static class LogExtensions
    {
        public static string Info(this Log log, string message, params object[] args)
        {
            return log.Info(LogLevel.Normal, message, args);
        }
    }
}
