// Stand-in for the AppMetrica (Yandex) analytics SDK: AppMetrica.Instance and IYandexAppMetrica.ReportEvent. Not the real library.
// Nothing is sent anywhere: each reported event is recorded in AppMetrica.Reported.
using System.Collections.Generic;

public interface IYandexAppMetrica
{
    void ReportEvent(string message);
    void ReportEvent(string message, IDictionary<string, object> parameters);
}

public static class AppMetrica
{
    /// <summary>One reported event: its name and a copy of its parameters as they were when sent (null if none).</summary>
    public sealed class ReportedEvent
    {
        public string Name;
        public Dictionary<string, object> Parameters;
    }

    private sealed class RecordingAppMetrica : IYandexAppMetrica
    {
        public void ReportEvent(string message)
        {
            lock (Reported)
                Reported.Add(new ReportedEvent { Name = message });
        }

        public void ReportEvent(string message, IDictionary<string, object> parameters)
        {
            var copy = parameters == null ? null : new Dictionary<string, object>(parameters);
            lock (Reported)
                Reported.Add(new ReportedEvent { Name = message, Parameters = copy });
        }
    }

    /// <summary>Stand-in only: every event reported so far, in order.</summary>
    public static readonly List<ReportedEvent> Reported = new List<ReportedEvent>();

    public static IYandexAppMetrica Instance { get; } = new RecordingAppMetrica();
}
