/*
 * Holds the player's device settings and the remotely tunable gameplay switches, and applies
 * setting changes the moment they happen. Awake restores the vibration and battery-saver flags
 * from a persistent key-value store and the language from the localizer. It then subscribes
 * handlers to the three reactive properties, so each later change applies itself, saves and marks
 * isExistChanges. The remote-config fields keep their inline defaults until this scene's values
 * are registered and fetched at the end of Awake. Game code reads them through the getter
 * properties near the end.
 */
using UnityEngine;

using UniRx;


using HyperCasual;
using HyperCasual.RemoteConfig;
using DG.Tweening;
using System;
using Firebase.InstanceId;
using System.Threading.Tasks;

using HyperCasual.Storages;
using HyperCasual.Analytics;
using HyperCasual.Vibration;



/// <summary>
/// 各種ユーザー設定のManagerクラス
/// </summary>
[RemoteConfigurable]
public class SettingManager : SingletonMonoBehaviour<SettingManager>
{
    /// <summary> プロパティ値 </summary>
    private static class Keys
    {
        /// <summary>
        /// Store keys for the two persisted flags. Awake reads them and the subscribers write them
        /// under the same names, so renaming one orphans values already saved on devices.
        /// </summary>
        public static string vibration = "vibration" ;
        public static string batterySaver = "batterysaver" ;
    }

    /// <summary>
    /// Game中に雪玉の跳ね返りを有効にするか
    /// </summary>
    [RemoteConfigValue("enable_snowball_bounce")]
    public bool enableSnowballBounce = false ;

    /// <summary>
    /// フィールドの破壊を有効にするか
    /// </summary>
    [RemoteConfigValue("enable_break_field")]
    public bool enableBreakField = true ;

    /// <summary>
    /// ライフセーバーボタンで人生+を有効にするか
    /// </summary>
    [RemoteConfigValue("enable_prev_life_saver_reward")]
    private bool enablePrevLifeSaverReward = true ;

    /// <summary>
    /// プレイヤーの識別名(一人称)を収集するか
    /// </summary>
    [RemoteConfigValue("enable_collect_name")]
    private bool enableCollectName = true;

    [RemoteConfigValue("enable_matching_ui")]
    private bool enableMatchingUI = false;

    /// <summary>
    /// ゲーム終了時のキルカム演出を有効にするか
    /// </summary>
    [RemoteConfigValue("enable_kill_camera_result")]
    private bool enableKillCameraResult = true ;

    /// <summary>
    /// RemoteConfigでリザルトシーンに戻ってから、インタースティシャルを再生するまでの秒数
    /// </summary>
    [RemoteConfigValue("intersticial_sec")]
    private int intersticialSec = 30 ;

    /// <summary>
    /// この回数以上プレイしたら評価依頼ダイアログを出す
    /// </summary>
    [RemoteConfigValue("play_count_for_first_rate_dialog")]
    private int playCountForFistRating = 5;

    /// <summary>
    /// クロスプラットフォーム機能を有効にするか
    /// </summary>
    [RemoteConfigValue("enable_cross_platform")]
    private bool enableCrossPlatform = false;

    /// <summary>
    /// VIPルートを有効にするか
    /// </summary>
    [SerializeField]
    private bool enableVipRoute = false;



    /// <summary>
    /// ゲーム途中でナンパできるかどうか
    /// </summary>
    [RemoteConfigValue("enable_ingame_praise")]
    private bool enableInGamePraise = false ;

    [RemoteConfigValue("enable_sontaku_ai")]
    private bool enableSontakuAI = true;

    [RemoteConfigValue("victory_rate_dilution_count")]
    private int victoryRateDilutionCount = 6;

    [RemoteConfigValue("enable_individual_difficulty")]
    private bool enableIndividualDifficulty = true;

    /// <summary>
    /// Tuning numbers read through the matching getters below. The values written here apply only
    /// until a remote-config fetch replaces them.
    /// </summary>
    [RemoteConfigValue("enemys_move_sensitivity_when_player_lose")]
    private float enemysMoveSensitivityWhenPlayerLose = 0.09f;

    [RemoteConfigValue("enemys_move_sensitivity_when_player_win")]
    private float enemysMoveSensitivityWhenPlayerWin = 0.13f;

    [RemoteConfigValue("players_blow_power_when_player_lose")]
    private float playersBlowPowerRateWhenPlayerLose = 0.8f;

    [RemoteConfigValue("players_blow_power_when_player_win")]
    private float playersBlowPowerRateWhenPlayerWin = 1.2f;

    [RemoteConfigValue("enemys_blow_power_when_player_lose")]
    private float enemysBlowPowerRateWhenPlayerLose = 1.2f;

    [RemoteConfigValue("enemys_blow_power_when_player_win")]
    private float enemysBlowPowerRateWhenPlayerWin = 0.8f;

    [RemoteConfigValue("attack_player_ai_magnification")]
    private float attackPlayerAiMagnification = 1.5f;

    /// <summary>
    /// オプション値が変わっているかどうか
    /// </summary>
    public bool isExistChanges { get; set; }

    /// <summary>
    /// 設定の読み込みと購読の登録
    /// </summary>
    private new void Awake()
    {
        // Lets the Android back button quit the application.
        Input.backButtonLeavesApp = true;

        //初期化時点でキャッシュされている 設定 を取得する
        store = KeyValueStore.Get( "SnowballSetting" );

        //キャッシュされた設定値から設定を再現する
        RPEnableVibration.Value = !store.HasKey(Keys.vibration) || store.GetBool(Keys.vibration, false);
        // A missing key means the flag was never saved, so vibration defaults to on (previous
        // line) and battery saver to off. A stored key always decides the value.
        RPEnableBatterySaver.Value = store.HasKey(Keys.batterySaver) && store.GetBool(Keys.batterySaver, false);

        //言語設定を反映
        RPLanguageSetting.Value = (int) LangLocalizer.GetLang();

        //端末の初期画面の値(バッテリー消費を抑える機能を試験的に導入)
        defWidth  = Screen.width;
        // The starting resolution is captured once, before any subscriber runs. Battery saver
        // halves the resolution, and turning it off must restore these values rather than the
        // halved ones.
        defHeight = Screen.height;

        // A UniRx ReactiveProperty pushes its current value to each new subscriber, so this
        // handler runs once right away with the restored value. Because isInInit is still true,
        // the vibration manager is updated and the value re-saved, but no buzz fires. Later
        // switches to true vibrate once as feedback.
        RPEnableVibration.Subscribe(
            state =>
            {
                VibrationManager.Instance.SetEnable(state);

                //変更をキャッシュする
                store.Set(Keys.vibration, state);
                store.Save();

                //起動時には振動しない
                if (!isInInit)
                {
                    if (state)
                    {
                        VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.UnityVibrate);
                    }
                }
            }
        );

        // This also runs immediately on subscribe, so the restored saver state reaches frame rate,
        // resolution and objects at startup. On a 1080×1920 screen, enabling gives 30 fps at
        // 540×960 (integer halves) and disabling returns to 60 fps at 1080×1920. The two object
        // lists are always left in opposite active states.
        RPEnableBatterySaver.Subscribe(
            enabled =>
            {
                if (enabled)
                {
                    Application.targetFrameRate = 30;
                    Screen.SetResolution(defWidth / 2, defHeight / 2, true);

                    foreach (var obj in offWhenBatterySaverON)
                    {
                        obj.SetActive(false);
                    }

                    foreach (var obj in offWhenBatterySaverOFF)
                    {
                        obj.SetActive(true);
                    }
                }
                else
                {
                    Application.targetFrameRate = 60;
                    Screen.SetResolution(defWidth, defHeight, true);

                    foreach (var obj in offWhenBatterySaverON)
                    {
                        obj.SetActive(true);
                    }
                    foreach (var obj in offWhenBatterySaverOFF)
                    {
                        obj.SetActive(false);
                    }
                }

                store.Set(Keys.batterySaver, enabled);
                store.Save();

                // This handler and the language handler both flag that options changed. Their
                // subscribe-time runs set the flag too, which is why Awake clears it after
                // subscribing.
                isExistChanges = true;
            }            
        );

        RPLanguageSetting.Subscribe(
            idx =>
            {
                //言語設定を変更
                LangLocalizer.SetLangByUser((SystemLanguage)idx);

                //前だけでも保存しておく
                PlayerPrefs.Save();

                isExistChanges = true;
            }
        );

        //初期化完了
        isExistChanges = false;
        // Cleared only after all three subscriptions, so their subscribe-time runs count as
        // initialisation. isExistChanges is reset from the true those runs left, and vibration
        // feedback takes effect only from here on.
        isInInit = false;

        //リモートコンフィグから設定を取得する。
        RemoteConfigManager.Instance.RegisterRemoteConfigValuesInCurrentScene();
        // Registers this scene's remote-config values, then starts the fetch without waiting. The
        // continuation only sets isFetchedRemoteConfigFirst and logs, so until values arrive the
        // fields keep their inline defaults.
        RemoteConfigManager.Instance.FetchAsyncAndActivateFetched(null).ContinueWith(
            _ =>
            {
                isFetchedRemoteConfigFirst = true;
                Debug.Log("RemoteConfig completed loading : life++button = " + enablePrevLifeSaverReward);
            }
        );
    }

    /// <summary>
    /// FireBaseのインスタンスIDトークンのログを吐き出す
    /// </summary>
    public static void LogFirebaseInstanceID()
    {
        // Fire-and-forget: the token is logged only when the request finished without being
        // cancelled or faulted. Failures are dropped silently.
        FirebaseInstanceId.DefaultInstance.GetTokenAsync().ContinueWith(
            (Task<string> task) =>
            {
                if (task.IsCanceled || task.IsFaulted || !task.IsCompleted)
                {
                    //nop
                }
                else
                {
                    Debug.Log($"Instance ID Token {task.Result}");
                }
            }
        );
    }

    /// <summary> バッテリーセーバーON時に非表示にするオブジェクト </summary>
    [SerializeField]
    private GameObject[] offWhenBatterySaverON;

    /// <summary> バッテリーセーバーOFF時に非表示にするオブジェクト </summary>
    [SerializeField]
    private GameObject[] offWhenBatterySaverOFF;

    /// <summary> 初期のウィドゥ幅 </summary>
    private int defWidth;

    /// <summary> 初期のウィドゥ高さ </summary>
    private int defHeight;

    /// <summary> 設定画面で使用するKeyValueデータベース </summary>
    private KeyValueStore store;

    /// <summary> リモートフェッチが初回通信が完了したらtrue </summary>
    private bool isFetchedRemoteConfigFirst;

    /// <summary> Manageクラス初期化中はcallbacksを実行しないためのフラグ </summary>
    private bool isInInit = true;

    /// <summary> BindingするReactiveProperty </summary>
    public ReactiveProperty<bool> RPEnableVibration     = new ReactiveProperty<bool>(true);

    /// <summary> BindingするReactiveProperty </summary>
    public ReactiveProperty<bool> RPEnableBatterySaver  = new ReactiveProperty<bool>();

    /// <summary> BindingするReactiveProperty </summary>
    public ReactiveProperty<int> RPLanguageSetting      = new ReactiveProperty<int>();

    /// <summary>
    /// Read-only views over the tunables, so callers cannot change the values through these
    /// properties.
    /// </summary>
    public bool EnableSnowballBounce { get { return enableSnowballBounce; } }
    public bool EnableBreakField { get { return enableBreakField; } }
    public bool EnablePrevLifeSaverReward { get { return enablePrevLifeSaverReward; } }
    public bool EnableCollectName { get { return enableCollectName; } }
    public bool EnableMatchingUI { get { return enableMatchingUI; } }
    public bool EnableKillCameraResult { get { return enableKillCameraResult; } }
    /// <summary>
    /// Returns the stored whole seconds as a float by implicit conversion, so 30 becomes 30f.
    /// </summary>
    public float IntersticialSec { get { return intersticialSec; } }

    public int PlayCountForFistRating { get { return playCountForFistRating; } }

    public bool EnableCrossPlatform { get { return enableCrossPlatform; } }

    /// <summary>
    /// Unlike its neighbours, this value comes from the inspector, not from remote config.
    /// </summary>
    public bool EnableVipRoute { get { return enableVipRoute; } }

    public bool EnableInGamePraise { get => enableInGamePraise; }
    public bool EnableSontakuAI { get => enableSontakuAI; }
    public int VictoryRateDilutionCount { get => victoryRateDilutionCount; }
    public bool EnableIndividualDifficulty { get => enableIndividualDifficulty; }
    public float EnemysMoveSensitivityWhenPlayerLose { get => enemysMoveSensitivityWhenPlayerLose; }
    public float EnemysMoveSensitivityWhenPlayerWin { get => enemysMoveSensitivityWhenPlayerWin; }
    public float PlayersBlowPowerRateWhenPlayerLose { get => playersBlowPowerRateWhenPlayerLose; }
    public float PlayersBlowPowerRateWhenPlayerWin { get => playersBlowPowerRateWhenPlayerWin; }
    public float EnemysBlowPowerRateWhenPlayerLose { get => enemysBlowPowerRateWhenPlayerLose; }
    public float EnemysBlowPowerRateWhenPlayerWin { get => enemysBlowPowerRateWhenPlayerWin; }
    public float AttackPlayerAiMagnification { get => attackPlayerAiMagnification; }
    
    [ContextMenu("DeleteSettingData")]
    public void DeleteSetting()
    {
        // Clears every key in the settings store, so the next Awake falls back to vibration on and
        // battery saver off. It can be run from the component's context menu in the editor.
        KeyValueStore.Get("SnowballSetting").RemoveAll();
    }

}
