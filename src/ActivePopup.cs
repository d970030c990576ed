/*
 * Queues earned achievements and shows them one at a time in a popup. The popup slides in with an
 * elastic ease, shows a 3D copy of the matching skin model for about four seconds, then slides
 * out. OpenAchievePopup starts the Animation coroutine only when the popup object is inactive.
 * While the coroutine runs, later calls only add to the queue, and the running coroutine drains
 * it. Each achievement's skin is also reserved with UseSkinPopup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HyperCasual.User.AchievementSystem;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using HyperCasual;

public class ActivePopup : SingletonMonoBehaviour<ActivePopup>
{
    [SerializeField] Transform skinAnchor;
    [SerializeField] Transform backLightTransform;

    [Space]
    [SerializeField] Text textHeader;

    Vector3 defPos;
    /// <summary>
    /// Pending achievements. OpenAchievePopup fills it and Animation empties it, deactivating the
    /// popup once it finds the queue empty.
    /// </summary>
    Queue<Achievement> reservedQueue = new Queue<Achievement>();

    private void Start()
    {
        // The rest position is captured before hiding. The slide tweens return to its x and leave
        // from it.
        defPos = transform.localPosition;
        gameObject.SetActive(false);

        LangLocalizer.AddActiveChangeListener(() =>
        {
            textHeader.text = LangLocalizer.Loc("popup.skin.header");
        });
    }

    private void Update()
    {
        backLightTransform.Rotate(0, 0, -100 * Time.deltaTime);
    }

    public void OpenAchievePopup(Achievement achievement)
    {
        Debug.Log("AddToPopup : " + achievement.Key);
        reservedQueue.Enqueue(achievement);

        UseSkinPopup.Instance.Reserve(SkinUI.Instance.GetSkinFromAchievement(achievement));

        // If this component is disabled, the achievement stays queued. It is shown when a later
        // call starts the coroutine, which drains the whole queue.
        if (enabled == false)
            return;
        if (gameObject.activeInHierarchy == true)
            return;
        if (reservedQueue.Count <= 0)
            return;

        gameObject.SetActive(true);
        StartCoroutine(Animation());
    }

    IEnumerator Animation()
    {
        // One waiter is reused per item. The 4.1 s covers the 1.2 s slide-in and the slide-out,
        // which starts at 3.5 s and lasts 0.6 s.
        WaitForSeconds waiter = new WaitForSeconds(4.1f);

        while (true)
        {
            if (reservedQueue.Count <= 0)
                break;

            Achievement achievement = reservedQueue.Dequeue();
            SkinUI.SkinUIData skinData = SkinUI.Instance.GetSkinFromAchievement(achievement);
            // Achievements without skin data or a skin model are skipped with no wait.
            if (null == skinData)
                continue;
            if (null == skinData.skinUiInstance)
                continue;

            Model model = Instantiate(skinData.skinUiInstance, skinAnchor, false);
            model.transform.localPosition = new Vector3(10, -10, -100);
            model.transform.localRotation = Quaternion.Euler(10, 150, -5);
            model.transform.localScale = Vector3.one * 80;
            model.gameObject.SetActive(true);
            int width = 300;
            // The popup is offset 300 * 0.14 = 42 units left so the elastic tween springs back to
            // defPos.x. The delayed tween then moves it 300 units left of rest.
            transform.localPosition += Vector3.left * width * 0.14f;
            transform.DOLocalMoveX(defPos.x, 1.2f).SetEase(Ease.OutElastic);
            transform.DOLocalMoveX(defPos.x - width, 0.6f).SetEase(Ease.InBack).SetDelay(3.5f);

            yield return waiter;
            Destroy(model.gameObject);
        }

        gameObject.SetActive(false);
    }
}
