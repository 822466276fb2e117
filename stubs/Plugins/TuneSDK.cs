// Stand-in for the Tune tracking SDK: an event object that the tracking code fills and the static Tune calls, which do nothing; nothing is sent.
namespace TuneSDK
{
    public class TuneEvent
    {
        public string name;
        public string currencyCode;
        public double? revenue;
        public int? level;

        public TuneEvent(string name)
        {
            this.name = name;
        }
    }

    public static class Tune
    {
        public static void Init(string advertiserId, string conversionKey) { }
        public static void SetUserId(string userId) { }
        public static void MeasureSession() { }
        public static void MeasureEvent(string eventName) { }
        public static void MeasureEvent(TuneEvent tuneEvent) { }
    }
}
