/*
 * UICard shows a battle card bound to a CardData and a UICardSlot. Init resets the pooled visual
 * state and links card and slot both ways. SetStarUI and RefreshThum pick the star, rank and
 * thumbnail sprites, and merge visuals are chosen by star count. SlotSwap moves the card to
 * another slot, with or without a tween, and RemoveCard unlinks everything and returns the
 * GameObject to the "UICard" pool.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public partial class UICard : MonoBehaviour
{
	private void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
		_thumTransform = _imgThum.transform;
		_transform = transform;
		_gameObject = gameObject;
	}


    public void Init(CardData cardData, UICardSlot slot = null)
    {
        if (MNSpecData.instance.GetCardData(cardData._eCard) != null)
            _imgPattern.sprite = MNRes.instance.GetRatePatternSprite(GameUtils.GetPatternType(MNSpecData.instance.GetCardData(cardData._eCard).race));

        // Cards come back from the pool, so Init puts these effect and merge objects into a known
        // state before reuse.
        _imgMergeEffect[0].SetActive(true);
        _imgMergeEffect[1].SetActive(true);
        _notTouch = true;
        _effectIdx = 0;
        _imgMerge[0].SetActive(false);
        _imgMerge[1].SetActive(false);
        _imgMergeLine.gameObject.SetActive(false);

        _cardData = cardData;
        _slot = slot;

        if(slot != null)
            slot._uiCard = this;
        SetStarUI(_cardData._star);

        // The thumbnail's X scale takes the sign of _uiDirection so the art faces the current
        // side; its Y scale is kept.
        _thumTransform.localScale = new Vector2(MNSpecData.instance._uiDirection, _thumTransform.localScale.y);

        MGSound.instance.playEff("tws_sfx_ingame_card_move");

        _imgStar.gameObject.SetActive(!(cardData._eCard == eCard.WildCard));

    }

    public void RefreshThum()
    {
        // A star-specific name is tried first: star 3 gives "<card>_02". If it is not found,
        // "<card>_00" is tried, then the bare card name.
        Sprite thumSprite = MNRes.instance.GetThumSprite(_cardData._eCard.ToString() + "_0" + (_cardData._star - 1));

        if (thumSprite == null)
        {
            thumSprite = MNRes.instance.GetThumSprite(_cardData._eCard.ToString() + "_00");
        }

        if (thumSprite == null)
        {
            Sprite newThum = MNRes.instance.GetThumSprite(_cardData._eCard.ToString());
            _imgThum.sprite = newThum;
            thumSprite = newThum;
        }

        _imgThum.sprite = thumSprite;
        _goFxWildLoop.SetActive(_cardData._eCard == eCard.WildCard);

        if (_cardData._eCard == eCard.WildCard)
        {
            _imgRateBg.gameObject.SetActive(false);
        }
        else
        {
            _imgRateBg.gameObject.SetActive(true);
        }
    }

    public void RefreshUI()
    {
        SetStarUI(_cardData._star);
        _imgMergeEffect[0].SetActive(true);
        _imgMergeEffect[1].SetActive(true);        
        // Star 1 shows no merge marker; star 2 shows _imgMerge[0] and star 3 shows _imgMerge[1].
        if (_cardData._star != 1)
        {
            OffMergeEffect();
            _imgMerge[_cardData._star - 2].SetActive(true);
        }
        else
        {
            OffMergeEffect();
        }
    }

    public void OnMergeEffec()
    {
        for (int i = 0; i < _goCardMerge.Length; i++)
        {
            _goCardMerge[i].SetActive(false);
        }
        // Star 2 selects _goCardMerge[0]. The sequence callback hides all of them again after 2.5
        // seconds, and SetAsLastSibling draws the card above its siblings meanwhile.
        _goCardMerge[_cardData._star - 2].SetActive(true);

        var seq = DOTween.Sequence();
        seq.InsertCallback(2.5f, () =>
        {
            for (int i = 0; i < _goCardMerge.Length; i++)
            {
                _goCardMerge[i].SetActive(false);
            }
        });
        _transform.SetAsLastSibling();
    }

    public void OffMergeEffect()
    {
        _imgMerge[0].SetActive(false);
        _imgMerge[1].SetActive(false);
        for (int i = 0; i < _goCardMerge.Length; i++)
        {
            _goCardMerge[i].SetActive(false);
        }
    }

    public void SetStarUI(int starCnt)
    {
        _imgStar.gameObject.SetActive(!(_cardData._eCard == eCard.WildCard));
        _imgStar.sprite = MNRes.instance.GetStarSprite(starCnt - 1);
        
        if (MNSpecData.instance.GetCardData(_cardData._eCard) != null)
        {
            _imgRateBg.sprite = MNRes.instance.GetRateBgSprite(
                  MNSpecData.instance.GetCardData(_cardData._eCard).rank - 1);
        }
        // RefreshThum runs last so the thumbnail and wild card visuals follow every star change.
        RefreshThum();
    }

    public void SlotSwap(UICardSlot slot, bool beforeSlotRemove = true, bool ani = true)
    {
        // With beforeSlotRemove false, the previous slot's _have and _uiCard are left as they are.
        if (beforeSlotRemove)
        {
            _slot._have = false;
            _slot._uiCard = null;
        }
        _slot = slot;
        _slot._have = true;
        _slot._uiCard = this;
        _transform.localScale = new Vector3((float)MNSpecData.instance._uiDirection, 1f, 1f);
        if (ani)
        {
            _transform.SetAsLastSibling();
            // Moves to the negated local X of the target slot in 0.2 s, then shakes the scale. The
            // scale is reset after each tween so the mirrored scale ends exact.
            _transform.DOLocalMoveX(-_slot._transform.localPosition.x, 0.2f).SetEase(Ease.InCubic).OnComplete(() => {

                _transform.localScale = new Vector3((float)MNSpecData.instance._uiDirection, 1f, 1f);

                _transform.DOShakeScale(0.7f, 0.1f, 10, 90, true).SetEase(Ease.InCubic).OnComplete(() =>
                {

                    _transform.localScale = new Vector3((float)MNSpecData.instance._uiDirection, 1f, 1f);
                });
            });
        }
        else
        {
            // Without animation the card snaps to the slot's world X and keeps its Y.
            _transform.position = new Vector2(_slot._transform.position.x, _transform.position.y);
        }

        RefreshUI();
    }


    public void RemoveCard()
    {
        _imgMergeEffect[0].SetActive(false);
        _imgMergeEffect[1].SetActive(false);
        OffMergeEffect();

        _slot._have = false;
        _slot._uiCard = null;
        // The card is removed from the battle card list and the canvas rect list before _cardData
        // is cleared, since Remove uses that reference.
        MNBattle.instance._myCardList.Remove(_cardData);
        CvsBattle.instance._cardListRT.Remove(_rectTransform);
        _cardData = null;

        MNObjectPool.Instance.PushToPool("UICard", _gameObject);
    }
}
