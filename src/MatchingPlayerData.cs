/*
 * Places a player's model in a matching panel and opens the panel by growing it vertically from
 * zero to full height in 0.2 s.
 */
using HyperCasual;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class MatchingPlayerData : MonoBehaviour
{
    [SerializeField] Image rankIcon;

    public void SetModel(Model modelInstance)
    {
        modelInstance.transform.SetParent(this.transform);
        // Position and rotation are set in world space, while scale is relative to this panel.
        modelInstance.transform.position = new Vector3(0, 80, -50);
        modelInstance.transform.rotation = Quaternion.Euler(4, 145, -4);
        modelInstance.transform.localScale = new Vector3(60, 60, 60);
    }

    public void Open()
    {
        transform.localScale = new Vector3(1, 0, 1);
        transform.DOScaleY(1, 0.2f).SetEase(Ease.OutBack);
    }
}
