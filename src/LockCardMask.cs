/*
 * Drives the lock overlay on a card. Init stores the lock flags and calls Refresh, which shows
 * either the lock root or the unlock root and resets or stops the animator. Clicking while locked
 * plays a lock clip. If the card is due to unlock, the click runs Unlock instead, which either
 * animates or swaps the roots at once. When the unlock clip's name is passed to
 * OnFinishedAnimation, the roots are swapped, the button is disabled and the object is optionally
 * hidden. CardStateParam is a small holder for a card state with its condition type and value.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockCardMask : MonoBehaviour
{
    [SerializeField] Animator _lockAnim;
    [SerializeField] Text _unlockLevel;
    [SerializeField] GameObject _lockRoot;
    [SerializeField] GameObject _unlockRoot;
    /// <summary>
    /// Clip names are matched against the names passed to OnFinishedAnimation, so they must match
    /// exactly.
    /// </summary>
    [SerializeField] string _unlockAnimName;
    [SerializeField] string _lockAnimName;
    [SerializeField] string _resetAnimName;
    [SerializeField] bool _inactiveSelf;
    [SerializeField] Button _btn;

    bool _isLock;
    /// <summary>
    /// Chooses whether a click plays the lock clip or starts the unlock.
    /// </summary>
    bool _willBeUnlock;

    public void Init(bool isLock, int unlockLevel, bool buttonEnable = true, bool willBeUnlock = false)
    {
        _isLock = isLock;
        _willBeUnlock = willBeUnlock;
        _btn.enabled = buttonEnable;

        if (null != _unlockLevel)
        {
            _unlockLevel.text = unlockLevel.ToString();
        }

        Refresh();
    }

    void Refresh()
    {
        if (null != _lockRoot)
        {
            _lockRoot.SetActive(_isLock);
        }
        if (null != _unlockRoot)
        {
            _unlockRoot.SetActive(!_isLock);
        }

        // The reset clip plays only when a name is set; otherwise the animator keeps whatever
        // state it had.
        if(_isLock && null != _lockAnim && string.IsNullOrEmpty(_resetAnimName) == false)
        {
            _lockAnim.enabled = true;
            _lockAnim.Play(_resetAnimName);
        }
        else if (!_isLock && null != _lockAnim)
        {
            _lockAnim.enabled = false;
        }
    }

    /// <summary>
    /// With anim, the roots are left for OnFinishedAnimation to swap when the clip ends. Without
    /// it, they swap right away.
    /// </summary>
    public void Unlock(bool anim)
    {
        if (anim)
        {
            _lockAnim.enabled = true;
            _lockAnim.Play(_unlockAnimName);
            MGSound.instance.playEff("tws_sfx_challenge_unlock");
        }
        else
        {
            if (null != _lockRoot)
            {
                _lockRoot.SetActive(false);
            }
            if (null != _unlockRoot)
            {
                _unlockRoot.SetActive(true);
            }
        }

        // Only the flag is cleared, so a later Refresh shows the unlocked state.
        _isLock = false;
    }

    public void OnClick()
    {
        if (_willBeUnlock == false)
        {
            // The lock clip plays only while the lock root is showing.
            if (null != _lockAnim && _lockRoot.activeSelf)
            {
                _lockAnim.enabled = true;
                _lockAnim.Play(_lockAnimName);
                MGSound.instance.playEff("tws_sfx_challenge_use_jewel_gold");
            }
        }
        else
        {
            Unlock(true);
        }
    }

    /// <summary>
    /// Names other than the unlock clip are ignored.
    /// </summary>
    public void OnFinishedAnimation(string aniName)
    {
        if (aniName.Equals(_unlockAnimName))
        {
            if (null != _lockAnim)
            {
                _lockAnim.enabled = false;
            }
            if (null != _lockRoot)
            {
                _lockRoot.SetActive(false);
            }
            if (null != _unlockRoot)
            {
                _unlockRoot.SetActive(true);
            }
            if (_inactiveSelf)
            {
                // A true flag hides the object once the unlock clip has finished.
                gameObject.SetActive(false);
            }
            if (null != _btn)
            {
                _btn.enabled = false;
            }
        }
    }
}

/// <summary>
/// Bundles a card state with its condition type and value, for example the arguments to
/// BusyCardMask.Init.
/// </summary>
public class CardStateParam
{
    public CardState _cardState;
    public int _conditionType;
    public int _conditionValue;

    /// <summary>
    /// Returns the holder to None with both condition numbers set to zero.
    /// </summary>
    public void Reset()
    {
        _cardState = CardState.None;
        _conditionType = 0;
        _conditionValue = 0;
    }
}
