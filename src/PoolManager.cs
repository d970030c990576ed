/*
 * Creates one component pool per pooled prefab under this object's transform and exposes them
 * through read-only properties for other code. The pools are built and preloaded in Awake, sized
 * from GameRuleController's player count, so that controller's instance must already be available
 * when this object wakes.
 */
using UnityEngine;
using HyperCasual;

using UniRx;

public class PoolManager : SingletonMonoBehaviour<PoolManager>
{
    [SerializeField]
    private SnowBall snowballPrefab;
    [SerializeField]
    private ParticleForPool snowballCrashEffectPrefab;
    [SerializeField]
    private ParticleForPool blowEffectPrefab;
    [SerializeField]
    private TrailForPool wheelTrailPrefab;

    public ComponentPool<SnowBall> snowballPool { get; private set; }
    public ComponentPool<ParticleForPool> crashEffectPool { get; private set; }
    public ComponentPool<ParticleForPool> blowEffectPool { get; private set; }
    public ComponentPool<TrailForPool> wheelTrailPool { get; private set; }

    private void Awake()
    {
        snowballPool = new ComponentPool<SnowBall>(transform, snowballPrefab);
        crashEffectPool = new ComponentPool<ParticleForPool>(transform, snowballCrashEffectPrefab);
        blowEffectPool = new ComponentPool<ParticleForPool>(transform, blowEffectPrefab);
        wheelTrailPool = new ComponentPool<TrailForPool>(transform, wheelTrailPrefab);

        // Preload counts scale with the player count: 5 per player for snowballs and crash
        // effects, 3 for blow effects and 6 for wheel trails. The empty handlers ignore every
        // emitted value.
        snowballPool.PreloadAsync(GameRuleController.Instance.PlayerNum * 5, 1).Subscribe(_ => { });
        crashEffectPool.PreloadAsync(GameRuleController.Instance.PlayerNum * 5, 1).Subscribe(_ => { });
        blowEffectPool.PreloadAsync(GameRuleController.Instance.PlayerNum * 3, 1).Subscribe(_ => { });
        wheelTrailPool.PreloadAsync(GameRuleController.Instance.PlayerNum * 3 * 2, 1).Subscribe(_ => { });
    }

}
