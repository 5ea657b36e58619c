// Stand-in for the analytics service that GolfAnalytics calls: it logs each event.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Services
{
    public static class Analytics
    {
        public static void LogEvent(string name, Dictionary<string, object> parameters)
        {
            Debug.Log("Analytics: " + name + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
