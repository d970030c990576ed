/*
 * Attaches a visual model to a player controller and manages its pooled wheel trails. One trail
 * per anchor is rented at each countdown start. All trails are cast off and replaced when the
 * player is blown into the air, set to a time of 5 on landing, and cast off for good on death or
 * destruction. Kill events rescale trail widths to the controller's current size, and the body
 * material color can be read or set.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class Model : MonoBehaviour
{
    [SerializeField] private List<Transform> trailAnchors;
    [SerializeField] private int bodyMaterialIndex = 0; //bodyのMaterialのindex．Colorだけ変えられる
    [SerializeField] private float trailWidth = 0.1f;
    private readonly List<TrailForPool> trails = new List<TrailForPool>();
    private BallHolderController controller;
    private IDisposable rxEvent;

    public void SetColor(Color color)
    {
        // A negative index disables SetColor, while GetColor falls back to the first material, or
        // black without a renderer.
        if (bodyMaterialIndex < 0)
            return;

        GetComponent<Renderer>().materials[bodyMaterialIndex].color = color;
    }

    public Color GetColor()
    {
        if (bodyMaterialIndex < 0)
        {
            var renderer = GetComponent<Renderer>();
            if (renderer == null)
                return Color.black;

            return renderer.materials[0].color;
        }

        return GetComponent<Renderer>().materials[bodyMaterialIndex].color;
    }


    public void RegisterController(BallHolderController controller)
    {
        this.controller = controller;
        transform.SetParent(controller.transform, false);
        controller.OnJumping += CastOffTrail;
        controller.OnLanding += ReactiveTrail;
        controller.OnDead += () =>
        {
            returnAllTrail();
        };

        // Jump and landing handlers are detached when this model is destroyed.
        this.OnDestroyAsObservable().Subscribe(_ =>
        {
            controller.OnJumping -= CastOffTrail;
            controller.OnLanding -= ReactiveTrail;
        });

        controller.OnKillPlayer += (_, __) =>
        {
            foreach (var trail in trails)
            {
                // Widths follow the controller's scale at the moment of the kill, which may be
                // before its growth tween finishes.
                trail.startWidth = trailWidth * controller.transform.localScale.x;
            }
        };

        // The subscription is kept so OnDestroy can dispose it.
        rxEvent = StateManager.CountDown.OnStart.Subscribe(_ => { SetTrail(); });
    }

    private void SetTrail()
    {
        foreach (var anchor in trailAnchors)
        {
            var trailObj = PoolManager.Instance.wheelTrailPool.Rent();
            trailObj.transform.position = anchor.position;
            trailObj.Init(0f, anchor, PoolManager.Instance.wheelTrailPool);
            trailObj.startWidth = trailWidth * controller?.transform.localScale.x ?? 1;
            trails.Add(trailObj);
        }
    }

    private void CastOffTrail(Vector3 blowDir)
    {
        foreach (var trail in trails)
        {
            // Each trail is cast off with 6 and forgotten, then fresh trails are rented at the
            // same anchors.
            trail.CastOffTrail(6);
        }

        trails.Clear();
        SetTrail();
    }

    private void returnAllTrail()
    {
        foreach (var trail in trails)
        {
            trail.CastOffTrail(6);
        }

        trails.Clear();
    }

    private void ReactiveTrail()
    {
        foreach (var trail in trails)
        {
            trail.time = 5;
        }
    }

    private void OnDestroy()
    {
        returnAllTrail();
        rxEvent?.Dispose();
    }
}
