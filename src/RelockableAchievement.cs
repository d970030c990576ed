/*
 * Achievement that can be set back to unachieved. Relock clears the flag and raises OnLocked with
 * itself so listeners can save the change.
 */
using System;
using HyperCasual.User.AchievementSystem;

public class RelockableAchievement : Achievement
{
    public event Action<Achievement> OnLocked;

    public RelockableAchievement(string key, string group, string description, Func<bool> achievingCondition) :
        base(key, group, description, achievingCondition) { }
        
    public void Relock() {
        isAchieved = false;

        OnLocked?.Invoke(this);
    }
}
