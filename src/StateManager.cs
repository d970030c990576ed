/*
 * Runs one global screen-flow state machine. Each State owns subjects for entering, leaving and
 * per-frame ticks. The manager keeps a single static current state, forwards Update, FixedUpdate
 * and LateUpdate only to it, and moves only along edges registered in Awake. Start wires the
 * automatic moves: Init to Title after two frames, Lose to Result after a second, Back straight to
 * Title, and a possible rate dialog when leaving Success. Other code drives the flow with ShiftTo
 * and checks it with NowStateIs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using UnityEngine;

using UniRx;
using DG.Tweening;

using HyperCasual;

public class StateManager : SingletonMonoBehaviour<StateManager>
{
    /// <summary>
    /// 遷移状態のデータ構造
    /// </summary>
    public class State
    {
        /// <summary>
        /// この状態に遷移したタイミングで購読者に呼ばれるイベント
        /// </summary>
        private readonly Subject<Unit> StartSubject = new Subject<Unit>();

        /// <summary>
        /// この状態から遷移するタイミングで購読者に呼ばれるイベント
        /// </summary>
        private readonly Subject<Unit> EndSubject = new Subject<Unit>();

        /// <summary>
        /// Update()を反映するタイミングで購読者に呼ばれるイベント
        /// </summary>
        private readonly Subject<Unit> UpdateSubject = new Subject<Unit>();

        /// <summary>
        /// FixedUpdate()を反映するタイミングで購読者に呼ばれるイベント
        /// </summary>
        private readonly Subject<Unit> FixedUpdateSubject = new Subject<Unit>();

        /// <summary>
        /// LateUpdate()を反映するタイミングで購読者に呼ばれるイベント
        /// </summary>
        private readonly Subject<Unit> LateUpdateSubject = new Subject<Unit>();

        /// <summary>
        /// 遷移可能な状態のリスト
        /// </summary>
        HashSet<State> nextStates = new HashSet<State>();

        /// <summary>
        /// デバッグ用の状態名
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 次の遷移先の登録
        /// </summary>
        public static bool operator >(State current, State next)
        {
            // Registers next as a legal target of current. HashSet.Add returns false on a
            // duplicate, so this operator yields true only when the edge already existed. C#
            // requires > and < to be declared as a pair.
            return !current.nextStates.Add(next);
        }

        public static bool operator <(State next, State prev)
        {
            // Reverses the edge: Title < SkinUI registers SkinUI > Title, which lets SkinUI return
            // to Title.
            return prev > next;
        }

        public State(string name)
        {
            Name = name;
        }
        
        /// <summary>
        /// 遷移可能かどうか
        /// </summary>
        private bool CanShiftTo(State next)
        {
            return nextStates.Contains(next);
        }

        /// <summary>
        /// 指定した遷移先への状態遷移
        /// </summary>
        public void ShiftTo(State next)
        {
            // Moves that were not registered are ignored silently. For example, Title to Game does
            // nothing, because Title only reaches SkinUI, SettingUI, StatisticsUI, TournamentUI
            // and Matching.
            if (!CanShiftTo(next))
            {
                return;
            }

            // Ends the manager-wide current state rather than this instance. StateManager.ShiftTo
            // always calls this on current, so the two match.
            current.EndSubject.OnNext(Unit.Default);

            // current switches before OnStart fires. Start handlers therefore already see
            // NowStateIs(next) true and can shift again from inside, as Back does straight to
            // Title.
            current = next;

            next.StartSubject.OnNext(Unit.Default);
        }

        /// <summary>
        /// この状態に遷移したときのイベント
        /// </summary>
        public IObservable<Unit> OnStart
        {
            get { return StartSubject; }
        }

        /// <summary>
        /// この状態から遷移するときのイベント
        /// </summary>
        public IObservable<Unit> OnEnd
        {
            get { return EndSubject; }
        }

        /// <summary>
        /// Update
        /// </summary>
        public IObservable<Unit> OnUpdate
        {
            get { return UpdateSubject; }
        }

        /// <summary>
        /// FixedUpdate
        /// </summary>
        public IObservable<Unit> OnFixedUpdate
        {
            get { return FixedUpdateSubject; }
        }

        /// <summary>
        /// LateUpdate
        /// </summary>
        public IObservable<Unit> OnLateUpdate
        {
            get { return LateUpdateSubject; }
        }

        /// <summary>
        /// Updateイベントを実行。
        /// </summary>
        public void Update()
        {
            UpdateSubject.OnNext(Unit.Default);
        }

        /// <summary>
        /// FixedUpdateイベントを実行。
        /// </summary>
        public void FixedUdate()
        {
            FixedUpdateSubject.OnNext(Unit.Default);
        }

        /// <summary>
        /// LateUpdateイベントを実行。
        /// </summary>
        public void LateUpdate()
        {
            LateUpdateSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// The states are static, so their edges and subscriptions are shared by every manager instance
    /// and outlive any one of them.
    /// </summary>
    public static readonly State Init         = new State("Init");

    public static readonly State Title        = new State("Title");

    public static readonly State SkinUI       = new State("Skin");

    public static readonly State SettingUI    = new State("Setting");

    public static readonly State StatisticsUI = new State("Statistics");

    public static readonly State TournamentUI = new State("TournamentUI");

    public static readonly State Matching     = new State("Matching");

    public static readonly State CountDown    = new State("CountDown");

    public static readonly State Game         = new State("Game");

    public static readonly State LosePlayer   = new State("Lose");

    public static readonly State Success      = new State("Success");

    public static readonly State Result       = new State("Result");

    public static readonly State RouletteUI   = new State("Roulette");

    public static readonly State Back         = new State("Back");

    /// <summary>
    /// 現在の所属している状態
    /// </summary>
    private static State current;

    /// <summary>
    /// シーン読み込み直後の初期化
    /// </summary>
    private new void Awake()
    {
        /* 状態遷移の登録 */
        current = Init;

        // shift ends true if any edge was already registered. Because the states are static,
        // running Awake again in the same session finds every edge present.
        bool shift = false; 

        shift |= Init       > Title;
        shift |= Title      > SkinUI;
        shift |= Title      < SkinUI;
        shift |= Title      > SettingUI;
        shift |= Title      < SettingUI;
        shift |= Title      > StatisticsUI;
        shift |= Title      < StatisticsUI;
        shift |= Title      > TournamentUI;
        shift |= Title      < TournamentUI;
        shift |= Title      > Matching;
        shift |= TournamentUI      > Matching;
        shift |= Matching   > CountDown;
        shift |= CountDown  > Game;
        shift |= Game       > LosePlayer;
        shift |= Game       > Success;
        shift |= LosePlayer > Result;
        shift |= Success    > Result;
        shift |= Result     > RouletteUI;
        shift |= Result     > Back;
        shift |= RouletteUI > Back;
        shift |= Back       > Title;
        shift |= TournamentUI > RouletteUI;
    }

    /// <summary>
    /// シーンが開始されたときに呼ばれる
    /// </summary>
    private void Start()
    {
        // タイトル画面への状態遷移
        Observable.TimerFrame( 2, FrameCountType.Update )
            .Subscribe(
                _ =>
                {
                    // Waits two Update frames before leaving Init for Title.
                    ShiftTo(Title);
                }
            );

        // リザルト画面への状態遷移
        LosePlayer.OnStart.Delay(TimeSpan.FromSeconds(1)).Subscribe(
            _ =>
            {
                // If the state moved on during the one-second delay, this is ignored unless the
                // current state permits Result.
                ShiftTo(Result);
            }
        );

        // Back状態になったらタイトルへ
        Back.OnStart.Subscribe(
            _ =>
            {
                // Back is a pass-through state that immediately hands over to Title.
                ShiftTo(Title);
            }
        );

        //ゲームから戻ってきたら1位の時は評価依頼ダイアログを表示できるようにする
        Success.OnEnd.Subscribe(
            _ =>
            {
                // Runs on leaving Success, that is, on entering Result. With the default threshold
                // of 5, a first-place finish on play 5 or later shows the dialog.
                if (ScoreManager.Instance.playerOrder == 1 && ScoreManager.Instance.PlayCount >= SettingManager.Instance.PlayCountForFistRating)
                {
                    HyperCasual.SettingsObject<HyperCasual.Store.Rate.RateManager>.Instance.ShowRateDialog();
                }
            }
        );
    }
    // Update is called once per frame
    void Update()
    {
        // Only the current state's subscribers receive per-frame ticks.
        current.Update();
    }

    void FixedUpdate()
    {
        current.FixedUdate();
    }

    void LateUpdate()
    {
        current.LateUpdate();
    }

    /// <summary>
    /// After sec seconds this shifts to Title, which takes effect only if the current state permits
    /// Title.
    /// </summary>
    IEnumerator Timer(float sec)
    {
        yield return new WaitForSeconds(sec);
        ShiftTo(Title);
    }

    /// <summary>
    /// 現在の状態から指定状態へと遷移。
    /// </summary>
    public void ShiftTo(State next)
    {
        current.ShiftTo(next);
    }

    /// <summary>
    /// 指定の状態にいるかどうかを判定。
    /// </summary>
    public bool NowStateIs(State dest)
    {
        // Compares references, so only the same static State instance matches.
        return  current == dest;
    }
}
