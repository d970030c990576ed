/*
 * Applies one of three lighting presets to the sun light, ambient light, water and trail materials
 * and the preset's extra objects. The starting preset comes from the play count. It then advances
 * after every rotateCount ends of the Back state.
 */
using System;
using HyperCasual;
using UniRx;
using UnityEngine;


public class LightingController : SingletonMonoBehaviour<LightingController> {
    [SerializeField]
    Light Light;
    [SerializeField]
    Material LPWater;
    [SerializeField]
    Material WheelTrail;

    [Serializable]
    class LightSetting {
        public GameObject MiscObjecs;
        
        public Color SunColor;
        public Color SeaColor;
        public Color Ambient;
        public Color WheelTrailColor;
    }
    
    public enum LightTime {
        Day,
        Evening,
        Night
    }
    
    [SerializeField]
    LightSetting Day;
    [SerializeField]
    LightSetting Evening;
    [SerializeField]
    LightSetting Night;

    int playcount;
    int timeIndex;
    public int rotateCount = 2;
    void Start()
    {
        playcount = ScoreManager.Instance.PlayCount;
        // Each preset spans two plays: PlayCount 0–5 maps to 0,0,1,1,2,2 and then repeats.
        // playcount keeps the position within the pair, so PlayCount 3 gives Evening with one play
        // already counted.
        timeIndex = (playcount % 6) / 2;
        playcount %= 2;

        ChangeLighting((LightTime)timeIndex);
        
        StateManager.Back.OnEnd.Subscribe(_ =>
            {
                playcount++;
                
                // For example, starting on Evening with playcount 1, the next Back end reaches 2,
                // resets to 0 and switches to Night. After Night it wraps to Day.
                if (playcount >= rotateCount) {
                    playcount = 0;
                    timeIndex = (timeIndex + 1) % 3;
                    ChangeLighting((LightTime)timeIndex);
                }
            }
        );
    }

    public void ChangeLighting(LightTime time) {
        var setting = time switch {
            LightTime.Evening => Evening,
            LightTime.Night   => Night,
            _                 => Day
        };

        Light.color               = setting.SunColor;
        RenderSettings.ambientLight = setting.Ambient;
        LPWater.SetColor("_SunColor", setting.SunColor);
        LPWater.SetColor("_Color", setting.SeaColor);
        WheelTrail.SetColor("_Color", setting.WheelTrailColor);
        
        // 謎のオブジェクトのアクティブ切り替え
        Day.MiscObjecs.SetActive(setting == Day);
        Evening.MiscObjecs.SetActive(setting == Evening);
        Night.MiscObjecs.SetActive(setting == Night);
    }
}
