/*
 * Measures elapsed wall-clock time since construction or the last Reset call.
 */
namespace DalObjects {
    using System;

    public class StopWatch {
        private DateTime start;
        public StopWatch() { Reset(); }

        /// <summary>
        /// A tick is 100 ns, so 10000 ticks make one truncated millisecond.
        /// </summary>
        public long Milliseconds { get { return (DateTime.Now.Ticks - start.Ticks) / 10000; } }
        public long Seconds { get { return (DateTime.Now.Ticks - start.Ticks) / (10000*1000); } }

        public void Reset() { start = DateTime.Now; }
    }
}
