// Stand-in for the maker's SDK Remote Config (plain, headless): finds the [RemoteConfigurable]
// components in the scene and their [RemoteConfigValue] fields. The fetch reaches no server, so the
// fields keep their defaults unless a test's own SetValueForTest(key, value) set values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;

namespace HyperCasual.RemoteConfig
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RemoteConfigurableAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RemoteConfigValueAttribute : Attribute
    {
        public string Key { get; }
        public RemoteConfigValueAttribute(string key) { Key = key; }
    }

    public class RemoteConfigManager : SettingsObject<RemoteConfigManager>
    {
        readonly List<(object target, FieldInfo field, string key)> fields = new List<(object, FieldInfo, string)>();
        readonly Dictionary<string, object> testValues = new Dictionary<string, object>();
        bool fetched;

        public void RegisterRemoteConfigValuesInCurrentScene()
        {
            foreach (var component in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(true))
            {
                var type = component.GetType();
                if (!type.IsDefined(typeof(RemoteConfigurableAttribute), true)) continue;
                for (var t = type; t != null; t = t.BaseType)
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = field.GetCustomAttribute<RemoteConfigValueAttribute>();
                        if (attribute != null) fields.Add((component, field, attribute.Key));
                    }
            }
            Debug.Log("RemoteConfig: " + fields.Count + " values registered");
        }

        // No server: writes only the test's values into the registered fields; completes at once.
        public Task FetchAsyncAndActivateFetched(object arg)
        {
            Debug.Log("RemoteConfig: fetch skipped (no server), " + testValues.Count + " test values");
            fetched = true;
            Apply();
            return Task.CompletedTask;
        }

        // Test hook: the value a fetch would bring for `key` (applied at once if the fetch already ran).
        public void SetValueForTest(string key, object value)
        {
            testValues[key] = value;
            if (fetched) Apply();
        }

        void Apply()
        {
            foreach (var (target, field, key) in fields)
                if (testValues.TryGetValue(key, out var value))
                    field.SetValue(target, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
        }
    }
}
