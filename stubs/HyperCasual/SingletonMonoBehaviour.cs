// Replacement for the maker's SDK SingletonMonoBehaviour<T> (real logic): Instance finds the scene's T,
// active or not, and caches it in the protected static `instance`.
using UnityEngine;

namespace HyperCasual
{
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = Object.FindObjectOfType<T>(true);
                return instance;
            }
        }

        // Non-virtual on purpose: StateManager and SettingManager hide it with `private new void Awake()`.
        protected void Awake()
        {
            if (instance == null) instance = this as T;
        }
    }
}
