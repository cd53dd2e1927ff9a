// Stand-in for Unity Analytics (UnityEngine.Analytics): a custom event prints one line with its name and values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>Prints "Analytics: name {k=v, ...}".</summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            StringBuilder line = new StringBuilder("Analytics: ").Append(customEventName).Append(" {");
            if (eventData != null)
            {
                bool first = true;
                foreach (KeyValuePair<string, object> kv in eventData)
                {
                    if (!first)
                    {
                        line.Append(", ");
                    }
                    first = false;
                    line.Append(kv.Key).Append('=').Append(kv.Value == null ? "null" : Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
                }
            }
            UnityEngine.Debug.Output(line.Append('}').ToString());
        }
    }
}
