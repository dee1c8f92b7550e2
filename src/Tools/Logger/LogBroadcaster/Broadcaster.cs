using System;

namespace Braletor.Galrovio.Tools.Logger.LogBroadcaster
{
    /// <summary>
    /// Writes log entries to the standard error stream.
    /// </summary>
    public static class Broadcaster
    {
        public static void Error(Exception exception)
        {
            Console.Error.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} ERROR {exception}");
        }
    }
}
