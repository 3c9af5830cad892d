/*
 * Fills a profile thumbnail from card data. Every overload without a sprite resolves the thumbnail
 * and rank background through MNRes, and the overloads taking an action also hook the button.
 */
using UnityEngine;
using UnityEngine.Events;

public partial class UIProfileThum : MonoBehaviour
{
    private void Awake()
    {
        _transform = transform;
    }

    public void Init(int profileIdx)
    {
        // Index 0 falls back to card 1.
        if (profileIdx == 0)
        {
            profileIdx = 1;
        }
        Init(MNSpecData.instance.GetCardData(profileIdx));
    }
    public void Init()
    {
        Init(MNSpecData.instance.GetCardData(MNUserData.instance.profile_img));
    }

    public void Init(CardBasic cardBasic, UnityAction action)
    {
        _idx = cardBasic.index;
        // General units use the card name as the sprite key; other types append "_00".
        if(cardBasic.type == eUnitType.General)
        {
            _imgThum.sprite = MNRes.instance.GetThumSprite(cardBasic.eCard.ToString());
        }
        else
        {
            _imgThum.sprite = MNRes.instance.GetThumSprite(cardBasic.eCard + "_00");
        }
        
        // Rank is 1-based here: rank 1 picks background 0.
        _imgBg.sprite = MNRes.instance.GetRateBgSprite(cardBasic.rank - 1);
        _imgThum.SetNativeSize();
        // Listeners accumulate, so calling Init again adds another handler without removing the
        // first.
        _btn.onClick.AddListener(action);
    }

    public void Init(int idx, Sprite sprite ,UnityAction action)
    {
        _idx = idx;
        _btn.onClick.AddListener(action);
        _imgThum.sprite = sprite;
        _imgThum.SetNativeSize();
    }

    public void Init(CardBasic cardBasic)
    {
        _idx = cardBasic.index;
        if (cardBasic.type == eUnitType.General)
        {
            _imgThum.sprite = MNRes.instance.GetThumSprite(cardBasic.eCard.ToString());
        }
        else
        {
            _imgThum.sprite = MNRes.instance.GetThumSprite(cardBasic.eCard + "_00");
        }
        _imgThum.SetNativeSize();
        _imgBg.sprite = MNRes.instance.GetRateBgSprite(cardBasic.rank - 1);
    }
}
