using System.Collections;
using HyperCasual;
using UnityEngine;

/// <summary>
/// A pooled wheel trail. It follows its anchor until cast off, then fades and goes back to its
/// pool. startWidth and time mean what they mean on a trail: the width at its head and how many
/// seconds it lasts.
/// </summary>
public class TrailForPool : MonoBehaviour
{
    private Transform anchor;
    private ComponentPool<TrailForPool> pool;

    public float startWidth { get; set; }
    public float time { get; set; }

    public void Init(float time, Transform anchor, ComponentPool<TrailForPool> pool)
    {
        this.time = time;
        this.anchor = anchor;
        this.pool = pool;
        transform.position = anchor.position;
    }

    /// <summary>
    /// Lets go of the anchor; the trail stays where it is and returns to the pool after t seconds.
    /// </summary>
    public void CastOffTrail(float t)
    {
        anchor = null;
        StartCoroutine(ReturnAfter(t));
    }

    private IEnumerator ReturnAfter(float t)
    {
        yield return new WaitForSeconds(t);
        pool.Return(this);
    }

    private void LateUpdate()
    {
        // Not a child of the anchor, so it outlives a destroyed character.
        if (anchor != null)
        {
            transform.position = anchor.position;
        }
    }
}
