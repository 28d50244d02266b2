// Stand-in for WMI (see WmiRepository): the instances of a class or a query.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementClass
    {
        private readonly string _className;

        public ManagementClass(string path)
        {
            _className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(WmiRepository.GetInstances(_className));
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(WmiRepository.Select(_query));
        }
    }

    /// <summary>
    /// Unlike the real ManagementObjectCollection, which enumerates only through the non-generic
    /// IEnumerable and is also an ICollection and IDisposable, this stub enumerates generically and
    /// has no Count or Dispose.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable<ManagementBaseObject>
    {
        private readonly List<ManagementObject> _instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            _instances = instances;
        }

        public IEnumerator<ManagementBaseObject> GetEnumerator()
        {
            return ((IEnumerable<ManagementBaseObject>)_instances).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public class PropertyDataCollection
    {
        private readonly ManagementBaseObject _owner;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            _owner = owner;
        }

        public PropertyData this[string propertyName] => new PropertyData(propertyName, _owner.GetPropertyValue(propertyName));
    }
}
