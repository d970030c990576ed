using System.Collections;
using HyperCasual;
using UnityEngine;

/// <summary>
/// A pooled effect: plays its ParticleSystem where the target is and goes back to its pool when
/// done.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticleForPool : MonoBehaviour
{
    public void Play(float duration, ComponentPool<ParticleForPool> pool, Transform target)
    {
        transform.position = target.position;
        GetComponent<ParticleSystem>().Play();
        StartCoroutine(ReturnAfter(duration, pool));
    }

    private IEnumerator ReturnAfter(float duration, ComponentPool<ParticleForPool> pool)
    {
        yield return new WaitForSeconds(duration);
        GetComponent<ParticleSystem>().Stop();
        pool.Return(this);
    }
}
