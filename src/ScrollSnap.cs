using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Paged carousel. A drag of at least a fifth of the page width moves one page that way (a drag to
/// the left shows the next page) and the carousel settles on it when the drag ends.
/// </summary>
public class ScrollSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    const float pageSwipeRatio = 0.2f;

    public event Action OnStartDrag;
    public event Action<int> OnFinishSnap;

    int pageCount;
    int currentPage;
    float dragDistance;

    public void InitPages(int count)
    {
        pageCount = count;
        SetPagePosition(currentPage);
    }

    /// <summary>
    /// Jumps to the page without raising OnFinishSnap.
    /// </summary>
    public void SetPagePosition(int index)
    {
        currentPage = Mathf.Max(0, Mathf.Min(index, pageCount - 1));
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragDistance = 0;
        OnStartDrag?.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        dragDistance += eventData.delta.x;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        var rectTransform = GetComponent<RectTransform>();
        float pageWidth = rectTransform != null && rectTransform.rect.width > 0 ? rectTransform.rect.width : Screen.width;
        if (dragDistance <= -pageWidth * pageSwipeRatio)
            SetPagePosition(currentPage + 1);
        else if (dragDistance >= pageWidth * pageSwipeRatio)
            SetPagePosition(currentPage - 1);
        OnFinishSnap?.Invoke(currentPage);
    }
}
