/*
 * Fills one row of a dynamically scrolled arena ranking list from the entry at a given index in
 * CvsArena's shared scroll data list. The scroll view calls onUpdateItem with the row index, which
 * writes rank, nickname and score, then picks the profile picture, background, tier icon and
 * medal. What a row shows also depends on shared singletons: the local user's nickname, profile
 * image and pve tier in MNUserData, and the on-state of the second and third arena toggles. The
 * nickname text must be set before SetProfilImg and MyRankingChangeImage run, because both compare
 * it with the local user's nickname.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Mosframe;


public class CellArenaRank : UIBehaviour, IDynamicScrollViewItem
{
    [SerializeField]
    private Text _txtRank;
    [SerializeField]
    private Text _txtUserName;
    [SerializeField]
    private Text _txtScore;
    [SerializeField]
    private Image _imgRanking;
    [SerializeField]
    private Sprite[] _sprRanking;
    [SerializeField]
    private Image _imgTier;
    [SerializeField]
    private Sprite[] _sprCellBg;
    [SerializeField]
    private Image _imgProfil;

    /// <summary>
    /// Index of the data entry this row last displayed, set on each onUpdateItem call.
    /// </summary>
    int _idx;

    protected override void Awake()
    {
        base.Awake();
    }

    public void onUpdateItem(int index)
    {
        // With an empty list the row keeps whatever texts and images it showed before.
        if (CvsArena.instance._scArenaScroll.dataList.Count == 0)
            return;
        _idx = index;
        int rank = CvsArena.instance._scArenaScroll.dataList[index].rank;
        _txtRank.text = rank.ToString();
        _txtUserName.text = CvsArena.instance._scArenaScroll.dataList[index].nickname;
        _txtScore.text = CvsArena.instance._scArenaScroll.dataList[index].score.ToString();
        // Runs after the nickname is written, since SetProfilImg compares _txtUserName.text with
        // the local nickname.
        SetProfilImg(index);
        MyRankingChangeImage(_txtUserName.text);
        // The icon comes from the local user's tier, not from the row's entry, so every row shows
        // the same icon; tier 13 or either the second or third toggle being on forces the tier 13
        // icon, the same condition SetProfilImg uses.
        if (MNUserData.instance._arenaMyInfo.result.pve_info.tier == 13 || CvsArena.instance._toggleArena[1].isOn || CvsArena.instance._toggleArena[2].isOn)
        {
            _imgTier.sprite = MNRes.instance.GetArenaTierIcon(13);
        }
        else
        {
            _imgTier.sprite = MNRes.instance.GetArenaTierIcon(MNUserData.instance._arenaMyInfo.result.pve_info.tier);
        }
        SetRaningImg(rank);
    }

    /// <summary>
    /// Ranks 1 to 3 show a medal, using rank minus one as the index into _sprRanking, so rank 2
    /// takes element 1; any higher rank hides the image.
    /// </summary>
    void SetRaningImg(int rank)
    {
        if (rank <= 3)
        {
            _imgRanking.gameObject.SetActive(true);
            _imgRanking.sprite = _sprRanking[rank - 1];
        }
        else
        {
            _imgRanking.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Changes the Image on this row's own GameObject, taking element 1 of _sprCellBg when the name
    /// matches the local nickname and element 0 otherwise.
    /// </summary>
    void MyRankingChangeImage(string name)
    {
        if (MNUserData.instance.nickname == name)
        {
            this.gameObject.GetComponent<Image>().sprite = _sprCellBg[1];
        }
        else
        {
            this.gameObject.GetComponent<Image>().sprite = _sprCellBg[0];
        }
    }

    /// <summary>
    /// Under the tier 13 or toggle condition, profile_img is treated as a card id whose "_00"
    /// thumbnail is shown; otherwise it indexes MNRes._TierProfil directly, except on the local
    /// user's row.
    /// </summary>
    void SetProfilImg(int index)
    {
        if (MNUserData.instance._arenaMyInfo.result.pve_info.tier == 13 || CvsArena.instance._toggleArena[1].isOn || CvsArena.instance._toggleArena[2].isOn)
        {
            // A zero in the entry shows the first tier-profile sprite, even on the local user's
            // row.
            if (CvsArena.instance._scArenaScroll.dataList[index].profile_img == 0)
            {                
                _imgProfil.sprite = MNRes.instance._TierProfil[0];
            }
            else
            {
                CardBasic CS;
                // On the local user's row the card comes from MNUserData.profile_img rather than
                // the entry, with zero again giving the first tier-profile sprite.
                if (_txtUserName.text.Equals(MNUserData.instance.nickname))
                {
                    if (MNUserData.instance.profile_img == 0)
                    {
                        _imgProfil.sprite = MNRes.instance._TierProfil[0];
                        return;
                    }
                    else
                    {
                        CS = MNSpecData.instance.GetCardData(MNUserData.instance.profile_img);
                        _imgProfil.sprite = MNRes.instance.GetThumSprite(CS.eCard.ToString() + "_00");
                        return;
                    }
                }
                    CS = MNSpecData.instance.GetCardData(CvsArena.instance._scArenaScroll.dataList[index].profile_img);
                _imgProfil.sprite = MNRes.instance.GetThumSprite(CS.eCard.ToString() + "_00");
            }
        }
        else
        {
            // The local user's row is drawn as a card thumbnail from MNUserData.profile_img here
            // too, with no zero check in this branch.
            if (_txtUserName.text.Equals(MNUserData.instance.nickname))
            {
                CardBasic CS = MNSpecData.instance.GetCardData(MNUserData.instance.profile_img);
                _imgProfil.sprite = MNRes.instance.GetThumSprite(CS.eCard.ToString() + "_00");
            }
            else
            {
                // An out-of-range value is logged and the default profile sprite is shown instead.
                if (CvsArena.instance._scArenaScroll.dataList[index].profile_img >= MNRes.instance._TierProfil.Length)
                {
                    Debug.Log(CvsArena.instance._scArenaScroll.dataList[index].nickname);
                    Debug.Log(CvsArena.instance._scArenaScroll.dataList[index].rank);
                    Debug.Log(CvsArena.instance._scArenaScroll.dataList[index].profile_img);
                    _imgProfil.sprite = MNRes.instance._TierProfil[0];
                    return;
                }

                // A value from 0 up to _TierProfil.Length minus one picks that sprite, so 2 shows
                // element 2.
                _imgProfil.sprite = MNRes.instance._TierProfil[CvsArena.instance._scArenaScroll.dataList[index].profile_img];

            }
        }
    }

}
