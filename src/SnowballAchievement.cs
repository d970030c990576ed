/*
 * Builds the game's achievement catalogue once at startup and wires each achievement to the events
 * that can unlock it. SetAchievement reads live counters from the ScoreManager singleton and the
 * UserDataManager settings object, creates each achievement through a named AchievementManager,
 * and links it to a character skin of the same name. Every achievement gets an unlock condition, a
 * trigger subscription that calls TryAchieving, a progress ratio, a progress label and a popup on
 * success. The VIP achievement alone comes from a separate relockable manager and can be locked
 * again when VIP ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using HyperCasual.User.AchievementSystem;

/// <summary>
/// Singleton MonoBehaviour whose only work is the one-time setup in SetAchievement, triggered from
/// the static Init.
/// </summary>
public class SnowballAchievement : HyperCasual.SingletonMonoBehaviour<SnowballAchievement>
{
    private AchievementManager achievementManager;
    /// <summary>
    /// Collects every achievement created in SetAchievement, in creation order. Each call to
    /// SetAchievement appends the whole set again rather than replacing it.
    /// </summary>
    private List<Achievement> achievements = new List<Achievement>();
    
	/// <summary>
	/// Unity runs this static method by itself when the game starts (after the first scene loads by
	/// default), so no scene object has to call it. Going through Instance is what gives
	/// SetAchievement an object to run on.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
    public static void Init()
    {
        SnowballAchievement.Instance.SetAchievement();
    }

    private void SetAchievement()
    {
        // The ScoreManager is fetched once and captured by every lambda below. The lambdas read
        // its properties when they run, not now, so progress and conditions always see current
        // values.
        var score = HyperCasual.SingletonMonoBehaviour<ScoreManager>.Instance;
        // Every ordinary achievement in this method comes from this manager; only the VIP one uses
        // the sync-lock manager fetched on the next line.
        AchievementManager achievementManager = AchievementManager.Get("__Default");
        SyncLockAchievementManager syncLockAchievementManager = SyncLockAchievementManager.Get("_SyncLocker");
        // All skin links go through this one group, so an achievement can only be tied to a skin
        // in the "Character" group.
        var skins = HyperCasual.SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSkinGroup("Character");
        // Looks up a skin by exact, case-sensitive name and hands it to the SkinManager with the
        // achievement. List.Find returns null when no skin has that name, and that null is passed
        // on unchanged.
        System.Action<string, Achievement> connectSkin = (name, achievement) =>
        {
            var skin = skins.Skins.Find(s => s.Name == name);
            HyperCasual.SettingsObject<HyperCasual.User.SkinManager>.Instance.TryConnectAchievementAndSkin(skin, achievement);
        };

        // 챔피언
        var aChamp = achievementManager.MakeNewAchievement("champion", LangLocalizer.Loc("skin.firstplace"), ()=>true, "Default");
        achievements.Add(aChamp);
        connectSkin("champion", aChamp);
        // The champion check runs two frames after the Success state starts, not in the same
        // frame. Its condition always returns true, so reaching Success at all is what unlocks it.
        StateManager.Success.OnStart.DelayFrame(2).Subscribe(_ => aChamp.TryAchieving());
        // Progress is TopCount out of 1; with TopCount 0 the ratio is 0 and the label reads "0 /
        // 1". Nothing here clamps the ratio, so a TopCount of 3 gives 3.
        aChamp.RegisterRatioFunc(()=>score.TopCount/1f);
        aChamp.RegisterRatioTextFunc(()=> $"{score.TopCount} / 1");
        aChamp.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        //챔피언 합계 1등
        var aChampx10 = achievementManager.MakeNewAchievement("champTotal10", LangLocalizer.Loc("skin.firstplaceNtimes", 10.ToString()), ()=>score.TopCount >= 10, "Default");
        achievements.Add(aChampx10);
        connectSkin("champTotal10", aChampx10);
        // Each top-count tier re-checks whenever OnUpdateTopCount emits; the emitted value is
        // ignored and the condition reads score.TopCount again.
        score.OnUpdateTopCount.Subscribe(_ => aChampx10.TryAchieving());
        // Example: with TopCount 7 this tier shows 7/10 = 0.7 and the label "7 / 10".
        aChampx10.RegisterRatioFunc(()=>score.TopCount/10f);
        aChampx10.RegisterRatioTextFunc(()=> $"{score.TopCount} / 10");
        aChampx10.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // The 30, 50, 100 and 200 tiers repeat the same pattern with only the threshold changed.
        // Each tier needs its own subscription, because one emission checks only the achievements
        // subscribed to it.
        var aChampx30 = achievementManager.MakeNewAchievement("champTotal30", LangLocalizer.Loc("skin.firstplaceNtimes", 30.ToString()), ()=>score.TopCount >= 30, "Default");
        achievements.Add(aChampx30);
        connectSkin("champTotal30", aChampx30);
        score.OnUpdateTopCount.Subscribe(_ => aChampx30.TryAchieving());
        aChampx30.RegisterRatioFunc(()=>score.TopCount/30f);
        aChampx30.RegisterRatioTextFunc(()=> $"{score.TopCount} / 30");
        aChampx30.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        var aChampx50 = achievementManager.MakeNewAchievement("champTotal50", LangLocalizer.Loc("skin.firstplaceNtimes", 50.ToString()), ()=>score.TopCount >= 50, "Default");
        achievements.Add(aChampx50);
        connectSkin("champTotal50", aChampx50);
        score.OnUpdateTopCount.Subscribe(_ => aChampx50.TryAchieving());
        aChampx50.RegisterRatioFunc(()=>score.TopCount/50f);
        aChampx50.RegisterRatioTextFunc(()=> $"{score.TopCount} / 50");
        aChampx50.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        var aChampx100 = achievementManager.MakeNewAchievement("champTotal100", LangLocalizer.Loc("skin.firstplaceNtimes", 100.ToString()), ()=>score.TopCount >= 100, "Default");
        achievements.Add(aChampx100);
        connectSkin("champTotal100", aChampx100);
        score.OnUpdateTopCount.Subscribe(_ => aChampx100.TryAchieving());
        aChampx100.RegisterRatioFunc(()=>score.TopCount/100f);
        aChampx100.RegisterRatioTextFunc(()=> $"{score.TopCount} / 100");
        aChampx100.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        var aChampx200 = achievementManager.MakeNewAchievement("champTotal200", LangLocalizer.Loc("skin.firstplaceNtimes", 200.ToString()), ()=>score.TopCount >= 200, "Default");
        achievements.Add(aChampx200);
        connectSkin("champTotal200", aChampx200);
        score.OnUpdateTopCount.Subscribe(_ => aChampx200.TryAchieving());
        aChampx200.RegisterRatioFunc(()=>score.TopCount/200f);
        aChampx200.RegisterRatioTextFunc(()=> $"{score.TopCount} / 200");
        aChampx200.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));
        
        // findHiddenButton
        var findNinja = achievementManager.MakeNewAchievement("findHiddenButton", LangLocalizer.Loc("skin.findNinja"), ()=>true, "Default");
        achievements.Add(findNinja);
        connectSkin("findHiddenButton", findNinja);
        // Subscribes with += to a plain C# event on TitleUI, so the handler stays attached for the
        // life of that TitleUI. The condition is always true, so any logo click that reaches this
        // handler triggers the attempt.
        HyperCasual.SingletonMonoBehaviour<TitleUI>.Instance.OnClickTitleLogo += ()=>findNinja.TryAchieving();
        // Progress is fixed at 0 and "0/1" whatever has happened, so the progress bar never shows
        // partial completion for this achievement.
        findNinja.RegisterRatioFunc(()=>0f);
        findNinja.RegisterRatioTextFunc(()=>$"0/1");
        findNinja.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // Kill4In1Game
        var aKill4in1 = achievementManager.MakeNewAchievement("Kill4In1Game", LangLocalizer.Loc("skin.killperonegame", 4.ToString()), ()=>score.KillPerOneGame >= 4, "Default");
        achievements.Add(aKill4in1);
        connectSkin("Kill4In1Game", aKill4in1);
        // The unlock test uses the per-game kill count when OnUpdateKillPerOneGame emits. The
        // displayed progress uses MaxKillPer1Game, so with a best of 3 the label reads "3/4" and
        // the ratio is 0.75.
        score.OnUpdateKillPerOneGame.Subscribe(count => aKill4in1.TryAchieving());
        aKill4in1.RegisterRatioFunc(()=>score.MaxKillPer1Game/4f);
        aKill4in1.RegisterRatioTextFunc(()=> $"{score.MaxKillPer1Game}/4");
        aKill4in1.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // Kill6In1Game
        var aKill6in1 = achievementManager.MakeNewAchievement("Kill6In1Game", LangLocalizer.Loc("skin.killperonegame", 6.ToString()), ()=>score.KillPerOneGame >= 6, "Default");
        achievements.Add(aKill6in1);
        connectSkin("Kill6In1Game", aKill6in1);
        // The 6-kill tier uses the same trigger and the same pair of fields, with threshold 6; a
        // best of 3 shows 3/6 = 0.5.
        score.OnUpdateKillPerOneGame.Subscribe(count => aKill6in1.TryAchieving());
        aKill6in1.RegisterRatioFunc(()=>score.MaxKillPer1Game/6f);
        aKill6in1.RegisterRatioTextFunc(()=> $"{score.MaxKillPer1Game}/6");
        aKill6in1.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // BlowDistanceTotal10000
        var aBlowTotal10000m = achievementManager.MakeNewAchievement("BlowDistanceTotal10000", LangLocalizer.Loc("skin.blowtotal", 10000.ToString()), ()=>score.TotalBlowDistance >= 10000f, "Default");
        achievements.Add(aBlowTotal10000m);
        connectSkin("BlowDistanceTotal10000", aBlowTotal10000m);
        // Re-checked each time the total blow distance changes. The condition compares against
        // 10000 as a float.
        score.OnUpdateTotalBlowDistance.Subscribe(count => aBlowTotal10000m.TryAchieving());
        aBlowTotal10000m.RegisterRatioFunc(()=>score.TotalBlowDistance/10000f);
        // The "0.0" format keeps one decimal: a total of 1234.56 is shown as "1234.6/10000", with
        // a ratio of about 0.123.
        aBlowTotal10000m.RegisterRatioTextFunc(()=> $"{score.TotalBlowDistance:0.0}/10000");
        aBlowTotal10000m.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // KillTotal50
        var aKillTotal50 = achievementManager.MakeNewAchievement("KillTotal50", LangLocalizer.Loc("skin.killtotalN", 50.ToString()), ()=>score.TotalKillCount >= 50, "Default");
        achievements.Add(aKillTotal50);
        connectSkin("KillTotal50", aKillTotal50);
        // The total-kill tiers are re-checked when OnUpdateKillPerOneGame emits, but the condition
        // reads TotalKillCount. Example: TotalKillCount 42 shows "42/50" and a ratio of 0.84.
        score.OnUpdateKillPerOneGame.Subscribe(count => aKillTotal50.TryAchieving());
        aKillTotal50.RegisterRatioFunc(()=>score.TotalKillCount/50f);
        aKillTotal50.RegisterRatioTextFunc(()=> $"{score.TotalKillCount}/50");
        aKillTotal50.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // KillTotal100
        var aKillTotal100 = achievementManager.MakeNewAchievement("KillTotal100", LangLocalizer.Loc("skin.killtotalN", 100.ToString()), ()=>score.TotalKillCount >= 100, "Default");
        achievements.Add(aKillTotal100);
        connectSkin("KillTotal100", aKillTotal100);
        score.OnUpdateKillPerOneGame.Subscribe(count => aKillTotal100.TryAchieving());
        aKillTotal100.RegisterRatioFunc(()=>score.TotalKillCount/100f);
        aKillTotal100.RegisterRatioTextFunc(()=> $"{score.TotalKillCount}/100");
        aKillTotal100.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // KillTotal300
        var aKillTotal300 = achievementManager.MakeNewAchievement("KillTotal300", LangLocalizer.Loc("skin.killtotalN", 300.ToString()), ()=>score.TotalKillCount >= 300, "Default");
        achievements.Add(aKillTotal300);
        connectSkin("KillTotal300", aKillTotal300);
        score.OnUpdateKillPerOneGame.Subscribe(count => aKillTotal300.TryAchieving());
        aKillTotal300.RegisterRatioFunc(()=>score.TotalKillCount/300f);
        aKillTotal300.RegisterRatioTextFunc(()=> $"{score.TotalKillCount}/300");
        aKillTotal300.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // KillTotal1000
        var aKillTotal1000 = achievementManager.MakeNewAchievement("KillTotal1000", LangLocalizer.Loc("skin.killtotalN", 1000.ToString()), ()=>score.TotalKillCount >= 1000, "Default");
        achievements.Add(aKillTotal1000);
        connectSkin("KillTotal1000", aKillTotal1000);
        // Highest kill tier: with TotalKillCount 250 the ratio is 0.25 and the label reads
        // "250/1000".
        score.OnUpdateKillPerOneGame.Subscribe(count => aKillTotal1000.TryAchieving());
        aKillTotal1000.RegisterRatioFunc(()=>score.TotalKillCount/1000f);
        aKillTotal1000.RegisterRatioTextFunc(()=> $"{score.TotalKillCount}/1000");
        aKillTotal1000.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // loginTommorow
        var userData = HyperCasual.SettingsObject<HyperCasual.User.UserDataManager>.Instance;
        // Unlocks once the total number of login days reaches 2, meaning any login on a second
        // day.
        var aLogin = achievementManager.MakeNewAchievement("loginTommorow", LangLocalizer.Loc("skin.logintomorrow"), ()=>userData.GetTotalLoginDays() >= 2, "Default");
        achievements.Add(aLogin);        
        connectSkin("loginTommorow", aLogin);
        // Checked only when the Init state ends. A login-day count that changes at any other time
        // is not tested until the next Init end.
        StateManager.Init.OnEnd.Subscribe(_ => aLogin.TryAchieving());
        // Subtracts the first day so that the first login counts as zero progress: 1 total day
        // gives 0/1, and 2 days give 1/1.
        aLogin.RegisterRatioFunc(()=>(userData.GetTotalLoginDays()-1)/1f);
        aLogin.RegisterRatioTextFunc(()=> $"{(userData.GetTotalLoginDays()-1)}/1");
        aLogin.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // loginContinue7
        var aLoginC7 = achievementManager.MakeNewAchievement("loginContinue7", LangLocalizer.Loc("skin.logincontinue", 7.ToString()), ()=>userData.GetContinuousLoginDays() >= 7, "Default");
        achievements.Add(aLoginC7);
        connectSkin("loginContinue7", aLoginC7);
        // Uses the run of consecutive login days, not the total. It is checked at the same moment,
        // when the Init state ends.
        StateManager.Init.OnEnd.Subscribe(_ => aLoginC7.TryAchieving());
        // Example: 4 consecutive days gives 4/7 ≈ 0.571 and the label "4/7".
        aLoginC7.RegisterRatioFunc(()=>userData.GetContinuousLoginDays()/7f);
        aLoginC7.RegisterRatioTextFunc(()=> $"{userData.GetContinuousLoginDays()}/7");
        aLoginC7.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));


        /// rank achievement
        // Rank1Silver
        var aRank1 = achievementManager.MakeNewAchievement("Rank1Silver", LangLocalizer.Loc("skin.achieverank", LangLocalizer.Loc("common.rank.silver")), ()=>score.Rank >= 6, "Default");
        achievements.Add(aRank1);
        connectSkin("Rank1Silver", aRank1);
        // Rank tiers unlock at Rank 6, 12, 18, 24 and 30, each named by a localized rank word. All
        // of them re-check on OnUpdateRank, and the emitted rank is ignored in favour of
        // score.Rank.
        score.OnUpdateRank.Subscribe(rank => aRank1.TryAchieving());
        // Example: Rank 4 shows 4/6 ≈ 0.667 here, and the same Rank gives 4/12 ≈ 0.333 for the
        // next tier.
        aRank1.RegisterRatioFunc(()=>score.Rank/6f);
        aRank1.RegisterRatioTextFunc(()=> $"{score.Rank}/6");
        aRank1.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // Rank2Gold
        var aRank2 = achievementManager.MakeNewAchievement("Rank2Gold", LangLocalizer.Loc("skin.achieverank", LangLocalizer.Loc("common.rank.gold")), ()=>score.Rank >= 12, "Default");
        achievements.Add(aRank2);
        connectSkin("Rank2Gold", aRank2);
        score.OnUpdateRank.Subscribe(rank => aRank2.TryAchieving());
        aRank2.RegisterRatioFunc(()=>score.Rank/12f);
        aRank2.RegisterRatioTextFunc(()=> $"{score.Rank}/12");
        aRank2.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // Rank3Diamond
        var aRank3 = achievementManager.MakeNewAchievement("Rank3Diamond", LangLocalizer.Loc("skin.achieverank", LangLocalizer.Loc("common.rank.diamond")), ()=>score.Rank >= 18, "Default");
        achievements.Add(aRank3);
        connectSkin("Rank3Diamond", aRank3);
        score.OnUpdateRank.Subscribe(rank => aRank3.TryAchieving());
        aRank3.RegisterRatioFunc(()=>score.Rank/18f);
        aRank3.RegisterRatioTextFunc(()=> $"{score.Rank}/18");
        aRank3.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // Rank4Expert
        var aRank4 = achievementManager.MakeNewAchievement("Rank4Expert", LangLocalizer.Loc("skin.achieverank", LangLocalizer.Loc("common.rank.expert")), ()=>score.Rank >= 24, "Default");
        achievements.Add(aRank4);
        connectSkin("Rank4Expert", aRank4);
        score.OnUpdateRank.Subscribe(rank => aRank4.TryAchieving());
        aRank4.RegisterRatioFunc(()=>score.Rank/24f);
        aRank4.RegisterRatioTextFunc(()=> $"{score.Rank}/24");
        aRank4.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // Rank5Master
        var aRank5 = achievementManager.MakeNewAchievement("Rank5Master", LangLocalizer.Loc("skin.achieverank", LangLocalizer.Loc("common.rank.master")), ()=>score.Rank >= 30, "Default");
        achievements.Add(aRank5);
        connectSkin("Rank5Master", aRank5);
        score.OnUpdateRank.Subscribe(rank => aRank5.TryAchieving());
        aRank5.RegisterRatioFunc(()=>score.Rank/30f);
        aRank5.RegisterRatioTextFunc(()=> $"{score.Rank}/30");
        aRank5.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // Rank6Legend
        var aRank6 = achievementManager.MakeNewAchievement("Rank6Legend", LangLocalizer.Loc("skin.achieveranksub", LangLocalizer.Loc("common.rank.mythic"), "10"), ()=>score.Rank >= 45, "Default");
        // The mythic tiers use a different text key that takes a second argument. That argument is
        // passed as a literal string ("10", "20", "50") and is not computed from the Rank
        // threshold (45, 55, 85).
        achievements.Add(aRank6);
        connectSkin("Rank6Legend", aRank6);
        score.OnUpdateRank.Subscribe(rank => aRank6.TryAchieving());
        aRank6.RegisterRatioFunc(()=>score.Rank/45f);
        aRank6.RegisterRatioTextFunc(()=> $"{score.Rank}/45");
        aRank6.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));
        // Second mythic tier: unlocks at Rank 55. Rank 50 shows 50/55 ≈ 0.909.
        var aRank6_1 = achievementManager.MakeNewAchievement("Rank6Legend2", LangLocalizer.Loc("skin.achieveranksub", LangLocalizer.Loc("common.rank.mythic"), "20"), ()=>score.Rank >= 55, "Default");
        achievements.Add(aRank6_1);
        connectSkin("Rank6Legend2", aRank6_1);
        score.OnUpdateRank.Subscribe(rank => aRank6_1.TryAchieving());
        aRank6_1.RegisterRatioFunc(()=>score.Rank/55f);
        aRank6_1.RegisterRatioTextFunc(()=> $"{score.Rank}/55");
        aRank6_1.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));
        // Third mythic tier: unlocks at Rank 85. Its text argument is "50", while the condition
        // still compares Rank.
        var aRank6_2 = achievementManager.MakeNewAchievement("Rank6Legend3", LangLocalizer.Loc("skin.achieveranksub", LangLocalizer.Loc("common.rank.mythic"), "50"), ()=>score.Rank >= 85, "Default");
        achievements.Add(aRank6_2);
        connectSkin("Rank6Legend3", aRank6_2);
        score.OnUpdateRank.Subscribe(rank => aRank6_2.TryAchieving());
        aRank6_2.RegisterRatioFunc(()=>score.Rank/85f);
        aRank6_2.RegisterRatioTextFunc(()=> $"{score.Rank}/85");
        aRank6_2.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));


        /// hidden box achievement
        // run100m
        var run100m = achievementManager.MakeNewAchievement("run100m", LangLocalizer.Loc("skin.runNm", 100.ToString()), ()=>score.TotalRunLength >= 100f, "Default");
        achievements.Add(run100m);
        connectSkin("run100m", run100m);
        // The run-distance tiers (100, 1000, 10000) share OnUpdateRunLength as their trigger and
        // compare the float TotalRunLength.
        score.OnUpdateRunLength.Subscribe(count => run100m.TryAchieving());
        run100m.RegisterRatioFunc(()=>score.TotalRunLength/100f);
        // Example: TotalRunLength 57.25 is labelled "57.3/100" with a ratio of 0.5725.
        run100m.RegisterRatioTextFunc(()=> $"{score.TotalRunLength:0.0}/100");
        run100m.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // run1000m
        var run1000m = achievementManager.MakeNewAchievement("run1000m", LangLocalizer.Loc("skin.runNm", 1000.ToString()), ()=>score.TotalRunLength >= 1000f, "Default");
        achievements.Add(run1000m);
        connectSkin("run1000m", run1000m);
        score.OnUpdateRunLength.Subscribe(count => run1000m.TryAchieving());
        run1000m.RegisterRatioFunc(()=>score.TotalRunLength/1000f);
        run1000m.RegisterRatioTextFunc(()=> $"{score.TotalRunLength:0.0}/1000");
        run1000m.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // run10km
        var run10km = achievementManager.MakeNewAchievement("run10000m", LangLocalizer.Loc("skin.runNm", 10000.ToString()), ()=>score.TotalRunLength >= 10000f, "Default");
        achievements.Add(run10km);
        connectSkin("run10000m", run10km);
        score.OnUpdateRunLength.Subscribe(count => run10km.TryAchieving());
        run10km.RegisterRatioFunc(()=>score.TotalRunLength/10000f);
        run10km.RegisterRatioTextFunc(()=> $"{score.TotalRunLength:0.0}/10000");
        run10km.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // x3Snowball
        var aSnowballx2 = achievementManager.MakeNewAchievement("x3Snowball", LangLocalizer.Loc("skin.snowballNtimesbigger", 3.ToString()), ()=>score.MaxSnowballSizeRate >= 3f, "Default");
        achievements.Add(aSnowballx2);
        // The skin lookup name passed here is "x2Snowball", while the achievement id above is
        // "x3Snowball".
        connectSkin("x2Snowball", aSnowballx2);
        // Both snowball tiers re-check whenever the best size rate changes; the thresholds are 3
        // and 6 times.
        score.OnUpdateMaxSnowballSizeRate.Subscribe(size => aSnowballx2.TryAchieving());
        aSnowballx2.RegisterRatioFunc(()=>score.MaxSnowballSizeRate/3f);
        // The label shows the best rate floored to one decimal rather than rounded: 2.97 becomes
        // Floor(29.7) = 29, times 0.1 = 2.9, shown as "Best 2.9". The float product is then
        // formatted with "0.0".
        aSnowballx2.RegisterRatioTextFunc(()=> $"Best {Mathf.Floor(score.MaxSnowballSizeRate*10)*0.1f:0.0}");
        aSnowballx2.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // x4Snowball
        var aSnowballx4 = achievementManager.MakeNewAchievement("x4Snowball", LangLocalizer.Loc("skin.snowballNtimesbigger", 6.ToString()), ()=>score.MaxSnowballSizeRate >= 6f, "Default");
        achievements.Add(aSnowballx4);
        connectSkin("x4Snowball", aSnowballx4);
        score.OnUpdateMaxSnowballSizeRate.Subscribe(size => aSnowballx4.TryAchieving());
        // Example: a best rate of 4.5 gives a ratio of 4.5/6 = 0.75 for this tier.
        aSnowballx4.RegisterRatioFunc(()=>score.MaxSnowballSizeRate/6f);
        aSnowballx4.RegisterRatioTextFunc(()=> $"Best {Mathf.Floor(score.MaxSnowballSizeRate*10)*0.1f:0.0}");
        aSnowballx4.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));

        // tournament1_santa
        var tournament1 = achievementManager.MakeNewAchievement("tournament1_santa", LangLocalizer.Loc("skin.tournamentvictory"), ()=>true, "Default");
        achievements.Add(tournament1);
        connectSkin("tournament1_santa", tournament1);
        // Only reward indexes of 1 or more trigger the attempt; index 0 is ignored. The condition
        // is always true, so the index test is the only gate.
        HyperCasual.SingletonMonoBehaviour<TournamentManager>.Instance.OnGetSpecialReward += idx => { if(idx >= 1) { tournament1.TryAchieving(); } };
        tournament1.RegisterRatioFunc(()=>0f);
        tournament1.RegisterRatioTextFunc(()=>$"0/1");
        tournament1.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));


        /// vip achievement

        // aVipGold
        var aVipGold = syncLockAchievementManager.MakeNewAchievement("Vip", LangLocalizer.Loc("skin.buypremium"), ()=>true, "Default");
        // Created through the sync-lock manager instead of the default one. The casts to
        // RelockableAchievement below assume it returns that type; any other type would throw
        // InvalidCastException.
        achievements.Add(aVipGold);
        connectSkin("_vip_gold", aVipGold);
        // VIP activation tries to unlock the achievement, and deactivation relocks it. Over a
        // session it can therefore flip between unlocked and locked more than once.
        HyperCasual.SingletonMonoBehaviour<VipManager>.Instance.OnActiveVip += ()=>aVipGold.TryAchieving();
        HyperCasual.SingletonMonoBehaviour<VipManager>.Instance.OnDeactiveVip += ()=>((RelockableAchievement)aVipGold).Relock();
        // The ratio is a plain 1 or 0 from the current VIP flag, and the label is empty, so no
        // numeric progress is shown.
        aVipGold.RegisterRatioFunc(()=> HyperCasual.SingletonMonoBehaviour<VipManager>.Instance.enableVIP ? 1 : 0);
        aVipGold.RegisterRatioTextFunc(()=> string.Empty);
        aVipGold.AddListenerOnAchieved(a=>HyperCasual.SingletonMonoBehaviour<ActivePopup>.Instance.OpenAchievePopup(a));
        // Setup relocks the achievement whenever VIP is off at startup. This covers the case where
        // VIP ended while no deactivation event reached this handler, such as between sessions.
        if(HyperCasual.SingletonMonoBehaviour<VipManager>.Instance.enableVIP == false)
            ((RelockableAchievement)aVipGold).Relock();
    }
}
