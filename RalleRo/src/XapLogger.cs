using System.Diagnostics;

namespace RalleRo
{
    /// <summary>
    /// Log of the errors that the view models catch, written through System.Diagnostics.Trace.
    /// </summary>
    public static class XapLogger
    {
        public static void Log(string message)
        {
            Trace.WriteLine(message);
        }

        public static void Flush()
        {
            Trace.Flush();
        }
    }
}
