// Replacement for the maker's SDK Achievement (real logic): a keyed goal with a condition; TryAchieving
// checks it once and, if met, marks it achieved and calls its listeners (the manager saves it).
using System;
using UnityEngine;

namespace HyperCasual.User.AchievementSystem
{
    public class Achievement
    {
        Func<bool> achievingCondition;
        Func<float> ratioFunc;
        Func<string> ratioTextFunc;
        protected bool isAchieved;

        public event Action<Achievement> OnAchieved;

        public string Key { get; private set; }
        public string Group { get; private set; }
        public string Description { get; private set; }
        public bool IsAchieved => isAchieved;
        public float Ratio => ratioFunc != null ? ratioFunc() : 0f;
        public string RatioText => ratioTextFunc != null ? ratioTextFunc() : string.Empty;

        public Achievement(string key, string group, string description, Func<bool> achievingCondition)
        {
            SetConstData(key, group, description, achievingCondition);
        }

        public void SetConstData(string key, string group, string description, Func<bool> achievingCondition)
        {
            Key = key;
            Group = group;
            Description = description;
            this.achievingCondition = achievingCondition;
        }

        internal void Restore(bool achieved) => isAchieved = achieved;

        public void RegisterRatioFunc(Func<float> func) => ratioFunc = func;
        public void RegisterRatioTextFunc(Func<string> func) => ratioTextFunc = func;
        public void AddListenerOnAchieved(Action<Achievement> listener) => OnAchieved += listener;

        public void TryAchieving()
        {
            if (isAchieved || achievingCondition == null || !achievingCondition()) return;
            isAchieved = true;
            Debug.Log("Achievement: " + Key + " achieved");
            OnAchieved?.Invoke(this);
        }
    }
}
