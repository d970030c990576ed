/*
 * Each test starts the game as a separate process through Game.Run, types commands and checks the
 * printed output and the JSON save files left in the data folder. Output has two kinds of state
 * line: lines starting "state: " are printed by the game on each state change, and the bare state
 * name is printed by the "state" command. Runs on the same Game share its folder, so a later run
 * starts from the saves of an earlier one, and several tests rely on this to check persistence.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    // One test a job (the README's list), each through the start as a user runs it.
    public class JobTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own fresh data
        /// folder, while every Run within one test shares it.
        /// </summary>
        readonly Game game = new Game();

        // A session of typed commands kept beside the tests, as the README names it.
        static string[] Session(string file) =>
            System.IO.File.ReadAllLines(System.IO.Path.Combine(System.AppContext.BaseDirectory, file));

        [Fact]
        public void StartShowsTheTitle()
        {
            // The name is preset in DefaultKVS before the start, so seeing it in the field shows
            // the title loads the saved name.
            game.Preset("DefaultKVS", "{\"PlayerName\": \"Yuki\"}");
            var o = game.Run("wait 1", "state", "screen");
            Assert.Contains("state: Title", o);
            Assert.Contains("PlayerNameField: \"Yuki\"", o);
            Assert.Contains("textStartButton: START", o);
            Assert.Contains("TournamentTimer: Open now!", o);
            Assert.Contains("textGetLifeSaver: Get a Life Saver", o);
            Assert.Contains("[VipButton]", o);
            Assert.Contains("[NoAdsButton]", o);
        }

        [Fact]
        public void NicknameIsSavedAndSent()
        {
            var o = game.Run("wait 1", "type PlayerNameField Alice");
            Assert.Contains("Analytics: name_collection player_name=Alice", o);
            Assert.Equal("Alice", (string)game.Save("DefaultKVS")["PlayerName"]);
            // This is a second process on the same folder, so "Alice" appearing here shows the
            // name was read back from the save, not kept in memory.
            Assert.Contains("PlayerNameField: \"Alice\"", game.Run("wait 1", "screen"));
        }

        [Fact]
        public void MatchPlaysToTheResult()
        {
            var o = game.Run("wait 1", "click StartButton", "wait 1", "screen", "drag 100 -300 2", "wait 60", "state");
            // Only the "state: " transition lines are collected, so the bare line printed by the
            // final "state" command is not counted.
            var states = Game.Lines(o).Where(l => l.StartsWith("state: ")).ToArray();
            // The first four transitions must come in this exact order. Index 4 is whichever way
            // the match ended, and index 5 must be Result.
            Assert.Equal(new[] { "state: Title", "state: Matching", "state: CountDown", "state: Game" }, states.Take(4));
            Assert.Contains(states[4], new[] { "state: Lose", "state: Success" });
            Assert.Equal("state: Result", states[5]);
            Assert.Contains("textReady: READY", o);
            Assert.Matches(@"Analytics: game_result play_count=1 sec=\d+ kill=\d+ order=\d+", o);
        }

        [Fact]
        public void ResultDoublesExpAndContinuesToTheTitle()
        {
            var o = game.Run("wait 1", "click StartButton", "wait 70", "screen", "click DoubleExpButton", "click NextButton",
                "wait 1", "state");
            var add = Game.Lines(o).Where(l => l.StartsWith("add exp : ")).ToArray();
            // With a hypothetical line "add exp : 4 -(35)> 39", splitting on both brackets gives
            // ["add exp : 4 -", "35", "> 39"], so item 1 is the added amount, 35.
            var exp = int.Parse(add[0].Split('(', ')')[1]);
            Assert.Contains($"ExpText: +{exp} EXP", o);
            // CalcExp: 10, 10 a kill, and the place's share.
            var played = System.Text.RegularExpressions.Regex.Match(o, @"kill=(\d+) order=(\d+)");
            int kills = int.Parse(played.Groups[1].Value), place = int.Parse(played.Groups[2].Value);
            // Worked case: 2 kills in place 3 gives 10 + 20 + 30 = 60. A place of 9 or more adds
            // only 1.
            Assert.Equal(10 + 10 * kills + (place < 9 ? new[] { 100, 100, 50, 30, 20, 15, 10, 5, 3 }[place] : 1), exp);
            // Everyone out before the player has a named row below the player's.
            for (int row = place + 1; row <= 10; row++)
                Assert.Matches($@"orderText: {ResultUI.NumToOrderText(row)}\nOrder.playerName: \S+", o.Replace("\r", ""));
            Assert.Contains("Ads: reward video double_exp watched", o);
            // The second add goes from exp to 2*exp. Together with the saved Exp of 2*exp, this
            // shows that a fresh folder starts at zero exp.
            Assert.Equal($"add exp : {exp} -({exp})> {2 * exp}", add[1]);
            Assert.Contains("Ads: interstitial ad_of_continue shown", o);
            // The last transition logged and the final "state" command must both report Title, so
            // nothing ran after returning to it.
            Assert.EndsWith("state: Title\nTitle", o.Replace("\r", "").TrimEnd());
            Assert.Equal(2 * exp, (int)game.Save("DefaultKVS")["Exp"]);
        }

        [Fact]
        public void RouletteSpinsAfterAnAdAndGrantsItsReward()
        {
            var o = game.Run("wait 1", "click StartButton", "wait 70", "click RouletteButton", "screen", "click SpinButton",
                "wait 6", "state", "wait 30", "screen");
            Assert.Contains("state: Roulette", o);
            Assert.Contains("textSpinButton: Spin", o);
            Assert.Contains("Ads: reward video spin_roulette watched", o);
            var add = Game.Lines(o).Where(l => l.StartsWith("add exp : ")).ToArray();
            // The second add line is the roulette's reward, and its amount must be one of the four
            // prizes.
            Assert.Matches(@"-\((100|200|500|1000)\)>", add[1]);
            Assert.Contains("\nTitle\n", o.Replace("\r", ""));
            // The title's gauge climbs to the new exp, as a fresh start shows it.
            string Gauge(string text) => string.Join("\n", Game.Lines(text).Where(l => l.StartsWith("nowExpText: ") || l.StartsWith("requreExpText: ")).TakeLast(2));
            // The gauge lines are printed during the climb too, so only the last pair is compared
            // with what a fresh run shows at once for the same saved exp.
            Assert.Equal(Gauge(game.Run("wait 1", "screen")), Gauge(o));
        }

        [Fact]
        public void ExtraLifeRescuesOneFall()
        {
            string[] match = { "click StartButton", "wait 3", "drag 0 -600 5", "wait 3", "state" };
            // A separate Game, with its own folder, gives a baseline in which the same fall ends
            // the match.
            var without = new Game().Run(new[] { "wait 1" }.Concat(match).ToArray());
            Assert.EndsWith("Result", without.TrimEnd());
            // The extra life is bought on the title before the same match. The first fall then
            // leaves the state at Game, and a second drag is needed to reach Result.
            var with = game.Run(new[] { "wait 1", "click PreviousRewardButton", "wait 1" }.Concat(match)
                .Concat(new[] { "drag 0 -600 6", "wait 3", "state" }).ToArray());
            Assert.Contains("Ads: reward video extend_life watched", with);
            Assert.Contains("\nGame\n", with.Replace("\r", ""));
            Assert.EndsWith("Result", with.TrimEnd());
        }

        [Fact]
        public void SkinsArePickedAndSelected()
        {
            var o = game.Run("wait 1", "click SkinButton", "wait 1", "swipe scrollSnap -600", "screen", "swipe scrollSnap 600",
                "click ColorSelectButtonPrefab(Clone) 3", "click SelectSkinButton", "wait 1", "state");
            // These are read from the screen taken after the first swipe, which shows a skin not
            // yet earned.
            Assert.Contains("descriptionText: Win first place", o);
            Assert.Contains("ratioText: 0 / 1", o);
            Assert.EndsWith("Title", o.TrimEnd());
            // The default character stays selected, while a colour choice is written to its own
            // save file.
            Assert.Equal("default", (string)game.Save("UserSkin")["selected.Character"]);
            Assert.NotNull(game.Save("SkinManagerSetting")["selectedColor"]);
        }

        [Fact]
        public void HiddenNinjaUnlocksItsSkinOnce()
        {
            var o = game.Run("wait 1", "click TitleLogoButton", "wait 5", "screen");
            Assert.Contains("Achievement: findHiddenButton achieved", o);
            Assert.Contains("ActivePopup.textHeader: New skin unlocked!", o);
            // This runs on the same folder as the first run, so the achievement is not announced a
            // second time.
            var again = game.Run("wait 1", "click TitleLogoButton", "wait 5");
            Assert.DoesNotContain("findHiddenButton achieved", again);
        }

        [Fact]
        public void ExpRaisesTheRankWithAPopupOnTheTitle()
        {
            game.Preset("DefaultKVS", "{\"Exp\": 9}");
            var o = game.Run("wait 1", "click StartButton", "wait 70", "click NextButton", "wait 3", "screen");
            Assert.Contains("add exp : 9 -(", o);
            var rank = (int)game.Save("DefaultKVS")["Rank"];
            Assert.InRange(rank, 1, 9);
            Assert.Contains("RankUpPopup.textHeader: RANK UP!", o);
            // With this formula, rank 3 expects "Bronze 4" and rank 6 expects "Silver 2".
            Assert.Contains($"RankName: {(rank < 5 ? "Bronze" : "Silver")} {rank % 5 + 1}", o);
        }

        [Fact]
        public void StatisticsShowElevenRecords()
        {
            var o = game.Run("wait 1", "click OpenStatisticsButton", "wait 1", "screen", "click BackButton", "wait 1", "state");
            Assert.Equal(11, Game.Lines(o).Count(l => l.StartsWith("Key: ")));
            // A fresh folder has rank 0, which the same naming gives as "Bronze 1".
            Assert.Contains("Value: Bronze 1", o);
            Assert.EndsWith("Title", o.TrimEnd());
        }

        [Fact]
        public void SettingsAreSavedAndChangeTheLanguage()
        {
            var o = game.Run("wait 1", "click OpenSettingButton", "click VibrationToggle", "click BatterySaverToggle",
                "click LanguageChinese", "click SettingBackButton", "wait 1", "state");
            Assert.Contains("Vibration: enabled=False", o);
            Assert.EndsWith("Title", o.TrimEnd());
            // A new process shows that both the language and the vibration setting were saved.
            var again = game.Run("wait 1", "screen");
            Assert.Contains("textStartButton: 开始", again);
            Assert.Contains("Vibration: enabled=False", again);
        }

        [Fact]
        public void DebugKeysShiftOnlyWhereTheTableAllows()
        {
            var o = game.Run("wait 1", "key Z", "state", "click StartButton", "key Z", "state", "wait 1", "key X", "state");
            // Only the bare lines printed by the "state" command match exactly. So the three
            // entries are, in order: after Z on the title, after Z just past StartButton, and
            // after X in the game.
            var shown = Game.Lines(o).Where(l => l == "Title" || l == "Game").ToArray();
            Assert.Equal(new[] { "Title", "Game", "Game" }, shown);
        }

        [Fact]
        public void TournamentWinMovesOnAndALossEndsTheDayUntilARewardAdRestartsIt()
        {
            var won = game.Run(Session("tournament-win.txt"));
            Assert.Contains("Analytics: tournament_start round=1", won);
            Assert.Contains("Analytics: tournament_end round=1 victory=True", won);
            Assert.Contains("RoundText: Round 2/5", won);
            var o = game.Run("wait 1", "click TournamentButton", "wait 1", "click PlayButton", "wait 70",
                "click NextButton", "wait 1", "click TournamentButton", "wait 1", "screen", "click RestartButton", "wait 1", "screen");
            Assert.Contains("Analytics: tournament_end round=2 victory=False", o);
            Assert.Contains("StatusText: Knocked out. Try again tomorrow!", o);
            Assert.Contains("Ads: reward video restart_tournament watched", o);
            // The check is cut to the output after the restart ad, so the round and the Play
            // button must be the ones shown after the reset.
            Assert.Contains("RoundText: Round 1/5", o.Substring(o.LastIndexOf("restart_tournament")));
            Assert.Contains("[PlayButton]", o.Substring(o.LastIndexOf("restart_tournament")));
        }

        [Fact]
        public void VipPurchaseIsAnsweredUnpaid()
        {
            var o = game.Run("wait 1", "click VipButton", "wait 1", "screen", "click VipStartButton", "click NoAdsButton",
                "click VipCloseButton", "wait 1", "screen");
            Assert.Contains("textVipStartButton: Start Premium", o);
            Assert.Contains("Purchase: snowballio-vip not completed (unpaid)", o);
            Assert.Contains("Purchase: snowballio-noads not completed (unpaid)", o);
            // The screen printed after the last purchase reply must no longer list the close
            // button, so the VIP panel has been left.
            Assert.DoesNotContain("[VipCloseButton]", o.Substring(o.LastIndexOf("Purchase:")));
            Assert.False((bool)game.Save("__HyperCommonAchievement._SyncLocker")["OrderedDefault.Vip"]);
        }

        // Four matches played standing still; started again, the moves in first-place.txt win the
        // fifth, leaving Success asks for a rating, and the win counts once, doubled exp or not.
        [Fact]
        public void RateIsRequestedAfterAFirstPlaceOnceThePlayCountIsReached()
        {
            string[] standStill = { "click StartButton", "wait 60", "click NextButton", "wait 1" };
            // Four copies of standStill are flattened into one list of 16 commands, played in a
            // single run to raise the play count to 4.
            game.Run(new[] { "wait 1" }.Concat(Enumerable.Repeat(standStill, 4).SelectMany(c => c)).ToArray());
            var wins = (int)game.Save("DefaultKVS")["orderCount"];
            var o = game.Run(Session("first-place.txt").Append("click DoubleExpButton").ToArray());
            Assert.Contains("state: Success", o);
            Assert.Matches(@"game_result play_count=5 sec=\d+ kill=\d+ order=1", o);
            Assert.Contains("Rate: rate dialog shown", o);
            Assert.Contains("Ads: reward video double_exp watched", o);
            // The first place must raise orderCount by exactly one, even though DoubleExpButton is
            // clicked after the win.
            Assert.Equal(wins + 1, (int)game.Save("DefaultKVS")["orderCount"]);
        }
    }
}
