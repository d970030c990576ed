// Stand-in for the maker's SDK VibrationManager (plain, headless): logs a vibration while enabled.
using UnityEngine;

namespace HyperCasual.Vibration
{
    public class VibrationManager : SettingsObject<VibrationManager>
    {
        public enum VibrationType { UnityVibrate }

        bool enabled;

        public void SetEnable(bool enable)
        {
            enabled = enable;
            Debug.Log("Vibration: enabled=" + enable);
        }

        public void Vibrate(VibrationType type)
        {
            if (enabled) Debug.Log("Vibration: " + type);
        }
    }
}
