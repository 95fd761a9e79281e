// Stand-ins for NorteNix.MessageBus, AutoUpdater.NET, Microsoft.AppCenter and
// Windows.ApplicationModel (none is served by any registry). The message bus does its real work;
// the updater, the telemetry service and the store package are services this program cannot reach
// here, so they do nothing, and the program runs as an install from outside the store.
using System.Collections.Generic;
using System.Linq;

namespace NorteNix.MessageBus
{
    public static class MessageBus
    {
        private static readonly Dictionary<string, List<Action<object[]>>> _subscribers = new();

        public static void Subscribe(string key, Action handler) => Subscribe(key, _ => handler());

        public static void Subscribe(string key, Action<object[]> handler)
        {
            lock (_subscribers)
            {
                if (!_subscribers.TryGetValue(key, out var list)) _subscribers[key] = list = new();
                list.Add(handler);
            }
        }

        public static void Post(string key) => Post(key, Array.Empty<object>());

        public static void Post(string key, params object[] data)
        {
            List<Action<object[]>> handlers;
            lock (_subscribers) handlers = _subscribers.TryGetValue(key, out var list) ? list.ToList() : new();
            foreach (var handler in handlers) handler(data);
        }
    }
}

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static string AppTitle { get; set; }

        /// <summary>
        /// The update server cannot be reached from here; no update is offered.
        /// </summary>
        public static void Start(string appCast)
        {
        }
    }
}

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Telemetry is not sent from here.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}

namespace Windows.ApplicationModel
{
    public class Package
    {
        /// <summary>
        /// The program has no store package identity, as when installed from outside the store.
        /// </summary>
        public static Package Current => throw new InvalidOperationException("The process has no package identity.");
    }
}
