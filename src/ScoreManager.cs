/*
 * Tracks the player's per-match and lifetime statistics, experience and rank, loading them from
 * the "DefaultKVS" key-value store in Awake and writing them back in SaveScore. Start wires the
 * handlers: game-state hooks reset, time and finish each match, while player and rule-controller
 * events feed kills, distances and the finishing order. On the result state the match exp comes
 * from CalcExp, goes through AddExp, which advances the rank, and is saved. Rank is derived from
 * cumulative exp thresholds built in Awake, so those must exist before any rank lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HyperCasual.Storages;
using HyperCasual;
using HyperCasual.StageSystem;

using UniRx;


public class ScoreManager : SingletonMonoBehaviour<ScoreManager>
{
    [SerializeField]
    private BallHolderController player;

    /// <summary>
    /// Indexed directly by finishing order, so first place reads index 1. Any order from 9 up,
    /// including the unset int.MaxValue, falls back to 1 in ExpByOrder.
    /// </summary>
    private static readonly int[] expByOrder = new int[] { 100, 100, 50, 30, 20, 15, 10, 5, 3 };

    /// <summary>
    /// Per-rank exp steps. Awake turns them into running totals, so rank r is left once total exp
    /// reaches the sum of entries 0 through r.
    /// </summary>
    private static readonly int[] requireExp = new int[]
    {
        10,
        15, 20, 25, 30, 
        150,
        200, 250, 300, 350, 400, 
        500,
        600, 700, 800, 600, 1100, 
        1200,
        1300, 1400, 1000, 1200, 1400, 
        1600,
        1800, 2000, 2300, 2600, 2900, 
        3200,
        2000, 2500, 3000, 3500, 4000, 
    };
    /// <summary>
    /// Exp step used for ranks beyond the table, scaled in GetTotalRequreExp by
    /// RankIcons.MythicRankFromRank.
    /// </summary>
    private static readonly int requireExpForMythic = 4000;

    private float GameStartTime;

    /// <summary>
    /// Life count captured at game start. On success, its difference from the current count is
    /// passed to the stage score.
    /// </summary>
    private int LifeSaverCount;

    public event Action<BallHolderController> OnAddPlayerName;


    private ReactiveProperty<int> RPkillPerOneGame = new ReactiveProperty<int>();
    private ReactiveProperty<int> RPTotalKillCount = new ReactiveProperty<int>();
    private ReactiveProperty<float> RPMaxSnowballSizeRate = new ReactiveProperty<float>();
    private ReactiveProperty<int> RPExp = new ReactiveProperty<int>();
    private ReactiveProperty<int> RPRank = new ReactiveProperty<int>();
    private ReactiveProperty<int> RPTopCount = new ReactiveProperty<int>();
    private ReactiveProperty<float> RPTotalRunLength = new ReactiveProperty<float>();
    private ReactiveProperty<float> RPMaxBlowDistance = new ReactiveProperty<float>();
    private ReactiveProperty<float> RPTotalBlowDistance = new ReactiveProperty<float>();

    /// <summary>
    /// Running sums of requireExp, such as 10, 25, 45, 70, 100, 250 and so on; filled in Awake.
    /// </summary>
    private static int[] totalRequireExp;
    public static readonly string[] RankNames = new string[] { "bronze", "silver", "gold", "diamond", "expert", "master", "legend", "mythic" };

    public int Exp { get { return RPExp.Value; } }
    public int Rank { get { return RPRank.Value; } }
    /// <summary>
    /// Rank captured on entering the result state, before that match's exp is added, so callers can
    /// compare it for a rank change.
    /// </summary>
    public int prevRank { get; private set; }
    public int KillPerOneGame { get { return RPkillPerOneGame.Value; } }
    public float MaxSnowballSizeRate { get { return RPMaxSnowballSizeRate.Value; } }
    public int playerOrder { get; private set; }
    public int BestOrder { get; private set; }
    public int TopCount { get { return RPTopCount.Value; } }
    public int TotalKillCount { get { return RPTotalKillCount.Value; } }
    /// <summary>
    /// Play count and best kills come from stage 0 of the stage score manager, falling back to 0
    /// when there is no score set.
    /// </summary>
    public int PlayCount { get { return stageScoreManager.GetScoreSet(0)?.playCount ?? 0; } }
    public long MaxKillPer1Game => stageScoreManager.GetScoreSet(0)?.bestScore ?? 0;
    public int currentExp { get; private set; }
    public float TotalRunLength { get { return RPTotalRunLength.Value; } }
    public float MaxBlowDistance { get { return RPMaxBlowDistance.Value; } }
    public float TotalBlowDistance { get { return RPTotalBlowDistance.Value; } }
    public float currentPlayTime
    {
        get { return Time.unscaledTime - GameStartTime; }
    }
    public float VictoryRate { get; private set; }
    public IObservable<int> OnUpdateKillPerOneGame => RPkillPerOneGame;
    public IObservable<int> OnUpdateTotalKill => RPTotalKillCount;
    public IObservable<float> OnUpdateMaxSnowballSizeRate => RPMaxSnowballSizeRate;
    public IObservable<int> OnUpdateExp => RPExp;
    public IObservable<int> OnUpdateRank => RPRank;
    public IObservable<int> OnUpdateTopCount => RPTopCount;
    public IObservable<float> OnUpdateRunLength => RPTotalRunLength;
    public IObservable<float> OnUpdateMaxBlowDistance => RPMaxBlowDistance;
    public IObservable<float> OnUpdateTotalBlowDistance => RPTotalBlowDistance;


    /// <summary>
    /// Players in the order they were eliminated or won, without duplicates; cleared when a
    /// countdown starts.
    /// </summary>
    List<BallHolderController> ranking = new List<BallHolderController>();
    public IEnumerable<BallHolderController> OrderOfName => ranking;




    private static class Keys
    {
        public static string exp = "Exp";
        public static string rank = "Rank";
        public static string bestOrder = "BestOrder";
        public static string topCount = "orderCount";
        public static string totalKill = "totalKillCount";
        public static string ballSizeRate = "ballSizeRate";
        public static string runLength = "runlength";
        public static string maxBlowDistance = "maxblowdistance";
        public static string totalBlowDistance = "totalblowdistance";
        public static string victoryRate = "victoryrate";
    }

    private KeyValueStore store;
    private StageScoreManager stageScoreManager;
    private Vector3 prevPlayerPos;



    void Awake()
    {
        // BestOrder defaults to 10 and VictoryRate to 0.5 when nothing is stored. Rank is not read
        // back but recomputed from Exp at the end of Awake.
        store = KeyValueStore.Get("DefaultKVS");
        RPExp.Value = store.GetInt(Keys.exp, 0);
        BestOrder = store.GetInt(Keys.bestOrder, 10);
        RPTopCount.Value = store.GetInt(Keys.topCount, 0);
        RPTotalKillCount.Value = store.GetInt(Keys.totalKill, 0);
        RPMaxSnowballSizeRate.Value = store.GetFloat(Keys.ballSizeRate, 0);
        RPTotalRunLength.Value = store.GetFloat(Keys.runLength, 0);
        RPMaxBlowDistance.Value = store.GetFloat(Keys.maxBlowDistance, 0);
        RPTotalBlowDistance.Value = store.GetFloat(Keys.totalBlowDistance, 0);
        VictoryRate = store.GetFloat(Keys.victoryRate, 0.5f);

        stageScoreManager = StageScoreManager.Default;


        // Must run before GetRankFromExp below, which reads these totals.
        totalRequireExp = new int[requireExp.Length];
        int sum = 0;
        for (int i = 0; i < requireExp.Length; i++)
        {
            sum += requireExp[i];
            totalRequireExp[i] = sum;
        }

        RPRank.Value = GetRankFromExp(Exp);

    }

    void Start()
    {
        // Countdown start clears the per-match stats before Game start records the start time and
        // the life count.
        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            ResetScoreOnStartGame();
        });
        StateManager.Game.OnStart.Subscribe(_ =>
        {
            stageScoreManager.StartStage(0);
            GameStartTime = Time.unscaledTime;
            LifeSaverCount = player.LifeCount;
        });
        StateManager.Game.OnUpdate.Subscribe(_ =>
        {
            UpdateScore();
        });
        StateManager.LosePlayer.OnStart.Subscribe(_ =>
        {
            stageScoreManager.Fail(0);
            UpdateVictoryRate(false);
        });
        StateManager.Success.OnStart.Subscribe(_ =>
        {
            stageScoreManager.Success(0, KillPerOneGame, LifeSaverCount - player.LifeCount);
            // A win sets the order to 1 regardless of the ranking list.
            playerOrder = 1;
            UpdateVictoryRate(true);
        });
        StateManager.Result.OnStart.Subscribe(_ =>
        {
            prevRank = Rank;

            currentExp = CalcExp(KillPerOneGame, playerOrder);
            AddExp(currentExp);

            // Counted here, once a match; later exp grants on the result screen do not count it.
            if (playerOrder == 1)
            {
                RPTopCount.Value += 1;
            }

            SaveScore();


            // Play time is truncated to whole seconds for the analytics events.
            var playtime = (int)(Time.unscaledTime - GameStartTime);
            var playCount = PlayCount;
            SnowballEventManager.SendEventGameResult(playCount, playtime, KillPerOneGame, playerOrder);
            SnowballEventManager.SendEventPlayerStatus(playCount, Exp, Rank, VictoryRate);
        });
        StateManager.Back.OnStart.Subscribe(_ =>
        {
            SaveScore();
        });


        GameRuleController.Instance.OnDeadPlayer += (deadPlayer) =>
        {
            if (deadPlayer == player)
            {
                // Computed before the dead player is added: with 10 players and 3 already ranked,
                // the player finishes 7th.
                playerOrder = GameRuleController.Instance.PlayerNum - ranking.Count;
            }
            AddPlayerToOrder(deadPlayer);
        };
        GameRuleController.Instance.OnWonPlayer += (winner) =>
        {
            AddPlayerToOrder(winner);
        };

        player.OnKillPlayer += (_, __) =>
        {
            RPkillPerOneGame.Value += 1;
            RPTotalKillCount.Value += 1;
        };

        player.OnRun += (float distance) =>
        {
            RPTotalRunLength.Value += distance;
        };
        player.OnBlowingOtherPlayer += (distance, diff, enemy) =>
        {

            // Only the farthest single blow is kept, while positive diffs add to the running
            // total.
            if (distance > MaxBlowDistance)
            {
                RPMaxBlowDistance.Value = distance;
            }
            if (diff > 0)
            {
                RPTotalBlowDistance.Value += diff;
            }
        };
    }



    public void AddPlayerToOrder(BallHolderController player)
    {
        // Repeated death or win reports for one player are ignored, so each player enters the
        // ranking and raises OnAddPlayerName once.
        if (ranking.Contains(player))
        {
            return;
        }
        ranking.Add(player);
        OnAddPlayerName?.Invoke(player);
    }


    public int AddExtExp(float mul)
    {
        // The multiplier counts the base grant already given, so 2.5 yields 1.5 × currentExp
        // extra. Anything below 2 returns 0 without adding or saving.
        mul--;
        if (mul < 1)
        {
            return 0;
        }
        var exp = (int)(currentExp * mul);
        AddExp(exp);
        SaveScore();
        return exp;
    }
    public int AddRewardExp(int exp)
    {
        AddExp(exp);
        SaveScore();
        return exp;
    }

    void UpdateVictoryRate(bool isVictory)
    {
        float value = isVictory ? 1 : 0;

        // Moving average weighted by 1 / min(PlayCount, dilution count). With 4 plays and a larger
        // dilution count, alpha is 0.25, so a rate of 0.5 becomes 0.625 after a win.
        var dilutionCount = Mathf.Min(PlayCount, SettingManager.Instance.VictoryRateDilutionCount);
        var alpha = 1f / dilutionCount;
        VictoryRate = VictoryRate * (1 - alpha) + value * alpha;
    }

    public static int ExpByOrder(int order)
    {
        return order < expByOrder.Length ? expByOrder[order] : 1;
    }









    public int GetRankFromExp(int exp)
    {
        // Returns the first rank whose cumulative threshold exceeds exp. For exp 30, thresholds 10
        // and 25 are passed and 45 stops the loop, giving rank 2.
        var rank = 0;
        for (; ; rank++)
        {
            //引退までの経験値
            var total = GetTotalRequreExp(rank);
            if (total > exp)
            {
                return rank;
            }
        }
    }

    void ResetScoreOnStartGame()
    {
        RPkillPerOneGame.Value = 0;
        RPMaxSnowballSizeRate.Value = 0;
        ranking.Clear();
        // int.MaxValue stands for an order not yet set by a death or win; ExpByOrder maps it to 1.
        playerOrder = int.MaxValue;
    }
    void UpdateScore()
    {
        //最大大きさレートを更新
        var size = player.heldBall?.Size;
        // Ball size relative to the player's vertical scale; having no held ball counts as 0.
        var rate = (size ?? 0) / player.transform.localScale.y;
        if (rate > RPMaxSnowballSizeRate.Value)
        {
            RPMaxSnowballSizeRate.Value = rate;
        }
    }
    public static int CalcExp(int killCount, int order)
    {
        // Base 10, plus 10 per kill, plus the order bonus. Three kills in 2nd place give 10 + 30 +
        // 50 = 90, which VIP doubles to 180.
        int exp = 10;

        exp += killCount * 10;


        exp += ExpByOrder(order);

        if (SingletonMonoBehaviour<VipManager>.Instance.enableVIP)
        {
            exp = (int)(exp * 2f);
        }

        return exp;
    }

    public int GetTotalRequreExp(int rank)
    {
        // Ranks that RankIcons treats as mythic extend past the table: the last total plus
        // requireExpForMythic times its mythic rank value. Other ranks index the totals directly.
        if (RankIcons.Instance.IsMythic(rank))
        {
            return totalRequireExp[totalRequireExp.Length - 1] + requireExpForMythic *RankIcons.Instance.MythicRankFromRank(rank);
        }
            return totalRequireExp[rank];
    }

    void AddExp(int exp)
    {
        Debug.Log($"add exp : {Exp} -({exp})> {Exp + exp}");
        RPExp.Value += exp;
        // Rank climbs from the current one, so one large grant can pass several thresholds in one
        // call.
        var rank = Rank;
        while (Exp >= GetTotalRequreExp(rank))
        {
            rank++;
        }
        RPRank.Value = rank;
    }





    /// <summary>
    /// Cumulative values are overwritten on each save. Best order is written only when lower, and
    /// size rate and blow distance only when above the stored value.
    /// </summary>
    void SaveScore()
    {
        store.Set(Keys.exp, Exp);
        store.Set(Keys.rank, Rank);
        store.Set(Keys.topCount, TopCount);
        store.Set(Keys.totalKill, TotalKillCount);
        store.Set(Keys.runLength, TotalRunLength);
        store.Set(Keys.victoryRate, VictoryRate);
        store.Set(Keys.totalBlowDistance, TotalBlowDistance);
        if (BestOrder > playerOrder)
        {
            BestOrder = playerOrder;
            store.Set(Keys.bestOrder, playerOrder);
        }
        if (MaxSnowballSizeRate > store.GetFloat(Keys.ballSizeRate, 0))
        {
            store.Set(Keys.ballSizeRate, MaxSnowballSizeRate);
        }
        if (MaxBlowDistance > store.GetFloat(Keys.maxBlowDistance, 0))
        {
            store.Set(Keys.maxBlowDistance, MaxBlowDistance);
        }
    }
    [ContextMenu("DeleteData")]
    public void DeleteData()
    {
        // Clears the default store, stage 0 data and the metadata store; the in-memory values stay
        // until they are loaded again.
        KeyValueStore.Get("DefaultKVS").RemoveAll();
        StageScoreManager.Default.DeleteStageData(0);
        KeyValueStore.Get("Normal.MetaData").RemoveAll();

    }
}
