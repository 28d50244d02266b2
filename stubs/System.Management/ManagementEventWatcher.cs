// Stand-in for WMI (see WmiRepository): event watchers that re-read the repository file every
// WITHIN seconds and raise EventArrived for each instance that appeared, went or changed.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        /// <summary>
        /// The event; its "TargetInstance" holds the instance concerned.
        /// </summary>
        public ManagementBaseObject NewEvent { get; }
    }

    public class ManagementEventWatcher
    {
        private readonly string _eventClass;
        private readonly string _className;
        private readonly long _withinMs;
        private static readonly Dictionary<(string, long), List<ManagementObject>> Polls =
            new Dictionary<(string, long), List<ManagementObject>>();
        private readonly object _sync = new object();
        private CancellationTokenSource _cancel;

        public event EventArrivedEventHandler EventArrived;

        /// <summary>
        /// "SELECT * FROM __InstanceCreationEvent | __InstanceDeletionEvent |
        /// __InstanceModificationEvent WITHIN n WHERE TargetInstance ISA 'class'".
        /// </summary>
        public ManagementEventWatcher(string query)
        {
            // System.Management accepts any query text here and reports a bad query only when the
            // watcher starts. This stub parses the query at once and throws here if it has no
            // WITHIN count.
            var match = WmiRepository.ParseEventQuery(query);
            _eventClass = match.Groups["event"].Value;
            _className = match.Groups["class"].Value;
            _withinMs = 1000L * int.Parse(match.Groups["within"].Value);
        }

        public void Start()
        {
            lock (_sync)
            {
                if (_cancel != null)
                {
                    return;
                }
                _cancel = new CancellationTokenSource();
                var token = _cancel.Token;
                var tick = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / _withinMs;
                var previous = Poll(tick);
                Task.Run(() => Watch(tick, previous, token));
            }
        }

        public void Stop()
        {
            lock (_sync)
            {
                _cancel?.Cancel();
                _cancel = null;
            }
        }

        private void Watch(long tick, List<ManagementObject> previous, CancellationToken token)
        {
            while (!token.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(Math.Max(0, ++tick * _withinMs - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()))))
            {
                List<ManagementObject> current;
                try
                {
                    current = Poll(tick);
                }
                catch (Exception)
                {
                    // The file may be half written: look again at the next poll.
                    continue;
                }

                foreach (var instance in Changes(previous, current))
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    var newEvent = new ManagementBaseObject(new Dictionary<string, object> { ["TargetInstance"] = instance });
                    EventArrived?.Invoke(this, new EventArrivedEventArgs(newEvent));
                }
                previous = current;
            }
        }

        /// <summary>
        /// Polls fall on the multiples of WITHIN, and the watchers of a class with the same WITHIN
        /// share one reading of the repository a poll, as WMI's poll serves all its consumers.
        /// </summary>
        private List<ManagementObject> Poll(long tick)
        {
            var key = (Environment.GetEnvironmentVariable("WMI_REPOSITORY") + "|" + _className.ToLowerInvariant() + "|" + _withinMs, tick);
            lock (Polls)
            {
                if (!Polls.TryGetValue(key, out var instances))
                {
                    instances = WmiRepository.GetInstances(_className);
                    foreach (var old in Polls.Keys.Where(k => k.Item2 < tick - 2).ToList())
                    {
                        Polls.Remove(old);
                    }
                    Polls[key] = instances;
                }
                return instances;
            }
        }

        /// <summary>
        /// Instances are matched by DeviceID.
        /// </summary>
        private IEnumerable<ManagementObject> Changes(List<ManagementObject> previous, List<ManagementObject> current)
        {
            var before = ByDeviceId(previous);
            var after = ByDeviceId(current);
            switch (_eventClass.ToLowerInvariant())
            {
                case "__instancecreationevent":
                    return after.Where(pair => !before.ContainsKey(pair.Key)).Select(pair => pair.Value);
                case "__instancedeletionevent":
                    return before.Where(pair => !after.ContainsKey(pair.Key)).Select(pair => pair.Value);
                // Here every other event class, __InstanceOperationEvent included, is treated as a
                // modification; in WMI, __InstanceOperationEvent also reports creations and
                // deletions.
                default:
                    return after.Where(pair => before.TryGetValue(pair.Key, out var old) && !JToken.DeepEquals(old.Source, pair.Value.Source))
                        .Select(pair => pair.Value);
            }
        }

        private static Dictionary<string, ManagementObject> ByDeviceId(List<ManagementObject> instances)
        {
            var result = new Dictionary<string, ManagementObject>(StringComparer.OrdinalIgnoreCase);
            foreach (var instance in instances)
            {
                result[instance.GetPropertyValue("DeviceID")?.ToString() ?? string.Empty] = instance;
            }
            return result;
        }
    }
}
