// Replacement for the maker's SDK AchievementManager (real logic): makes achievements and keeps their
// achieved flags in a KeyValueStore ("__HyperCommonAchievement.<key>"), one bool per "<group>.<key>".
using System;
using System.Collections.Generic;
using HyperCasual.Storages;

namespace HyperCasual.User.AchievementSystem
{
    public class AchievementManager
    {
        static readonly Dictionary<string, AchievementManager> managers = new Dictionary<string, AchievementManager>();

        readonly KeyValueStore store;
        protected List<Achievement> Achievements { get; } = new List<Achievement>();

        protected AchievementManager(KeyValueStore store) { this.store = store; }

        public static AchievementManager Get(string key)
        {
            if (!managers.TryGetValue(key, out var manager))
                managers[key] = manager = new AchievementManager(KeyValueStore.Get("__HyperCommonAchievement." + key));
            return manager;
        }

        public virtual Achievement MakeNewAchievement(string key, string description, Func<bool> achievingCondition, string groupName = "Default")
        {
            var achievement = GetAchievement<Achievement>(key, groupName);
            if (achievement == null) achievement = new Achievement(key, groupName, description, achievingCondition);
            else achievement.SetConstData(key, groupName, description, achievingCondition);
            Achievements.Add(achievement);
            achievement.OnAchieved += SaveAchievement;
            return achievement;
        }

        // The saved achievement (its achieved flag restored), or null when none was saved.
        protected T GetAchievement<T>(string key, string group) where T : Achievement
        {
            var storeKey = group + "." + key;
            if (!store.HasKey(storeKey)) return null;
            var achievement = (T)Activator.CreateInstance(typeof(T), key, group, string.Empty, (Func<bool>)null);
            achievement.Restore(store.GetBool(storeKey, false));
            return achievement;
        }

        protected void SaveAchievement(Achievement achievement)
        {
            store.Set(achievement.Group + "." + achievement.Key, achievement.IsAchieved);
        }
    }
}
