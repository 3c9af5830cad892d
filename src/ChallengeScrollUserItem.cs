using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the challenge leaderboard (and the player's own row above it): rank, profile
/// picture, nickname, the round reached and the total clear time. Rows are reused by
/// ChallengeRankScrollView, which fills them through the update observer.
/// </summary>
public class ChallengeScrollUserItem : UnityEngine.EventSystems.UIBehaviour, Mosframe.IDynamicScrollViewItem
{
    [SerializeField] private Text _txtRank;
    [SerializeField] private Text _txtNickname;
    [SerializeField] private Text _txtRound;
    [SerializeField] private Text _txtClearTime;
    [SerializeField] private Image _imgProfile;

    public Action<ChallengeScrollUserItem, int> UpdateItemObserver;

    /// <summary>
    /// Drops all observers so the destroyed row no longer receives index updates.
    /// </summary>
    protected override void OnDestroy()
    {
        UpdateItemObserver = null;
    }

    public void AttachObserver(Action<ChallengeScrollUserItem, int> observer)
    {
        UpdateItemObserver += observer;
    }

    public void onUpdateItem(int index)
    {
        if (UpdateItemObserver != null)
        {
            UpdateItemObserver(this, index);
        }
    }

    public void SetData(ChallengeRankItem rankItem)
    {
        if (_txtRank != null)
            _txtRank.text = rankItem.rank.ToString();

        if (_txtNickname != null)
            _txtNickname.text = rankItem.nickname;

        if (_txtRound != null)
            _txtRound.text = string.Format(MNSpecData.instance.GetText("challenge_020"), rankItem.round);

        if (_txtClearTime != null)
            _txtClearTime.text = Util.HHmmssFromNumeric(rankItem.total_clear_time);

        if (_imgProfile != null)
        {
            // image is the card index of the profile picture; 0 is the default picture.
            CardBasic profileCard = rankItem.image != 0 ? MNSpecData.instance.GetCardData(rankItem.image) : null;
            if (profileCard != null)
                _imgProfile.sprite = MNRes.instance.GetThumSprite(profileCard.eCard.ToString() + "_00");
            else
                _imgProfile.sprite = MNRes.instance._TierProfil[0];
        }
    }
}
