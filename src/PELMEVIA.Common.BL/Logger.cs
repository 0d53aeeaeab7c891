using System.Diagnostics;
using Pelmevia.Utility;

namespace PELMEVIA.Common.BL
{
    /// <summary>
    /// Writes log lines to System.Diagnostics.Trace, with the level as the category.
    /// </summary>
    public static class Logger
    {
        public static void Log(WtLogLevel level, string message)
        {
            Trace.WriteLine(message, level.ToString());
        }

        /// <summary>
        /// The line reads "className.method: message", followed by the stack trace when one is given.
        /// </summary>
        public static void Log(WtLogLevel level, string className, string method, string message, string stackTrace)
        {
            string line = string.Format("{0}.{1}: {2}", className, method, message);
            if (!string.IsNullOrEmpty(stackTrace))
            {
                line += System.Environment.NewLine + stackTrace;
            }
            Log(level, line);
        }
    }
}
