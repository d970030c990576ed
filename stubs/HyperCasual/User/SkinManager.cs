// Replacement for the maker's SDK User.SkinManager, SkinGroup, Skin and AchievementWrapper (real logic):
// skin groups (the catalog is handed in by the start through AddSkinGroup), the selected skin per group,
// unlock through a connected achievement, and "new" skins. Saved in the KeyValueStore "UserSkin":
// "selected.<group>" = skin name, "used.<group>.<skin>" = true once a skin has been selected.
using System.Collections.Generic;
using HyperCasual.Storages;
using HyperCasual.User.AchievementSystem;

namespace HyperCasual.User
{
    public class AchievementWrapper
    {
        public Achievement NewAchievement { get; }
        public AchievementWrapper(Achievement achievement) { NewAchievement = achievement; }
    }

    public class Skin
    {
        public string Name { get; }
        public UnityEngine.Object Obj { get; }
        // Set by TryConnectAchievementAndSkin; null for a skin that is free.
        public AchievementWrapper Achievement { get; internal set; }
        public SkinGroup Group { get; internal set; }

        public Skin(string name, UnityEngine.Object obj)
        {
            Name = name;
            Obj = obj;
        }

        // The group's first skin is always unlocked; others are locked until their achievement is achieved.
        public bool IsUnlocked => Group?.Skins[0] == this || Achievement?.NewAchievement == null || Achievement.NewAchievement.IsAchieved;

        // A skin won through its achievement that has not been selected yet.
        public bool IsNew() => Achievement != null && IsUnlocked && !SettingsObject<SkinManager>.Instance.IsUsed(this);
    }

    public class SkinGroup
    {
        public string Name { get; }
        public List<Skin> Skins { get; }

        public SkinGroup(string name, List<Skin> skins)
        {
            Name = name;
            Skins = skins;
            foreach (var skin in skins) skin.Group = this;
        }
    }

    public class SkinManager : SettingsObject<SkinManager>
    {
        readonly List<SkinGroup> groups = new List<SkinGroup>();
        KeyValueStore Store => KeyValueStore.Get("UserSkin");

        public void AddSkinGroup(SkinGroup group)
        {
            groups.RemoveAll(g => g.Name == group.Name);
            groups.Add(group);
        }

        public SkinGroup GetSkinGroup(string groupName) => groups.Find(g => g.Name == groupName);

        // The saved selection while it is unlocked, else the group's first (default) skin.
        public Skin GetSelectedSkin(string groupName)
        {
            var group = GetSkinGroup(groupName);
            if (group == null) return null;
            var name = Store.Get<string>("selected." + groupName);
            var skin = group.Skins.Find(s => s.Name == name);
            return skin != null && skin.IsUnlocked ? skin : group.Skins[0];
        }

        public void SelectSkin(Skin skin)
        {
            Store.Set("selected." + skin.Group.Name, skin.Name);
            Store.Set("used." + skin.Group.Name + "." + skin.Name, true);
        }

        // Does nothing when the skin is missing from the catalog (null).
        public void TryConnectAchievementAndSkin(Skin skin, Achievement achievement)
        {
            if (skin == null) return;
            skin.Achievement = new AchievementWrapper(achievement);
        }

        internal bool IsUsed(Skin skin) => Store.GetBool("used." + skin.Group?.Name + "." + skin.Name, false);
    }
}
