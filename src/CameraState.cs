/*
 * Switches the camera between title and in-game presets as game states start, and turns the
 * CameraRig follow on and off around them. Subscriptions made in Start drive it. Countdown points
 * the rig at the player and enables it, while the title, success and loss states disable it. The
 * result state may follow the player's last blower instead. ChangeState applies the position,
 * rotation and field of view of a preset.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;

public class CameraState : MonoBehaviour {
    [Serializable]
    class CameraSetting {
        public Vector3 position;
        public Vector3 rotation;
        public float FieldOfView;
    }

    [SerializeField]
    BallHolderController Player;

    [SerializeField]
    Camera camera;
    [SerializeField]
    CameraRig cameraRig;

    [SerializeField]
    CameraSetting InTitleSetting;
    [SerializeField]
    CameraSetting InGameSetting;

    /// <summary>
    /// Last preset applied: 1 is game, 2 is title and -1 is none, so the first call always applies
    /// and repeats are ignored.
    /// </summary>
    int index = -1;
    
    bool isKillCamMode {
        get {
            return SettingManager.Instance.EnableKillCameraResult &&
                   ScoreManager.Instance.playerOrder >= 2;
        }
    }
    
    /// <summary>
    /// Applying the title preset in Awake puts it in place before any Start runs.
    /// </summary>
    void Awake() {
        ChangeTitleState();
    }

    void Start() {
        cameraRig.enabled = false;
        
        StateManager.Title.OnStart.Subscribe(_ => {
                cameraRig.enabled = false;
                ChangeTitleState();
            }
        );

        StateManager.CountDown.OnStart.Subscribe(_ => {
                // The target is set first because ChangeGameState's ShiftToTargetPos offsets the
                // rig by the target's position.
                cameraRig.ChangeTarget(Player.transform);
                ChangeGameState();
                cameraRig.enabled = true;
            }
        );

        StateManager.Success.OnStart.Subscribe(_ => {
                cameraRig.enabled = false;
            }
        );

        StateManager.LosePlayer.OnStart.Subscribe(_ => {
                cameraRig.enabled = false;
            }
        );

        StateManager.Result.OnStart.Subscribe(_ => {
                // キルカメラ
                var blower = Player.lastBlowPlayer;
                // The kill camera runs only when the setting is on and playerOrder is 2 or more. A
                // blower that is already dead is not followed. A live one is followed until its
                // OnDead turns the rig off.
                if (isKillCamMode && blower != null) {
                    if (blower.isDead) {
                        return;
                    }
                    
                    cameraRig.enabled = true;
                    cameraRig.ChangeTarget(blower.transform);

                    blower.OnDead += () => {
                        cameraRig.enabled = false;
                    };
                }
            }
        );
    }

    /// <summary>
    /// ゲーム用カメラ位置に変更.
    /// </summary>
    public void ChangeGameState() {
        if (index == 1) {
            return;
        }

        index = 1;

        ChangeState(InGameSetting);
        cameraRig.ShiftToTargetPos();
    }

    /// <summary>
    /// タイトル用カメラ位置に変更.
    /// </summary>
    public void ChangeTitleState() {
        if (index == 2) {
            return;
        }

        index = 2;
        cameraRig.enabled = false;

        ChangeState(InTitleSetting);
    }

    void ChangeState(CameraSetting setting) {
        camera.transform.position = setting.position;
        camera.transform.rotation = Quaternion.Euler(setting.rotation);
        camera.fieldOfView = setting.FieldOfView;
    }
}
