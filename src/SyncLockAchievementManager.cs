/*
 * Achievement manager whose entries can be relocked. Get builds one over a key-value store named
 * from a common prefix plus the key. MakeNewAchievement registers achievements that save on both
 * unlock and relock.
 */
using System;
using HyperCasual.Storages;
using HyperCasual.User.AchievementSystem;

public class SyncLockAchievementManager : AchievementManager {
    protected SyncLockAchievementManager(KeyValueStore store) : base(store) {}

    public static SyncLockAchievementManager Get(string key = "_SyncLocker") {
        return new SyncLockAchievementManager(
            KeyValueStore.Get("__HyperCommonAchievement." + key)
        );
    }

    public override Achievement MakeNewAchievement(string key, string description, Func<bool> achievingCondition, string groupName = "Default")
    {
        var group = "Ordered" + groupName;
        // Reuses the stored achievement for this key and prefixed group, refreshing its
        // description and condition, or creates a fresh one.
        var achievement = GetAchievement<RelockableAchievement>(key, group);

        if (achievement == null) {
            achievement = new RelockableAchievement(
                key,
                group,
                description,
                achievingCondition);
        }
        else {
            achievement.SetConstData(
                key,
                group,
                description,
                achievingCondition
            );
        }

        Achievements.Add(achievement);

        // Both events save, so the stored state follows relocks as well as unlocks.
        achievement.OnAchieved += SaveAchievement;
        achievement.OnLocked += SaveAchievement;

        return achievement;
    }
}
