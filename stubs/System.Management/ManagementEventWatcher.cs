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
        private readonly TimeSpan _within;
        private readonly object _sync = new object();
        private CancellationTokenSource _cancel;

        public event EventArrivedEventHandler EventArrived;

        /// <summary>
        /// "SELECT * FROM __InstanceCreationEvent | __InstanceDeletionEvent |
        /// __InstanceModificationEvent WITHIN n WHERE TargetInstance ISA 'class'".
        /// </summary>
        public ManagementEventWatcher(string query)
        {
            var match = WmiRepository.ParseEventQuery(query);
            _eventClass = match.Groups["event"].Value;
            _className = match.Groups["class"].Value;
            _within = TimeSpan.FromSeconds(int.Parse(match.Groups["within"].Value));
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
                var previous = WmiRepository.GetInstances(_className);
                Task.Run(() => Watch(previous, token));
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

        private void Watch(List<ManagementObject> previous, CancellationToken token)
        {
            while (!token.WaitHandle.WaitOne(UntilNextPoll()))
            {
                List<ManagementObject> current;
                try
                {
                    current = WmiRepository.GetInstances(_className);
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
        /// Polls fall on the multiples of WITHIN, so watchers with the same WITHIN see the same
        /// states of the repository.
        /// </summary>
        private TimeSpan UntilNextPoll()
        {
            var within = (long)_within.TotalMilliseconds;
            return TimeSpan.FromMilliseconds(within - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() % within);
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
