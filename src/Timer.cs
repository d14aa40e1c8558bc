/*
 * A serializable countdown against Time.time that reports its end only once. It also has a helper
 * that runs a callback after a delay through a DOTween tween.
 */
using System;
using DG.Tweening;
using UnityEngine;

[Serializable]
public struct Timer
{
    public float Duration;
    private float endTime;

    public bool Started { get; private set; }

    public void Start() => Start(Duration);

    public void Start(float duration)
    {
        Started = true;
        endTime = Time.time + duration;
    }

    public void Stop() => Started = false;

    public void Update() => IsComplete();

    /// <summary>True once when the time is up, which also stops the timer.</summary>
    public bool IsComplete()
    {
        // Example: started at 2 s with Duration 0.5, it returns false before 2.5 s and true once
        // after that.
        if (!Started || Time.time < endTime) return false;
        Started = false;
        return true;
    }

    public static Tween DelayedCall(float delay, Action callback) =>
        DOTween.To(() => 0f, value => { }, 1f, delay).OnComplete(() => callback());
}
