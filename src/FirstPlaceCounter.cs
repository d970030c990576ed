/*
 * Displays the count reported by ScoreManager.OnUpdateTopCount. The counter is hidden while the
 * tournament UI is open and from countdown start. It shows again when the tournament UI ends or
 * the result state starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class FirstPlaceCounter : MonoBehaviour
{
    [SerializeField] Text firstPlaceCounter;

    private void Start()
    {
        StateManager.TournamentUI.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });

        StateManager.TournamentUI.OnEnd.Subscribe(_ =>
        {
            gameObject.SetActive(true);
        });

        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });

        StateManager.Result.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(true);
        });

        ScoreManager.Instance.OnUpdateTopCount.Subscribe(count =>
        {
            firstPlaceCounter.text = count.ToString();
        });
    }
}
