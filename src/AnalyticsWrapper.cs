using System.Collections.Generic;

/// <summary>
/// The events that the game sends. There is no analytics service, so they are kept in memory, in
/// the order sent, and nothing leaves the game.
/// </summary>
public static class AnalyticsWrapper
{
    public class SentEvent
    {
        public string eventName;
        public AnalyticsData[] data;
    }

    private static readonly List<SentEvent> sentEvents = new List<SentEvent>();

    public static IReadOnlyList<SentEvent> SentEvents => sentEvents;

    public static void SendEvent(string eventName, params AnalyticsData[] data)
    {
        sentEvents.Add(new SentEvent { eventName = eventName, data = data });
    }
}
