/*
 * Runs the dropdown that chooses which mode (1 to 4) the stage map shows. The isSpread flag
 * switches between the expanded option list and the collapsed selected button, and RefreshAll
 * redraws whichever is current. Unless it is told otherwise, RefreshAll then has CvsStage rebuild
 * the map. Each mode button checks GetLastModeIndex to block locked modes, switches the view mode
 * through GameUtils, flips isSpread and redraws.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SpriteEnum;

public partial class ModeSelectGroup : MonoBehaviour
{
	void Awake()
	{
		// This wiring indexes four entries, so _btnModeSelect needs at least four buttons.
		_btnSelected.onClick.AddListener( OnClickSelected );
		_btnModeSelect[0].onClick.AddListener( OnClickModeSelectNormal ); 
		_btnModeSelect[1].onClick.AddListener( OnClickModeSelectHard ); 
		_btnModeSelect[2].onClick.AddListener( OnClickModeSelectExtreme ); 
		_btnModeSelect[3].onClick.AddListener( OnClickModeSelectMaster ); 
	}

	void OnEnable()
	{
		RefreshAll();
	}


	public void GatherButtons()
	{
		isSpread = false;
		RefreshAll();
	}

	public void OnClickSelected()
	{
		MGSound.instance.playEff( "tws_sfx_lobby_click" );
		isSpread = !isSpread;

		// Passing false means that just opening or closing the list does not rebuild the map.
		RefreshAll( false );
	}

	void RefreshAll( bool updateMap = true )
	{
		if( _selectBtnArea != null )
		{
			_selectBtnArea.SetActive( isSpread );
		}


		if( isSpread )
		{

            // Only the first two mode buttons appear when expanded; buttons 3 and 4 stay hidden
            // even if their modes are unlocked.
            for (int i = 0; i < _btnModeSelect.Length; i++)
            {
	            if (i < 2)
	            {
		            _btnModeSelect[i].gameObject.SetActive(true);
	            }
	            else
	            {
		            _btnModeSelect[i].gameObject.SetActive(false);
	            }
            }

			// Opening the list clears the just-cleared stage, so LevelBall does not replay its
			// opening effects on a later refresh.
			CvsStage.newClearedLevel = 0;

			if( _arrowIcon != null )
			{
				// A negative y scale flips the arrow upward; taking Abs first gives the same
				// result however often this runs.
				_arrowIcon.localScale = new Vector2( _arrowIcon.localScale.x, Mathf.Abs( _arrowIcon.localScale.y ) * -1f );
			}

			for( int i=0; i < 2; i++ ) 
			{
				// Button i is unlocked when i < min(2, last mode index): a last mode of 1 unlocks
				// only button 0, and a last mode of 3 unlocks both.
				if( i < Mathf.Min( 2, MNUserData.instance.GetLastModeIndex() ) )
				{
					_btnModeSelect[i].transform.Find( "icon_lock" ).gameObject.SetActive( false );
					_btnModeSelect[i].GetComponent<Image>().color = Color.white;
					_btnModeSelect[i].transform.Find("txt").GetComponent<Text>().color = Color.white;
					// Button i stands for mode i+1, so the check mark goes on the button of the
					// mode now viewed.
					if( i + 1 == CvsStage.currentViewMode ) //현재표기중인 모드
					{
						_btnModeSelect[i].transform.Find("icon_check").gameObject.SetActive(true);
					}
					else
					{
						_btnModeSelect[i].transform.Find("icon_check").gameObject.SetActive(false);
					}
				}
				else
				{
					_btnModeSelect[i].transform.Find( "icon_lock" ).gameObject.SetActive( true );
					_btnModeSelect[i].GetComponent<Image>().color = ( Color.gray );
					_btnModeSelect[i].transform.Find("txt").GetComponent<Text>().color = Color.gray;
					_btnModeSelect[i].transform.Find("icon_check").gameObject.SetActive(false);
				}
            }
		}
		else
		{
			if (_arrowIcon != null)
			{
				_arrowIcon.localScale = new Vector2(_arrowIcon.localScale.x, Mathf.Abs(_arrowIcon.localScale.y));
			}

			for (int i = 0; i < _btnModeSelect.Length; i++)
			{
				_btnModeSelect[i].gameObject.SetActive(false);
			}

			// The yellow sprite stays in place for any view mode outside 1 to 4.
			Sprite btnSelectedSprite = ResourceLoader.LoadSprite(SpriteName.img_btn_yellow_s);
			int mode = CvsStage.currentViewMode;

			switch (mode)
			{
				case 1:
					btnSelectedSprite = ResourceLoader.LoadSprite(SpriteName.img_btn_basic_02_s);
					Sprite defaultModeImage = ResourceLoader.LoadSprite(SpriteName.img_icon_mode_00);
					if (modeImage != null)
					{
						modeImage.sprite = defaultModeImage;
					}
					break;
				case 2:
					btnSelectedSprite = ResourceLoader.LoadSprite(SpriteName.img_btn_blue_s);
					if (modeImage != null)
					{
						modeImage.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_mode_01);
					}
					break;
				case 3:
					btnSelectedSprite = ResourceLoader.LoadSprite(SpriteName.img_btn_purple_s);
					if (modeImage != null)
					{
						modeImage.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_mode_02);
					}
					break;
				case 4:
					btnSelectedSprite = ResourceLoader.LoadSprite(SpriteName.img_btn_red_s);
					if (modeImage != null)
					{
						modeImage.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_mode_03);
					}
					break;
			}

			_btnSelected.GetComponent<Image>().sprite = btnSelectedSprite;

			// Text ids 115 to 118 pair with modes 1 to 4, and any other mode falls back to 115.
			int num = 115;

			if (CvsStage.currentViewMode == 2)
			{
				num = 116;
			}
			else if (CvsStage.currentViewMode == 3)
			{
				num = 117;
			}
			else if (CvsStage.currentViewMode == 4)
			{
				num = 118;
			}

			_btnSelected.GetComponentInChildren<Text>().text = MNSpecData.instance.GetText(num);
		}

		if( updateMap )
		{
			CvsStage.instance.RefreshAll();
		}
		
	}

	public void OnClickModeSelectNormal()
	{
		MGSound.instance.playEff( "tws_sfx_lobby_click" );
		// Mode 1 is never gated.
		GameUtils.SetCurrentViewAsMode( 1 );
		isSpread = !isSpread;
		RefreshAll();
	}

	public void OnClickModeSelectHard()
	{
		MGSound.instance.playEff("tws_sfx_lobby_click");
		// Hard needs a last mode index of at least 2; otherwise an alert shows and the list stays
		// open.
		if ( MNUserData.instance.GetLastModeIndex() < 2 )
		{
			MNRes.instance.ShowSimpleAlert( MNSpecData.instance.GetText( 573 ) );
			return;
		}

		GameUtils.SetCurrentViewAsMode( 2 );
		isSpread = !isSpread;
		RefreshAll();
	}

	public void OnClickModeSelectExtreme()
	{
		MGSound.instance.playEff( "tws_sfx_lobby_click" );
		if ( MNUserData.instance.GetLastModeIndex() < 3)
		{
			MNRes.instance.ShowSimpleAlert( MNSpecData.instance.GetText( 574 ) );
			return;
		}

		GameUtils.SetCurrentViewAsMode( 3 );
		isSpread = !isSpread;
		RefreshAll();
	}

	public void OnClickModeSelectMaster()
	{
		MGSound.instance.playEff("tws_sfx_lobby_click");
		if (MNUserData.instance.GetLastModeIndex() < 4)
		{
			MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(574));
			return;
		}

		GameUtils.SetCurrentViewAsMode(4);
		isSpread = !isSpread;
		RefreshAll();
	}
}
