using System;
using DG.Tweening;
using UnityEngine;

/// <summary>Plays the character's clips; an event paired with a clip is called at the clip's end.</summary>
[RequireComponent(typeof(Animator))]
public class CharacterAnimationController : MonoBehaviour
{
    public float ClipLength = 0.5f;
    private Tween clipEnd;

    public Animator Animator => GetComponent<Animator>();

    /// <summary>A new clip cuts the one playing, and its end event with it.</summary>
    protected void Play(string state, Action onEnd = null)
    {
        TweenExtensions.Kill(clipEnd);
        Animator.Play(state);
        clipEnd = onEnd == null ? null : Timer.DelayedCall(ClipLength, onEnd);
    }

    private void OnDespawned() => TweenExtensions.Kill(clipEnd);

    public virtual void OnStateChanged(BehaviourState state) => Play(state.ToString());

    public void SetActive(bool active) => Animator.enabled = active;
}
