// Stand-in for the maker's SDK AnalyticsManager and EventKey types (plain, headless): each event is
// logged with its parameter names and values, e.g. "Analytics: game_result play_count=1 sec=40 kill=2 order=1".
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace HyperCasual.Analytics
{
    public class EventKey
    {
        public string Name { get; }
        internal string[] ParameterNames { get; }

        public EventKey(string name) : this(name, new string[0]) { }
        protected EventKey(string name, string[] parameterNames)
        {
            Name = name;
            ParameterNames = parameterNames;
        }
    }

    public class EventKey<T1> : EventKey
    {
        public EventKey(string name, string p1) : base(name, new[] { p1 }) { }
    }

    public class EventKey<T1, T2> : EventKey
    {
        public EventKey(string name, string p1, string p2) : base(name, new[] { p1, p2 }) { }
    }

    public class EventKey<T1, T2, T3, T4> : EventKey
    {
        public EventKey(string name, string p1, string p2, string p3, string p4) : base(name, new[] { p1, p2, p3, p4 }) { }
    }

    public class AnalyticsManager : SettingsObject<AnalyticsManager>
    {
        public void SendEvent(EventKey key) => Log(key);
        public void SendEvent<T1>(EventKey<T1> key, T1 a) => Log(key, a);
        public void SendEvent<T1, T2>(EventKey<T1, T2> key, T1 a, T2 b) => Log(key, a, b);
        public void SendEvent<T1, T2, T3, T4>(EventKey<T1, T2, T3, T4> key, T1 a, T2 b, T3 c, T4 d) => Log(key, a, b, c, d);

        static void Log(EventKey key, params object[] values)
        {
            var parameters = key.ParameterNames.Select((p, i) => " " + p + "=" + Convert.ToString(values[i], CultureInfo.InvariantCulture));
            Debug.Log("Analytics: " + key.Name + string.Concat(parameters));
        }
    }
}
