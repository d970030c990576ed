/*
 * Celebrates success: on entering the success state it plays confetti, fades the header in and
 * shrinks it from triple size, and three seconds later moves to the result state. The panel hides
 * when the state ends. Confetti stops only when the title state starts.
 */
using DG.Tweening;
using HyperCasual;
using System;
using UniRx;
using UnityEngine;

public class SuccessUI : MonoBehaviour
{
    [SerializeField] ParticleSystem Confetti;
    [SerializeField] CanvasGroup HeaderCanvasGroup;
    [SerializeField] Transform HeaderTransform;

    void Start()
    {
        gameObject.SetActive(false);

        StateManager.Success.OnStart.Subscribe(_ =>
        {
            Confetti.Play();
            gameObject.SetActive(true);

            HeaderCanvasGroup.alpha = 0;
            HeaderTransform.localScale = Vector3.one * 3;
            HeaderCanvasGroup.DOFade(1, 0.4f).SetEase(Ease.OutCubic);
            HeaderTransform.DOScale(1, 0.4f).SetEase(Ease.OutQuad);
        });
        // Separate delayed subscription: each OnStart schedules its own shift to Result three
        // seconds later.
        StateManager.Success.OnStart.Delay(TimeSpan.FromSeconds(3)).Subscribe(_ =>
        {
            StateManager.Instance.ShiftTo(StateManager.Result);
        });

        StateManager.Success.OnEnd.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });

        StateManager.Title.OnStart.Subscribe(_ =>
        {
            Confetti.Stop();
        });
    }
}
