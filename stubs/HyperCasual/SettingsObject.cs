// Replacement for the maker's SDK SettingsObject<T> (real logic): one lazily made instance per type.
// In Unity it is a settings asset; here a plain object made on first use.
using System;

namespace HyperCasual
{
    public abstract class SettingsObject<T> where T : SettingsObject<T>
    {
        static T instance;

        public static T Instance => instance ??= (T)Activator.CreateInstance(typeof(T), true);
    }
}
