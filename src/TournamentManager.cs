/*
 * Runs a five-round tournament and saves its progress to a key-value store: the current round,
 * whether the run has ended, whether a round is in progress, and how many special rewards have
 * been claimed. Awake restores that state. Start hooks state-machine events, so reaching the title
 * screen may reset the tournament, and the success and loss screens advance or end it. StartBattle
 * must be called before a round, because Victory and Lose return early unless the
 * tournament-battle flag is set. SaveSetting writes every persisted field in one batch.
 */
using System;
using UnityEngine;
using UniRx;
using HyperCasual;
using HyperCasual.Storages;

public class TournamentManager : SingletonMonoBehaviour<TournamentManager>
{
    private static class Keys
    {
        public static string store = "tournament";
        public static string startTime = "starttime";
        public static string current = "currentround";
        public static string isFinished = "isfinished";
        public static string isBattling = "isbattling";
        public static string specialRewardIdx = "specialrewardidx";
        public static string isStillGetReward = "isstillgetreward";
    }

    #region // UnityFields
    //------------------------------------------[ UnityInspectorFileds ]
    [SerializeField]
    public SkinData[] SpecialRewards;
    #endregion
    public static readonly int RoundCount = 5;
    private KeyValueStore store;
    private DateTime StartTime;
    /// <summary>
    /// Refresh sets currentRound to 1, and that is what switches the tournament on.
    /// </summary>
    public bool enableTournament => currentRound > 0;
    public bool isFinished { get; private set; }
    public int currentRound { get; private set; }
    public DateTime FinishTime => StartTime + TimeSpan.FromMinutes(30);
    public bool isTournamentBattle { get; private set; }
    public event Action<int> OnGetSpecialReward;
    public int specialRewardClearedIndex { get; private set; }
    public int SpecialRewardCount => SpecialRewards.Length;
    public bool isExistSpecialReward => specialRewardClearedIndex < SpecialRewardCount;
    /// <summary>
    /// Winning round 5 makes Victory raise currentRound to 6, which is greater than RoundCount, so
    /// this becomes true.
    /// </summary>
    public bool isVictoryTournament => currentRound > RoundCount;
    public bool isStillGetReward { get; private set; }
    private bool isBattling = false;

    //-----------------------
    #region Unity Events
    private void Awake()
    {
        store = KeyValueStore.Get(Keys.store);

        StartTime = DateTime.FromBinary(store.Get<long>(Keys.startTime));
        currentRound = store.Get<int>(Keys.current);

        isFinished = store.Get<bool>(Keys.isFinished);
        isBattling = store.Get<bool>(Keys.isBattling);

        isStillGetReward = store.Get<bool>(Keys.isStillGetReward);
        specialRewardClearedIndex = store.Get<int>(Keys.specialRewardIdx);

        // A saved battling flag means the app stopped during a round. That round counts as lost:
        // the run is marked finished and the cleared flag is saved.
        if (isBattling)
        {
            isFinished = true;
            isBattling = false;
            SaveSetting();
        }
    }
    void Start()
    {
        StateManager.Title.OnStart.Subscribe(_ =>
        {
            CheckState();
        });

        // Entering the tournament UI or matchmaking clears the flag, so a later Success or
        // LosePlayer state from an ordinary match changes nothing here.
        StateManager.TournamentUI.OnStart.Subscribe(_ =>
        {
            isTournamentBattle = false;
        });

        StateManager.Matching.OnStart.Subscribe(_ =>
        {
            isTournamentBattle = false;
        });

        StateManager.Success.OnStart.Subscribe(_ =>
        {
            Victory();
        });

        StateManager.LosePlayer.OnStart.Subscribe(_ =>
        {
            Lose();
        });
    }

    #endregion
    private void CheckState()
    {
        // This compares calendar dates, not elapsed time. A run started at 23:50 and checked at
        // 00:10 the next day gives 1 day and refreshes.
        bool enableRefresh = (DateTime.Now.Date - StartTime.Date).TotalDays >= 1;

        if (enableRefresh)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Only the round and the finished and reward flags are reset. StartTime and
    /// specialRewardClearedIndex keep their values.
    /// </summary>
    public void Refresh()
    {
        isFinished = false;
        isStillGetReward = false;
        currentRound = 1;
        SaveSetting();
    }

    void InitTournament()
    {
        StartTime = DateTime.Now;
    }

    public void StartBattle()
    {
        isTournamentBattle = true;
        Debug.Log("tournament flag on now");
        // StartTime is stamped only when round 1 starts, so the daily refresh counts from the
        // first battle of the run.
        if (currentRound == 1) InitTournament();
        // The flag is saved so that Awake can treat a quit during this round as a loss.
        isBattling = true;
        SaveSetting();

        SnowballEventManager.SendEventStartTournament(currentRound);
    }

    private void Victory()
    {
        if (!isTournamentBattle) return;

        isBattling = false;
        SnowballEventManager.SendEventEndTournament(currentRound, true);
        // The end event reports the round that was just won, and only then does the round advance.
        currentRound += 1;
        if(isVictoryTournament) 
        {
            isFinished = true;
        }
        SaveSetting();
    }

    private void Lose()
    {
        if (!isTournamentBattle) return;

        SnowballEventManager.SendEventEndTournament(currentRound, false);
        isFinished = true;
        isBattling = false;
        SaveSetting();
    }

    /// <summary>
    /// Special rewards are claimed in order. With 3 SpecialRewards, the first three calls raise the
    /// index to 1, 2 and 3 and pass that value to OnGetSpecialReward. The fourth call grants 2000
    /// exp and moves to the roulette screen.
    /// </summary>
    public void GetReward()
    {
        isStillGetReward = true;

        if (specialRewardClearedIndex < SpecialRewardCount)
        {
            specialRewardClearedIndex += 1;
            OnGetSpecialReward?.Invoke(specialRewardClearedIndex);
        }
        else
        {
            ScoreManager.Instance.AddRewardExp(2000);
            StateManager.Instance.ShiftTo(StateManager.RouletteUI);
        }

        SaveSetting();
    }

    public void SaveSetting()
    {
        // Auto-save is switched off during these writes and back on after the explicit Save, so
        // all fields are stored together.
        store.AutoSave = false;

        store.Set(Keys.startTime, StartTime.ToBinary());
        store.Set(Keys.current, currentRound);

        store.Set(Keys.isFinished, isFinished);
        store.Set(Keys.isBattling, isBattling);

        store.Set(Keys.specialRewardIdx, specialRewardClearedIndex);
        store.Set(Keys.isStillGetReward, isStillGetReward);

        store.Save();
        store.AutoSave = true;
    }

    [ContextMenu("Reset")]
    public void Reset()
    {
        store = KeyValueStore.Get(Keys.store);
        store.RemoveAll();
    }
}
