using PELMEVIA.Common.BL;
using Pelmevia.Utility;

namespace LabelEngineCommon
{
    /// <summary>
    /// The print engine's name for the common Logger; every line goes to Logger.
    /// </summary>
    public static class LabelEngineLogger
    {
        public static void Log(WtLogLevel level, string message)
        {
            Logger.Log(level, message);
        }

        public static void Log(WtLogLevel level, string message, string stackTrace)
        {
            Logger.Log(level, "LabelEngine", "Log", message, stackTrace);
        }
    }
}
