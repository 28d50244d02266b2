using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    /// <summary>
    /// A value computed by its function on first use, then kept.
    /// </summary>
    public class LazyFunc<T>
    {
        private readonly Lazy<T> _value;

        public LazyFunc(Func<T> func)
        {
            _value = new Lazy<T>(func);
        }

        public T Value => _value.Value;
    }
}
