using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Analytics
{
    /// <summary>
    /// The analytics service cannot be had here, so errors and events are written to the console,
    /// one line each with their properties.
    /// </summary>
    public static class AnalyticsService
    {
        public static void ReportException(Exception exception, Dictionary<string, string> properties)
            => Write("error", $"{exception.GetType().Name}: {exception.Message}", properties);

        public static void ReportException(Exception exception, string message)
            => ReportException(exception, new Dictionary<string, string> { { "Message", message } });

        public static void ReportEvent(string name, Dictionary<string, string> properties) => Write("event", name, properties);

        static void Write(string kind, string text, Dictionary<string, string> properties)
            => Console.WriteLine($"[analytics] {kind}: {text} ({string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))})");
    }
}
