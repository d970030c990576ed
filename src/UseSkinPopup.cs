/*
 * Shows a popup offering to use a newly unlocked skin. Reserve queues skin data. When Title
 * starts, the next queued skin opens unless a rank-up is pending, in which case RankUpPopup opens
 * it after it closes. Each opening instantiates a preview model under modelAnchor. Closing fades
 * out, destroys the preview, and then opens the next queued skin or hides. The use button applies
 * the skin through SkinManager with the preview's color and then closes.
 */
using DG.Tweening;
using HyperCasual;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UseSkinPopup : SingletonMonoBehaviour<UseSkinPopup>
{
    [SerializeField] CanvasGroup BlindForUseSkinPopup;
    [SerializeField] Image backLight;
    [SerializeField] Transform modelAnchor;
    [SerializeField] Button useButton;
    [SerializeField] Button closeButton;

    [Space]

    [SerializeField] Text textHeader;
    [SerializeField] Text textUseButton;
    [SerializeField] Text textCloseButton;

    SkinUI.SkinUIData currentSkinData;
    Model currentModelInstance;

    /// <summary>
    /// Skins are shown in the order they were reserved, one per Dequeue. Open needs a non-empty
    /// queue, because Queue.Dequeue throws when it is empty.
    /// </summary>
    Queue<SkinUI.SkinUIData> prefabReservedQueue = new Queue<SkinUI.SkinUIData>();

    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
        BlindForUseSkinPopup.gameObject.SetActive(false);
        LangLocalizer.AddActiveChangeListener(() =>
        {
            textHeader.text = LangLocalizer.Loc("popup.skin.header");
            textUseButton.text = LangLocalizer.Loc("popup.useskin.use");
            textCloseButton.text = LangLocalizer.Loc("popup.useskin.close");
        });
        StateManager.Title.OnStart.Subscribe(_ =>
        {
            if (ShouldPopup())
            {
                if (RankUpPopup.Instance.ShouldOpen())
                {
                    // Returning here leaves the queue untouched, so RankUpPopup's close can open
                    // it afterward.
                    return;
                }
                Open();
            }
        });
        useButton.onClick.AddListener(OnClickUseButton);
        closeButton.onClick.AddListener(OnClickCloseButton);
    }

    void Update()
    {
        // The back light turns -90 degrees per second about z, one full turn every four seconds.
        backLight.transform.Rotate(0,0,-90 * Time.deltaTime);
    }

    /// <summary>
    /// 使い方ポップアップを開く対象であることを予約する。
    /// </summary>
    /// <param name="data">予約するスキン</param>
    public void Reserve(SkinUI.SkinUIData data)
    {
        prefabReservedQueue.Enqueue(data);
    }

    public bool ShouldPopup()
    {
        return prefabReservedQueue.Count > 0;
    }

    /// <summary>
    /// ポップアップ表示。
    /// 事前にReserveを呼んで値をセットしておく。
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);
        OpenPopup(prefabReservedQueue.Dequeue());
    }

    void OpenPopup(SkinUI.SkinUIData data)
    {
        currentSkinData = data;
        var model = Instantiate(data.skinUiInstance, modelAnchor, false);
        // The preview always gets the same fixed pose and 150x scale, regardless of the skin.
        model.transform.localPosition = new Vector3(0f, 0f, -80f);
        model.transform.localRotation = Quaternion.Euler(10f, 150f, -5f);
        model.transform.localScale = Vector3.one * 150f;
        model.gameObject.SetActive(true);
        currentModelInstance = model;
        BlindForUseSkinPopup.gameObject.SetActive(true);
        BlindForUseSkinPopup.alpha = 0;
        BlindForUseSkinPopup.DOFade(1, 0.5f);
        transform.localScale = Vector3.one * 0.2f;
        transform.DOScale(1, 0.4f).SetEase(Ease.OutBack);
        transform.position = transform.parent.position;
    }

    public void OnClickUseButton()
    {
        var newModel = Instantiate(currentSkinData.skinData.SkinPrefab);
        // The color is read from the preview before closing, because the close destroys that
        // instance once its fade completes.
        SkinManager.Instance.ChangeSkin(newModel, currentModelInstance.GetColor());
        SkinManager.Instance.SelectSkin(currentSkinData.skin, currentModelInstance.GetColor());
        OnClickCloseButton();
    }

    public void OnClickCloseButton()
    {
        transform.DOScale(0.2f, 0.3f).SetEase(Ease.InBack);
        BlindForUseSkinPopup.DOFade(0, 0.3f).OnComplete(() =>
        {
            if (currentModelInstance != null)
            {
                Destroy(currentModelInstance.gameObject);
                currentModelInstance = null;
            }
            // Chained popups reuse the already visible blind. The blind and the popup are hidden
            // only when the queue is empty.
            if (prefabReservedQueue.Count > 0)
            {
                gameObject.SetActive(true);
                OpenPopup(prefabReservedQueue.Dequeue());
            }   
            else
            {
                BlindForUseSkinPopup.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }
        });
    }

}
