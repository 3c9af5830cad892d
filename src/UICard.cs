/*
 * Presents one card in the battle hand. It binds a CardData to a UICardSlot, draws the card's star
 * and thumbnail, plays merge effects and animates moves between slots. The card and its slot point
 * at each other through _slot and the slot's _uiCard and _have fields; Init, SlotSwap and
 * RemoveCard keep both sides in step. Effect sorting orders come from the card's position in
 * CvsBattle's player card list. Moves are DOTween tweens tagged with an id built from the instance
 * id, and each repositioning or recycling path kills the running tween first. RemoveCard returns
 * the object to the "UICard" pool.
 */
using Spine.Unity;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class UICard : MonoBehaviour
{
	public CanvasGroup _cg;
	/// <summary>
	/// The card data.
	/// </summary>
	public CardData _cardData;
	/// <summary>
	/// The slot.
	/// </summary>
	public UICardSlot _slot;
	/// <summary>
	/// The thum image.
	/// </summary>
	public UnityEngine.UI.Image _imgThum;
	/// <summary>
	/// The star image.
	/// </summary>
	public UnityEngine.UI.Image _imgStar;
	/// <summary>
	/// The cool time image.
	/// </summary>
	public UnityEngine.UI.Image _imgCoolTime;
	/// <summary>
	/// The image merge effect.
	/// </summary>
	public GameObject[] _imgMergeEffect;
	/// <summary>
	/// Tier overlays: index 0 shows for star 2 and index 1 for star 3.
	/// </summary>
	public GameObject[] _imgMerge;
	/// <summary>
	/// The image rate background.
	/// </summary>
	public Image _imgRateBg;
	/// <summary>
	/// The thum transform.
	/// </summary>
	public Transform _thumTransform;
	/// <summary>
	/// The transform.
	/// </summary>
	public Transform _transform;
	/// <summary>
	/// The index of the effect.
	/// </summary>
	public int _effectIdx;
	/// <summary>
	/// The go card merge.
	/// </summary>
	public GameObject[] _goCardMerge;
	/// <summary>
	/// The rect transform.
	/// </summary>
	public RectTransform _rectTransform;
	/// <summary>
	/// The game object.
	/// </summary>
	public GameObject _gameObject;
	/// <summary>
	/// The next card.
	/// </summary>
	public bool _nextCard;
	/// <summary>
	/// The merge cool timer.
	/// </summary>
	[SerializeField]
	private UIMergeCoolTimer _mergeCoolTimer;

	// 조커 카드 확인
	public GameObject _goWildCard;
	public GameObject _goWildCardGauge;

	public ParticleSystemRenderer[] _mergeFx;
	public SpriteMask[] _spriteMask;

	/// <summary>
	/// Only cards in the player's list get orders, and each index claims three of them. For
	/// example, index 2 gives particles 36 and masks 35 to 37, while index 3 gives 39 and 38 to 40,
	/// so neighbouring ranges never overlap.
	/// </summary>
	public void RefreshMergeFxOrder()
	{
		if( CvsBattle.instance._cardListRT.Contains(_rectTransform) )
		{
			int order = 30 + (CvsBattle.instance._cardListRT.IndexOf(_rectTransform) * 3);

			for( int i=0; i<_mergeFx.Length; i++ )
			{
				_mergeFx[i].sortingOrder = order;
			}


			for( int i=0; i<_spriteMask.Length; i++ )
			{
				_spriteMask[i].frontSortingOrder = order+1;
				_spriteMask[i].backSortingOrder = order-1;
			}

		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Awake must run before Init, which relies on the cached _thumTransform and _transform.
		_rectTransform 	= GetComponent<RectTransform>();
		_thumTransform 	= _imgThum.transform;
		_transform		= transform;
		_gameObject		= gameObject;
	}

	/// <summary>
	/// Init the specified cardData and slot.
	/// </summary>
	/// <param name="cardData">Card data.</param>
	/// <param name="slot">Slot.</param>
	public void Init(CardData cardData, UICardSlot slot = null)
	{
		if(_cg != null)
			_cg.alpha = 1;

		// A pooled card may still be mid-move. The string id is the instance id joined with
		// "CardMove", matching the id SlotSwap sets.
		DOTween.Kill(GetInstanceID() + "CardMove");

		// _imgMergeEffect and _imgMerge each need at least two elements.
		_imgMergeEffect[0].SetActive(true);
		_imgMergeEffect[1].SetActive(true);
		_effectIdx = 0;

		_imgMerge[0].SetActive(false);
		_imgMerge[1].SetActive(false);

		if (_imgRateBg != null && cardData != null)
			_imgRateBg.sprite = MNRes.instance.GetRateBgSprite(MNSpecData.instance.GetCardData(cardData._eCard).rank - 1);

		_cardData 	= cardData;
		_slot		= slot;

		if (slot != null)
		{
			// Links the slot back to this card; the slot's _have flag is not touched here.
			slot._uiCard = this;
		}

		// SetStarUI reads _cardData, so Init needs a non-null cardData even though the checks
		// above allow null.
		SetStarUI(_cardData._star);

		MGSound.instance.playEff("tws_sfx_ingame_card_move");

		_imgStar.gameObject.SetActive(_cardData._eCard != eCard.WildCard);

		if (_nextCard)
        {
			_imgStar.gameObject.SetActive(false);
        }
        else
        {
			// _uiDirection sets the thumbnail's horizontal scale, so a negative value mirrors it;
			// the preview card keeps its own scale.
			_thumTransform.localScale 	= new Vector2(MNSpecData.instance._uiDirection, _thumTransform.localScale.y);
		}


		if ( _nextCard && _imgRateBg != null && cardData != null)
        {
			_imgRateBg.sprite = MNRes.instance.GetRateBgSmall(MNSpecData.instance.GetCardData(cardData._eCard).rank - 1);
        }



		// Wild cards are kept at unit scale, without mirroring.
		if (_cardData._eCard == eCard.WildCard)
			_transform.localScale = new Vector3(1, 1, 1);		
	}

	public void RefreshThum()
	{
		Sprite spr;

		// The key is the card name, then "_0", then star-1, so star 2 gives "<card>_01".
		spr = MNRes.instance.GetThumSprite(_cardData._eCard.ToString() + "_0" + (_cardData._star - 1));

		// 카드 넥스트는 전용 이미지를 사용한다
		if( _nextCard )
		{
			// The preview uses the "_s" key and also puts that sprite on the cool time image.
			string ui_key = _cardData._eCard.ToString() + "_s";
			spr = MNRes.instance.GetThumSprite(ui_key);

			_imgCoolTime.sprite = spr;
		}
		// 별이 없는 카드
		else
		{
			// When a star-specific sprite is missing, falls back to the "_00" key and then to the
			// bare card name.
			if(spr == null )
			{
				spr = MNRes.instance.GetThumSprite(_cardData._eCard.ToString() + "_00" );
			}
			
			
			if(spr == null )
			{
				spr = _imgThum.sprite = MNRes.instance.GetThumSprite(_cardData._eCard.ToString() );
			}
		}


		_imgThum.sprite = spr;		
	}

	/// <summary>
	/// Refreshs the UI.
	/// </summary>
	public void RefreshUI()
	{
		RefreshMergeFxOrder();

		// 별개수에 따라
		SetStarUI(_cardData._star);

		_imgMergeEffect[0].SetActive(true);
		_imgMergeEffect[1].SetActive(true);

		_imgMerge[0].SetActive( false );
		_imgMerge[1].SetActive( false );

		// Star 1 shows no overlay. Star 2 shows _imgMerge[0] and star 3 shows _imgMerge[1], so
		// star must be 1 to 3 here.
		if( _cardData._star != 1 )
		{
			_imgMerge[_cardData._star-2].SetActive( true );
		}
	}

	/// <summary>
	/// Ons the merge effect.
	/// </summary>
	public void OnMergeEffect()
	{
		// Wild cards play no merge effect.
		if( _cardData._wildCard )
			return;

		RefreshMergeFxOrder();

		for ( int i=0; i<_goCardMerge.Length; i++)
			_goCardMerge[i].SetActive(false);

		// Needs star 2 or more, since star 1 would give index -1. The untagged sequence below
		// hides every effect 2.5 s later, and later calls do not cancel it.
		_goCardMerge[_cardData._star - 2].SetActive(true);

		// pause
		DOTween.Sequence()
			.InsertCallback( 2.5f, ()=>
			{
                for ( int i=0; i<_goCardMerge.Length; i++)
                    _goCardMerge[i].SetActive(false);

            } );




		// Moving to the last sibling draws this card above its neighbours while the effect plays.
		_transform.SetAsLastSibling();

		if( _cardData._star == 2 )
			MGSound.instance.playEff("tws_sfx_ingame_card_tierup_02");
		else if( _cardData._star == 3 )
			MGSound.instance.playEff("tws_sfx_ingame_card_tierup_03");
	}

	public void OffMergeEffect()
	{
		if (_cardData._wildCard)
			return;

		_imgMerge[0].SetActive(false);
		_imgMerge[1].SetActive(false);

		for ( int i=0; i<_goCardMerge.Length; i++)
			_goCardMerge[i].SetActive(false);
	}
	/// <summary>
	/// Starts the merged cool time.
	/// </summary>
	public void StartMergedCoolTime(bool mergedByWildcard)
	{
		_mergeCoolTimer.StartCoolTimer(_cardData._star, mergedByWildcard);
	}

	public bool RunningMegedCoolTime()
	{
		// A card without data reports true, the same as a running cool time.
		if(_cardData == null)
			return true;
		// Wild cards never report a cool time.
		if (_cardData._wildCard)
			return false;

		return _mergeCoolTimer.RunningCoolTime();
	}

	public void SetStarUI(int starCnt)
	{
		_imgStar.gameObject.SetActive(_cardData._eCard != eCard.WildCard);

		if (_nextCard)
		{
			_imgStar.gameObject.SetActive(false);
		}

		// Star sprites are looked up 0-based, so star 1 uses index 0. RefreshThum follows because
		// the thumbnail key also depends on the star.
		_imgStar.sprite = MNRes.instance.GetStarSprite(starCnt - 1);

		RefreshThum();
	}

	public void OnActiveWildCard(bool active)
	{
		_goWildCard.SetActive(active);
		_goWildCardGauge.SetActive(!active);

		// Resets scale to 1 on both axes, dropping any mirroring from _uiDirection.
		_transform.localScale = new Vector3(1, 1, 1);		
	}

	/// <summary>
	/// Slots the swap.
	/// </summary>
	/// <param name="slot">Slot.</param>
	/// <param name="beforeSlotRemove">If set to <c>true</c> before slot remove.</param>
	public void SlotSwap(UICardSlot slot, bool beforeSlotRemove = true, bool ani = true)
	{
		// Pass false when there is no previous slot to release; otherwise _slot must be non-null.
		if(beforeSlotRemove)
		{
			_slot._have 	= false;
			_slot._uiCard   = null;
		}

		_slot 			= slot;
		_slot._have 	= true;
		_slot._uiCard  	= this;

		// Stops any earlier move so two tweens never drive the position at once.
		DOTween.Kill(GetInstanceID() + "CardMove");

		if( _cardData != null && _cardData._eCard == eCard.WildCard )
			_transform.localScale = new Vector3(1, 1, 1);
		else 
			_transform.localScale = new Vector3(MNSpecData.instance._uiDirection, 1, 1);



		if(ani)
		{
			_transform.SetAsLastSibling();
			// Only X is tweened, over 0.2 s; the non-animated path below copies the full local
			// position instead.
			_transform.DOLocalMoveX( _slot._transform.localPosition.x, 0.2f).SetId(GetInstanceID() + "CardMove").SetEase(Ease.InCubic).OnComplete(()=>
			{
				_transform.localScale = new Vector3(MNSpecData.instance._uiDirection, 1, 1);

				if( _cardData != null && _cardData._eCard == eCard.WildCard )
					_transform.localScale = new Vector3(1, 1, 1);



				// Scale is restored both before and after the shake, so wild cards end at 1 and
				// other cards at _uiDirection.
				_transform.DOShakeScale( 0.7f, 0.1f, 10, 90, true).SetEase(Ease.InCubic).OnComplete(()=>
				{
					_transform.localScale = new Vector3(MNSpecData.instance._uiDirection, 1, 1);

					if( _cardData != null && _cardData._eCard == eCard.WildCard )
						_transform.localScale = new Vector3(1, 1, 1);

				});

			}) ;
		}
		else
		{
			_transform.SetAsLastSibling();
			_transform.localPosition = _slot._transform.localPosition;
		}

		// Runs immediately, before the tween finishes, so sorting orders and overlays update at
		// once.
		RefreshUI();
	}

	/// <summary>
	/// Removes the card.
	/// </summary>
	/// <param name="teamType">Team type.</param>
	public void RemoveCard(eTeamType teamType = eTeamType.My)
	{
		DOTween.Kill(GetInstanceID() + "CardMove");

		_imgMergeEffect[0].SetActive(false);
		_imgMergeEffect[1].SetActive(false);
		OffMergeEffect();

		// Requires _slot to be set; the slot is marked empty before the card leaves.
		_slot._have = false;
		_slot._uiCard = null;

		if(_cardData != null)
		{
			// The team decides which battle list and rect list lose this card; only the player's
			// rect list feeds RefreshMergeFxOrder.
			if( teamType == eTeamType.My )
			{
				MNBattle.instance._myCardList.Remove(_cardData);
				CvsBattle.instance._cardListRT.Remove(_rectTransform);
            }
            else
            {
				MNBattle.instance._enemyCardList.Remove(_cardData);
				CvsBattle.instance._cardListEnemyRT.Remove(_rectTransform);
			}
		}

		_cardData = null;

		// Data is cleared before pooling, so RunningMegedCoolTime returns true for a recycled card
		// until Init runs again.
		MNObjectPool.Instance.PushToPool("UICard", _gameObject);
	}
}
