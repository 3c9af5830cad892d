/*
 * Drives the Spine graphics of a lobby card. Every graphic loops Idle on track 0, and a click
 * plays the attack animation on the last graphic only, which returns to Idle when it completes.
 * The attack sound plays either at the click or on the animation's Attack_Start event, as chosen
 * by _attackSoundAtStartMotion. Complete handlers are stored in _endDelegates so that OnDestroy
 * can remove the very same delegate instances.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UILobbyCard : MonoBehaviour
{
    [SerializeField]
    private string _attackSoundName;

    [SerializeField]
    private bool _attackSoundAtStartMotion;

    [SerializeField]
    private string _attackAniName = "Attack";

    [SerializeField]
    private SkeletonGraphic[] _graphic;
    
    private Button _button;

    private delegate void Del(TrackEntry trackEntry);
    private List<AnimationState.TrackEntryDelegate> _endDelegates = new List<AnimationState.TrackEntryDelegate>();
    
    protected virtual void Start()
    {
        if (_graphic == null || _graphic.Length == 0)
        {
            // With nothing assigned in the inspector, every child SkeletonGraphic is wired up;
            // otherwise every assigned one is.
            _graphic = transform.GetComponentsInChildren<SkeletonGraphic>();
        }

        for (int i = 0; i < _graphic.Length; i++)
        {
            // A per-iteration copy, so each lambda captures its own index rather than the shared
            // loop variable.
            int graphicIndex = i;
            
            _graphic[i].AnimationState.SetAnimation(0, "Idle", true);
            _endDelegates.Add((TrackEntry trackEntry) => { OnEndAnimation(graphicIndex, trackEntry); });
            // _endDelegates gains one entry per pass from an empty start, so _endDelegates[i] is
            // the handler just added.
            _graphic[i].AnimationState.Complete += _endDelegates[i];
            _graphic[i].AnimationState.Event += Event;
        }

        _button = GetComponent<Button>();

        if (null != _button)
        {
            _button.onClick.AddListener(OnClickCard);
        }
    }

    private void OnDestroy()
    {
        // Bounded by both counts in case fewer handlers than graphics were registered.
        for (int i = 0; i < _graphic.Length && i < _endDelegates.Count; i++)
        {
            _graphic[i].AnimationState.Complete -= _endDelegates[i];
            _graphic[i].AnimationState.Event -= Event;
        }
    }

    private void Event(TrackEntry trackEntry, Spine.Event e)
    {
        if (_attackSoundAtStartMotion == true)
        {
            return;
        }

        // The event is subscribed on every graphic, so any of them firing Attack_Start plays the
        // sound; the name match ignores case.
        if (e.Data.Name.Equals("Attack_Start", StringComparison.OrdinalIgnoreCase))
        {
            if (!String.IsNullOrEmpty(_attackSoundName))
            {
                MGSound.instance.playEff(_attackSoundName, 1, false);
            }
        }
    }
    
    public virtual void OnEndAnimation(int graphicIndex, TrackEntry trackEntry)
    {
        if (_graphic.Length == 0)
        {
            return;
        }

        // Complete also fires at the end of each Idle loop; only a finished attack swaps back to
        // Idle, on the same graphic that raised it.
        if (trackEntry.Animation.Name.Equals(_attackAniName, StringComparison.OrdinalIgnoreCase))
        {
            _graphic[graphicIndex].AnimationState.SetAnimation(0, "Idle", true);
        }
    }
    
    public virtual void OnClickCard()
    {
        if (_graphic.Length == 0)
        {
            return;
        }

        // With extra graphics, only the last one attacks. A click is ignored while that graphic is
        // already attacking or when its skeleton has no animation by that name.
        var additiveIndex = _graphic.Length - 1;

        // 추가 그래픽이 있을 경우 마지막 그래픽만 재생
        if (!_graphic[additiveIndex].AnimationState.GetCurrent(0).Animation.Name.Equals(_attackAniName, StringComparison.OrdinalIgnoreCase)
               && _graphic[additiveIndex].SkeletonData.FindAnimation(_attackAniName) != null)
        {
            // Clearing all tracks first leaves only the attack playing.
            _graphic[additiveIndex].AnimationState.ClearTracks();
            _graphic[additiveIndex].AnimationState.SetAnimation(0, _attackAniName, false);

            if (_attackSoundAtStartMotion && !String.IsNullOrEmpty(_attackSoundName))
            {
                MGSound.instance.playEff(_attackSoundName, 1, false);
            }
        }
    }
}
