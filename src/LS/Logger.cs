using log4net;

namespace LS
{
    /// <summary>
    /// The console's log4net logger.
    /// </summary>
    public static class Logger
    {
        public static readonly ILog Log = LogManager.GetLogger(typeof(Logger));
    }
}
