// Replacement for the maker's SDK RuntimeInitializer (real logic): records today's launch through
// UserDataManager and tells whether this start is the first of the day.
using UnityEngine;

namespace HyperCasual
{
    public static class RuntimeInitializer
    {
        public static bool isNewLogin => SettingsObject<User.UserDataManager>.Instance.IsNewLogin;

        // Records the launch date at start (also done lazily on first use, if this assembly is not scanned).
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void RecordLogin() => _ = SettingsObject<User.UserDataManager>.Instance;
    }
}
