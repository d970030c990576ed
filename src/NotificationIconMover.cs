using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 注目してほしいアイコンが動いている演出を実行する
/// </summary>
public class NotificationIconMover : MonoBehaviour
{
    Coroutine coroutine;

    /// <summary>
    /// Restarts the pulse every time the object is enabled. Scale is reset because disabling can
    /// interrupt a tween mid-way.
    /// </summary>
    void OnEnable()
    {
        transform.localScale = Vector3.one;
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(Animation());
    }

    public void EnabledAnimation(bool enabled)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        if (enabled) 
        {
            coroutine = StartCoroutine(Animation());
        }
        else
        {
            // Stopping the coroutine leaves a running tween in place, so it is killed and scale is
            // reset back to 1 here.
            transform.DOKill();
            transform.localScale = Vector3.one;
        }
    }

    IEnumerator Animation()
    {
        while (true)
        {
            transform.DOScale(1.4f, 0.6f).SetEase(Ease.OutQuad);
            // The wait matches the tween length so the grow step finishes before the settle step
            // starts.
            yield return new WaitForSeconds(0.6f);
            transform.DOScale(1f, 1.0f).SetEase(Ease.OutBounce);
            // One cycle lasts 3.6 s: 0.6 s growing, then a 1 s bounce, then a rest.
            yield return new WaitForSeconds(3.0f);
        }
    }
}
