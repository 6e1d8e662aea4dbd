using System;
using log4net;
using log4net.Config;

namespace DataManagerAPI.Helpers
{
    public static partial class Utility
    {
        /// <summary>
        /// The clock and the logger of the bus VIN, odometer and speed jobs.
        /// </summary>
        public static class Util
        {
            private static readonly Lazy<ILog> Logger = new Lazy<ILog>(() =>
            {
                BasicConfigurator.Configure(LogManager.GetRepository(typeof(Util).Assembly));
                return LogManager.GetLogger(typeof(Util));
            });

            /// <summary>
            /// The server's local time.
            /// </summary>
            public static DateTime GetTime()
            {
                return DateTime.Now;
            }

            /// <summary>
            /// The program's log4net logger (written to the console).
            /// </summary>
            public static ILog GetLogger()
            {
                return Logger.Value;
            }
        }
    }
}
