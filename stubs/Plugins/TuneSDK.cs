// Stand-in for the Tune tracking SDK: an event object that the tracking code fills; nothing is sent.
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
}
