using System.Collections.Generic;

// A stand-in for the F.O.X ad-tracking SDK (native plugin): without the native side, tracked events
// are kept in order, as the SDK queues them until it sends.
namespace Galtavex
{
    public static class Fox
    {
        private static readonly List<FoxEvent> trackedEvents = new List<FoxEvent>();

        public static void trackEvent(FoxEvent e)
        {
            if (e != null)
            {
                trackedEvents.Add(e);
            }
        }
    }
}
