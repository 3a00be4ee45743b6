/*
 * Coalesces events by Tipo. A 200 ms timer runs, for each queued Tipo, only the most recently
 * enqueued event and discards the rest. Enqueue numbers events with a rising Position and restarts
 * the timer, and the timer stops itself once the list is empty. Events is shared between callers
 * and the timer thread, so every access goes through _lock. Init must run before Enqueue or
 * Dequeue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using FENLEVIA.App.Models;

namespace FENLEVIA.App.Utilities.Helpers
{
    public class EventQueue
    {
        /// <summary>
        /// Set while a tick runs, so an overlapping tick returns at once.
        /// </summary>
        private static bool _ongoing;
        private static int _position;
        private static List<ExtendedEvent> Events { get; set; }
        private static Timer _timer;
        private static readonly object _lock = new object();

        public static void Init()
        {
            _position = 0;
            Events = new List<ExtendedEvent>();
            _timer = new Timer(200) { Enabled = true };
            _timer.Elapsed += Timer_Elapsed;
            _timer.Start();
        }

        private static void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_ongoing)
                return;

            _ongoing = true;
            try
            {
                List<ExtendedEvent> snapshot;
                lock (_lock)
                {
                    snapshot = Events.ToList();
                }

                if (snapshot.Any())
                {
                    // GroupBy reads a copy of Events taken when the loop starts, so RemoveAll
                    // inside the loop doesn't disturb it.
                    foreach (var group in snapshot.GroupBy(i => i.Tipo))
                    {
                        // The highest Position is the latest enqueued event of that Tipo.
                        var ev = group.OrderByDescending(i => i.Position).FirstOrDefault();
                        ev?.Method?.Invoke();
                        lock (_lock)
                        {
                            // Removes every event of this Tipo, including any added while Method
                            // ran, so those are dropped rather than run later.
                            Events.RemoveAll(i => i.Tipo == ev.Tipo);
                        }
                    }
                }

                lock (_lock)
                {
                    if (!Events.Any())
                    {
                        _timer.Stop();
                    }
                }
            }
            catch
            {

            }

            _ongoing = false;
        }

        public static void Enqueue(ExtendedEvent extendedEvent)
        {
            // Blocks the caller for 100 ms before queueing.
            Task.Delay(100).Wait();
            lock (_lock)
            {
                if (!Events.Any() || !_timer.Enabled)
                {
                    _timer.Start();
                }
                extendedEvent.Position = _position++;
                Events.Add(extendedEvent);
            }
        }

        public static void Dequeue(ExtendedEvent extendedEvent)
        {
            lock (_lock)
            {
                Events.Remove(extendedEvent);
            }
        }
    }
}
