using System;

namespace Multimedia
{
    /// <summary>
    /// A periodic timer with a millisecond period that raises Tick on a pool thread until
    /// stopped.
    /// </summary>
    public class Timer
    {
        System.Threading.Timer timer;

        public int Period { get; set; } = 1;

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            timer = new System.Threading.Timer(o =>
            {
                if (Tick != null)
                    Tick(this, EventArgs.Empty);
            }, null, Period, Period);
        }

        public void Stop()
        {
            if (timer != null) timer.Dispose();
            timer = null;
        }
    }
}
