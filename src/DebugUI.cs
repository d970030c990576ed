/*
 * Destroys its own GameObject as soon as Start runs, so the debug window it belongs to is gone
 * from the first frame on.
 */
using HyperCasual;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バグ防止＆多分使わないので（デバッグウィンドウ、左上に表示されるやつのこと）
/// </summary>
public class DebugUI : MonoBehaviour
{
    [SerializeField] Button SnowballMotionButton;
    [SerializeField] Text SnowballMotionText;
    [SerializeField] Button StageShrinkModeButton;
    [SerializeField] Text StageShrinkText;
    [SerializeField] Button OpenRouletteButton;
    [SerializeField] Button AdsRemoverButton;

    void Start()
    {
        Destroy(gameObject);
    }
}
