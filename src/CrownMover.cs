/*
 * Shows a crown that pops in with an elastic scale when Success starts and spins about its
 * vertical axis at 90 degrees per second during Success, Result and RouletteUI fixed updates; it
 * starts hidden and is hidden again when Back ends.
 */
using UniRx;
using UnityEngine;
using DG.Tweening;

public class CrownMover : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        //スキンのプレビューとかで無駄に光らせたくない
        gameObject.SetActive(false);

        StateManager.Back.OnEnd.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });

        StateManager.Success.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(true);
            // Starting from zero lets the tween grow it to 1 with elastic overshoot.
            transform.localScale = Vector3.zero;
            transform.DOScale(1f, 1f).SetEase(Ease.OutElastic);          

        });

        StateManager.Success.OnFixedUpdate.Subscribe(_ =>
        {
            Move();
        });

        StateManager.Result.OnFixedUpdate.Subscribe(_ =>
        {
            Move();
        });

        StateManager.RouletteUI.OnFixedUpdate.Subscribe(_ =>
        {
            Move();
        });

    }

    void Move()
    {
        transform.Rotate(0, 90 * Time.deltaTime, 0);
    }
}   
