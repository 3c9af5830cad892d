/*
 * Drives one reward-box slot. Awake wires the buttons, reads the purchase state of slots 5 and 6,
 * loads their price and shows either the lock or the box. Update polls MNUserData each frame to
 * show a countdown, a ready-to-open box or an empty slot. OnClickReceive either opens an info
 * popup while the timer runs or sends an open request, and DoAfterProtocol then empties a normal
 * slot's data. Normal slots read the per-index lists, and the other type reads the free box time
 * and refresh index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SpriteEnum;
using DG.Tweening;

public partial class UIBox : MonoBehaviour
{
	void SetPrice()
	{
		if( _slotPrice == null ) return;
		for ( int i=0; i<MNSpecData.instance._shopInfoList.Count ; i++ )
		{
			// Slot 5 uses shop entry 27 and any other slot uses 28; if no entry matches, _shopInfo
			// and the price text stay unchanged.
			if ( MNSpecData.instance._shopInfoList[i].Idx == ( idx == 5 ? 27 : 28 ) )
			{
				_shopInfo = MNSpecData.instance._shopInfoList[i];
				_slotPrice.text = _shopInfo.Price.ToString();
				break;
			}
		}
	}

	void SetState()
	{
		// Slots other than 5 and 6 keep -1, and RefreshBox shows the lock for any state except 1.
		_state = -1;
		if ( idx == 5 ) _state = MNUserData.instance._userBox6State;
		if ( idx == 6 )
		{
			_state = MNUserData.instance._userBox7State;
			// Slot 6's buy button shows only once slot 5's box state is 1.
			_btnSlotBuy.gameObject.SetActive( MNUserData.instance._userBox6State == 1 );
		}
	}

	public void OnClickSlotBuy()
	{
		// With too few jewels, the charge popup opens instead of a purchase request being sent.
		if ( MNUserData.instance.jewel < _shopInfo.Price )
		{
			PopupGoldJewelCharge popup = MNUI.instance.OnActiveCanvas( eCanavs.PopupGoldJewelCharge, true ) as PopupGoldJewelCharge;
			popup.Init( 10501 );
		}
		else
		{
			// The callback runs after the purchase response, marks the slot bought locally and
			// swaps the lock for the box.
			MNNetwork.instance.Protocol_game_buy_product_Req( _shopInfo.Idx, _shopInfo.PdtType, _shopInfo.ItemType, _shopInfo.ItemIdx, () => //구매 결과 패킷 받은 후 실행하는 콜백 ( return packet 후 실행 )
			{
				if ( idx == 5 ) MNUserData.instance._userBox6State = 1;
				if ( idx == 6 ) MNUserData.instance._userBox7State = 1;
				_state = 1;
				RefreshBox(); 
			});
			// The request only enters the protocol queue, and this call sends the first queued
			// packet.
			MNNetwork.instance.SendFirstPacketInProtocolQueue();
		}
	}

	void Awake()
	{
		_btnReceive.onClick.AddListener( OnClickReceive );
		_btnJewelOpen.onClick.AddListener( OnClickReceive );
		if( _btnSlotBuy != null )
			_btnSlotBuy.onClick.AddListener( OnClickSlotBuy );
		SetState();
		if ( idx == 5 || idx == 6 )SetPrice();
		RefreshBox();
	}

	public void OnClickJewelOpen()
	{
		
	}

	public void OnClickReceive()
	{
		if( type == UIBoxType.NORMAL )
		{
			// -1 means the slot holds no box, so the click does nothing.
			if( MNUserData.instance._userBoxIdxList[idx] != -1 )
			{
				// While time remains, the info popup opens; at zero, an open request with slot
				// type 0 is sent.
				if( GameUtils.GetRemainTimeBoxOpen( idx ) > 0 )
				{
					PopupRewardBoxInfo.boxIndex = MNUserData.instance._userBoxIdxList[idx];
					PopupRewardBoxInfo.idx = idx;
					MNUI.instance.OnActiveCanvas( eCanavs.PopupRewardBoxInfo );
				}
				else
				{
					PopupBoxRewardCommon.boxIndex = MNUserData.instance._userBoxIdxList[idx];
					MNNetwork.instance.Protocol_reward_open_box_slot_Req( idx, 0, DoAfterProtocol ); //일반 슬릇 오픈 ( idx에 리워드 들어있음)
					MNNetwork.instance.SendFirstPacketInProtocolQueue();
				}
			}
		}
		else
		{
			// The refresh box opens only when its remaining time is exactly 0, using slot type 1.
			if ( GameUtils.GetRemainTimeRefreshBoxOpen() == 0 )
			{
				PopupBoxRewardCommon.boxIndex = MNUserData.instance._userRefreshIdx;
				MNNetwork.instance.Protocol_reward_open_box_slot_Req( idx, 1, DoAfterProtocol ); //리프레쉬 슬릇 오픈 ( idx에 리워드 들어있음)
				MNNetwork.instance.SendFirstPacketInProtocolQueue();
			}
		}
	}

	void DoAfterProtocol()
	{
		if(type == UIBoxType.NORMAL)
		{
			// Index 0 with time -1 falls into Update's empty-slot branch on the next frame.
			MNUserData.instance._userBoxIdxList[idx] = 0;
			MNUserData.instance._userBoxTimeList[idx] = -1;
		}
	}

	public void RefreshBoxImage()
	{
		if(type == UIBoxType.NORMAL)
		{
			SpecBoxInfo specBoxInfo = MNSpecData.instance.GetSpecBoxInfo( MNUserData.instance._userBoxIdxList[idx] );
			if(specBoxInfo != null )
			{
				Sprite sprite = ResourceLoader.LoadBoxSpriteByIndex( specBoxInfo.BoxImg );
				if(sprite != null)
				{
					_imgBox.sprite = sprite;
				}
			}
		}
	}

	void RefreshBox()
	{
		if( _goLock != null )_goLock.SetActive( _state != 1 );
		if( _goBox != null )_goBox.SetActive( _state == 1 );
	}

	void Update()
	{
		if ( _txtSlot != null ) 
			_txtSlot.SetActive( !_goGroup.activeSelf );
		if ( _txtLock != null )
		{
			_txtLock.SetActive( MNUserData.instance._userBox6State != 1 );
		}
		if ( idx == 6 && _btnSlotBuy != null )
		{
			_btnSlotBuy.gameObject.SetActive( MNUserData.instance._userBox6State == 1 );
		}
		// A locked slot updates only its texts and the slot 6 buy button, then stops.
		if( _goLock != null && _goLock.activeSelf ) 
			return; // 락 상태일 경우는 리턴

		// While this slot's effect is showing, the slot is drawn empty.
		if( CvsTopBar.effectShowingIndex == idx && type == UIBoxType.NORMAL ) // 이펙트가 남아있을 경우엔 remove 해야됨, -> ondisable 에서 코루틴 close
		{
			_goGroup.SetActive( false );
			_goSlotTxt.SetActive( true );
			_txtTime.text = string.Empty;
			_time = 0f;
			_btnReceive.gameObject.SetActive( false );
			_goOutGlow.SetActive( false );
		}
		else if( type == UIBoxType.NORMAL )
		{
			if( MNUserData.instance._userBoxTimeList[idx] > 0 ) //보상중
			{
				_goOutGlow.SetActive( false );
				_txtTime.text = Util.GetReplaceTime3( MNUserData.instance._userBoxTimeList[idx] );
				_goGroup.SetActive( true );
				_goSlotTxt.SetActive( false );
				_btnReceive.gameObject.SetActive(false);
				// The gem cost is recomputed from the remaining time on every frame.
				_txtGem.text = GameUtils.GetJewelCostForBoxOpen( MNUserData.instance._userBoxTimeList[idx] ).ToString();
				RefreshBoxImage();
			}
			else if( MNUserData.instance._userBoxTimeList[idx] == 0 && MNUserData.instance._userBoxIdxList[idx] != 0 ) //보상수령 ( 종료 시간 0 / 인덱스 0 == 결과물 수령이 완료된 상태이며 다시 활성화 시켜주면 안됨 )
			{
				_goOutGlow.SetActive( true );
				_goSlotTxt.SetActive( false );
				_goGroup.SetActive( true );
				_txtTime.text = string.Empty;
				_time = 0f;
				_btnReceive.gameObject.SetActive( true );
				RefreshBoxImage();
			}
			else //빈 슬롯
			{
				_goGroup.SetActive( false );
				_goSlotTxt.SetActive( true );
				_txtTime.text = string.Empty;
				_time = 0f;
				_btnReceive.gameObject.SetActive( false );
				_goOutGlow.SetActive( false );
			}
		}
		else // 갱신박스
		{
			// When the free time is 0 but the refresh index is also 0, neither branch runs and the
			// previous display stays.
			if( MNUserData.instance._userFreeBoxTime > 0 )
			{
				_goOutGlow.SetActive( false );
				_txtTime.text = Util.GetReplaceTime3( MNUserData.instance._userFreeBoxTime );
				_goGroup.SetActive( true );
				_goSlotTxt.SetActive( false );
				_btnReceive.gameObject.SetActive( false );
			}
			else if( MNUserData.instance._userFreeBoxTime == 0 && MNUserData.instance._userRefreshIdx != 0  )
			{
				_goOutGlow.SetActive( true );
				_goSlotTxt.SetActive( false );
				_goGroup.SetActive( true );
				_txtTime.text = string.Empty;
				_time = 0f;
				_btnReceive.gameObject.SetActive( true );
			}
		}
	}
}
