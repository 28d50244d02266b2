using System;
using System.Collections.Generic;
using System.Management;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// Runs a WQL query through WMI and steps through its results with MoveNext; the Read methods
    /// read a property of the current result.
    /// </summary>
    public class ProviderDataQuery
    {
        private readonly IEnumerator<ManagementBaseObject> _results;

        public ProviderDataQuery(string query)
        {
            _results = new ManagementObjectSearcher(query).Get().GetEnumerator();
        }

        public bool MoveNext()
        {
            return _results.MoveNext();
        }

        public string ReadString(string property)
        {
            return _results.Current[property]?.ToString();
        }

        public string[] ReadStringArray(string property)
        {
            return _results.Current[property] as string[];
        }

        public int ReadInt(string property)
        {
            return Convert.ToInt32(_results.Current[property] ?? 0);
        }

        /// <summary>
        /// Invokes a WMI method on the current result; its out-values are written back into args.
        /// </summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            return ((ManagementObject)_results.Current).InvokeMethod(methodName, args);
        }
    }
}
