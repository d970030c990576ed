/*
 * Checks game rules in two ways. Pure helpers and private static methods are called directly, some
 * through reflection. Other rules are tested by running a new Game: its save entries are preset as
 * JSON, a scripted list of commands is played, and the text it prints is searched. Every helper
 * and test builds its own Game, so presets and saves never carry over between cases. The shift
 * test writes StateManager's static current state directly before it shifts.
 */
using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Tests
{
    // The rules the jobs rest on: pure ones in-process, the rest through the start with save files
    // as an earlier play would have left them.
    public class RuleTests
    {
        /// <summary>
        /// Opens the statistics screen and returns the line after "Key: Rank". If that key is
        /// missing, IndexOf gives -1 and the first output line is returned instead.
        /// </summary>
        static string Rank(int exp)
        {
            var game = new Game();
            game.Preset("DefaultKVS", $"{{\"Exp\": {exp}}}");
            var o = Game.Lines(game.Run("wait 1", "click OpenStatisticsButton", "wait 1", "screen"));
            return o[Array.IndexOf(o, "Key: Rank") + 1];
        }

        [Fact]
        public void RankFollowsTheExpTableIntoMythic()
        {
            // Exp 9 and 10 sit on either side of the first rank boundary.
            Assert.Equal("Value: Bronze 1", Rank(9));
            Assert.Equal("Value: Bronze 2", Rank(10));
            Assert.Equal("Value: Legend 5", Rank(44949));
            // Past the table's end every 4000 exp is one mythic rank; rank 35 ("Mythic 0") is skipped.
            Assert.Equal("Value: Mythic 1", Rank(44950));
            // Mythic 1 starts at 44950, and three more steps of 4000 reach Mythic 4 at 56950. The
            // extra 1 checks a value inside that rank.
            Assert.Equal("Value: Mythic 4", Rank(44950 + 3 * 4000 + 1));
        }

        [Fact]
        public void VictoryRateIsDilutedByThePlayCount()
        {
            var game = new Game();
            game.Preset("DefaultKVS", "{\"victoryrate\": 0.5}");
            game.Preset("StageScore", "{\"stage0\": {\"playCount\": 3, \"bestScore\": 0, \"clearCount\": 0, \"failCount\": 3}}");
            // With no input, the stage runs out within 70 time units and ends as a loss.
            var o = game.Run("wait 1", "click StartButton", "wait 70");
            Assert.Contains("state: Lose", o);
            // The fourth play, a loss: 0.5 * (1 - 1/4).
            Assert.Equal(0.375, (double)game.Save("DefaultKVS")["victoryrate"], 3);
            // The preset count of 3 becomes 4, the divisor used in the expected rate.
            Assert.Equal(4, (int)game.Save("StageScore")["stage0"]["playCount"]);
        }

        [Fact]
        public void UnregisteredShiftsAreIgnored()
        {
            var a = new StateManager.State("a");
            var b = new StateManager.State("b");
            var c = new StateManager.State("c");
            // The same comparison is expected to be false and then true, so the operator has a
            // side effect. Only a to b is declared this way; a to c never is.
            Assert.False(a > b);
            Assert.True(a > b);
            var current = typeof(StateManager).GetField("current", BindingFlags.NonPublic | BindingFlags.Static);
            // Starts the machine in state a by writing the private static field directly.
            current.SetValue(null, a);
            string started = null;
            UniRx.ObservableExtensions.Subscribe(c.OnStart, _ => started = "c");
            UniRx.ObservableExtensions.Subscribe(b.OnStart, _ => started = "b");
            a.ShiftTo(c);
            Assert.Same(a, current.GetValue(null));
            Assert.Null(started);
            a.ShiftTo(b);
            Assert.Same(b, current.GetValue(null));
            Assert.Equal("b", started);
        }

        /// <summary>
        /// Calls the private selection method through reflection and unboxes the index it returns.
        /// </summary>
        static int Select(bool[] broken, int[][] connections) => (int)typeof(Field)
            .GetMethod("selectRandomIndex", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { broken, connections });

        [Fact]
        public void FieldBreaksOnlyWhatLeavesTheRestConnected()
        {
            // A line of parts 0-1-2-3: breaking 1 or 2 would split it.
            var line = new[] { new[] { 1 }, new[] { 0, 2 }, new[] { 1, 3 }, new[] { 2 } };
            for (int seed = 0; seed < 20; seed++)
            {
                // Each seed changes the random pick, but every pick must still be an end of the
                // line.
                UnityEngine.Random.InitState(seed);
                Assert.Contains(Select(new bool[4], line), new[] { 0, 3 });
            }
            // With 0 broken, 1-2-3 remains. Breaking 1 leaves 2-3 and breaking 3 leaves 1-2, but
            // breaking 2 would split the rest.
            Assert.Contains(Select(new[] { true, false, false, false }, line), new[] { 1, 3 });
            // Nothing left to break: the slot is skipped.
            Assert.Equal(-1, Select(new[] { true, true, true, true }, line));
        }

        [Fact]
        public void PlacesAreWrittenAsOrdinals()
        {
            // The teens 11, 12 and 13, and also 111, take "th" whatever their last digit is.
            Assert.Equal(new[] { "1st", "2nd", "3rd", "4th", "10th", "11th", "12th", "13th", "21st", "22nd", "23rd", "111th" },
                new[] { 1, 2, 3, 4, 10, 11, 12, 13, 21, 22, 23, 111 }.Select(ResultUI.NumToOrderText));
        }

        static string Tournament(string json, params string[] commands)
        {
            var game = new Game();
            game.Preset("tournament", json);
            return game.Run(new[] { "wait 1", "click TournamentButton", "wait 1", "screen" }.Concat(commands).ToArray());
        }

        /// <summary>
        /// Builds the stored tournament save, writing the start time in DateTime.ToBinary form.
        /// </summary>
        static string Stored(DateTime start, int round, bool finished, bool battling, int special) =>
            $"{{\"starttime\": {start.ToBinary()}, \"currentround\": {round}, \"isfinished\": {(finished ? "true" : "false")}, " +
            $"\"isbattling\": {(battling ? "true" : "false")}, \"specialrewardidx\": {special}, \"isstillgetreward\": false}}";

        [Fact]
        public void TournamentCountsACutOffBattleAsLostAndRefreshesDaily()
        {
            // A same-day save still marked as battling in round 3 is read as a lost round.
            var cut = Tournament(Stored(DateTime.Now, 3, false, true, 0));
            Assert.Contains("RoundText: Round 3/5", cut);
            Assert.Contains("StatusText: Knocked out. Try again tomorrow!", cut);
            Assert.DoesNotContain("[PlayButton]", cut);

            // A finished save from the day before is reset to round 1 and can be played again.
            var nextDay = Tournament(Stored(DateTime.Now.AddDays(-1), 3, true, false, 0));
            Assert.Contains("RoundText: Round 1/5", nextDay);
            Assert.Contains("[PlayButton]", nextDay);
        }

        [Fact]
        public void TournamentRewardsComeInOrder()
        {
            // Round 6 means all five rounds are done. Reward index 0 grants an achievement instead
            // of opening the roulette.
            var first = Tournament(Stored(DateTime.Now, 6, true, false, 0), "click RewardButton", "wait 1");
            Assert.Contains("Achievement: tournament1_santa achieved", first);
            Assert.DoesNotContain("state: Roulette", first);

            var later = Tournament(Stored(DateTime.Now, 6, true, false, 1), "click RewardButton", "wait 1");
            Assert.Contains("-(2000)>", later);
            Assert.Contains("state: Roulette", later);
        }

        [Fact]
        public void RouletteCancelShowsAnInterstitialUnlessARewardAdWasJustWatched()
        {
            // Plays one stage through to its result.
            string[] result = { "wait 1", "click StartButton", "wait 70" };
            var plain = new Game().Run(result.Concat(new[] { "click RouletteButton", "click Roulette.CancelButton", "wait 1", "state" }).ToArray());
            Assert.Contains("Ads: interstitial ad_of_cancel_reward_roulette shown", plain);
            Assert.EndsWith("Title", plain.TrimEnd());

            // The ad watched skips the next cancel's interstitial only.
            string[] cancel = { "click RouletteButton", "click Roulette.CancelButton", "wait 1", "state" };
            // After a reward ad, the first cancel is made. The tail of the result script then
            // starts another stage, and a second cancel follows.
            var rewarded = new Game().Run(result.Concat(new[] { "click DoubleExpButton" }).Concat(cancel).Concat(result.Skip(1)).Concat(cancel).ToArray());
            // The last "Matching" state splits the output into the first play and the second.
            var next = rewarded.LastIndexOf("state: Matching");
            Assert.DoesNotContain("ad_of_cancel_reward_roulette", rewarded.Substring(0, next));
            Assert.Contains("Ads: interstitial ad_of_cancel_reward_roulette shown", rewarded.Substring(next));
            Assert.EndsWith("Title", rewarded.TrimEnd());
        }
    }
}
