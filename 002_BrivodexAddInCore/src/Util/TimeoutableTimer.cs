/*
 * A System.Timers.Timer that measures time from Start; once Timeout has passed, it stops itself
 * and raises OnTimeout. ElapsedWithoutTimeout is raised on every tick, including the tick that
 * timed out.
 */
using System;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Brivodex.AddIn.Core.Util
{
    public class TimeoutableTimer : Timer
    {
        private DateTime? _startTime;
        public TimeSpan? Timeout { get; set; }

        public TimeoutableTimer()
        {
            Elapsed += OnElapsed;
        }

        public event ElapsedEventHandler ElapsedWithoutTimeout;
        public event EventHandler OnTimeout;

        void OnElapsed(object sender, ElapsedEventArgs e)
        {
            // With a Timeout of 10 s and an Interval of 3 s, the tick at about 12 s exceeds the
            // limit. If the timer was started through the base class, _startTime is null, the
            // comparison is false and no timeout fires.
            if (Timeout != null && e.SignalTime - _startTime > Timeout)
            {
                Stop();
                OnTimeout?.Invoke(sender, e);
            }

            ElapsedWithoutTimeout?.Invoke(sender, e);
        }

        public new void Stop()
        {
            _startTime = null;
            base.Stop();
        }

        public new void Start()
        {
            _startTime = DateTime.Now;
            base.Start();
        }
    }
}
