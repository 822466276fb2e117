/*
 * Holds an absolute deadline on the local clock, set a number of seconds ahead, lets it be
 * shifted, and reports the time left in whole seconds or as a clock-style string.
 */
using System;

namespace GalsaNia.Quatatia.Park { 

    public class DeltaTime
    {
        public DateTime DateTime { get; protected set; }

        public DeltaTime(int delta)
        {
            DateTime = DateTime.Now + TimeSpan.FromSeconds(delta);
        }

        internal void Add(TimeSpan timeSpan)
        {
            DateTime = DateTime + timeSpan;
        }

        internal void Subtract(TimeSpan timeSpan)
        {
            DateTime = DateTime - timeSpan;
        }

        public int GetRemainingSeconds()
        {
            // Truncates toward zero and turns negative once the deadline passes; a DeltaTime
            // created with 90 gives 60 thirty seconds later.
            return (int) (DateTime - DateTime.Now).TotalSeconds;
        }
        
        [Obsolete("Might return a wrong time? Use DateUtils.timeSpanString instead")]
        public string GetRemainingTimeString() 
		{
            TimeSpan remainingTime = DateTime - DateTime.Now;
            if (remainingTime.Ticks <= 0)
                return "00:00";
            if (remainingTime.TotalHours >= 1)
                return string.Format("{0:00}:{1:00}:{2:00}", remainingTime.TotalHours, remainingTime.Minutes, remainingTime.Seconds);
            // Under an hour the text shows minutes and seconds, so 125 s left gives "02:05".
            return string.Format("{0:00}:{1:00}", remainingTime.Minutes, remainingTime.Seconds);
        }

        internal int ToInt()
        {
            return (int) (DateTime - DateTime.Now).TotalSeconds;
        }
    }
}
