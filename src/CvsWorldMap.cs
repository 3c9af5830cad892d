/*
 * World map full screen that manages a difficulty dropdown, a list of episode cells and an unlock
 * banner. Awake registers the singleton, hides the overlays and fills an empty dropdown with four
 * difficulty names. It then selects the lower of the highest unlocked and the current difficulty.
 * Changing the dropdown either rejects a locked difficulty with an alert or re-initialises every
 * episode cell. ShowUnlockFx plays a banner announcing a new difficulty or episode while a touch
 * lock blocks input.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

using UnityEngine.UI;
using JsonFx.Json;

/// <summary>
/// The World Map Canvas.
/// </summary>
public class CvsWorldMap : FullScreen
{
	/// <summary>
	/// Singleton
	/// </summary>
	public static CvsWorldMap instance;

	/// <summary>
	/// The list of CellEpisode.
	/// </summary>
	public List<CellEpisode> _cellEpiList = new List<CellEpisode>();

	public Dropdown _diffDropDown;

	public CanvasGroup _cgUnlock;
	public Transform _tsUnlock;
	public Transform _tsStartPos;
	public GameObject _goBlind;
	public GameObject _goTouchLock;


	public Text _txtUnlock;

	/// <summary>
	/// Refreshes the cell episode lists.
	/// </summary>
	public void RefreshCells()
	{
		for(int i=0; i<_cellEpiList.Count; i++)
		{
			_cellEpiList[i].Init();
		}
	}



	public void ShowUnlockFx( int test = -1 )
	{
		// 아직 해금된 스테이지가 없으면 패스
		if( MNSpecData.instance._stageRewardList.Count <= MNUserData.instance.last_stage )
		{
			return;
		}

		// The touch lock stays on until the fade, and any dropdown animation that follows it, has
		// finished.
		_goTouchLock.SetActive(true);
		_goBlind.SetActive( true );
		_tsUnlock.localPosition = _tsStartPos.localPosition; 
		_goBlind.SetActive( true );
		_tsUnlock.gameObject.SetActive( true );


		// UnlockFx
		int epi = MNSpecData.instance._stageData.Episode;
		// Difficulty is stored 1-based, so diff is 0-based and diff+1 is the next difficulty's
		// dropdown index.
		int diff = MNSpecData.instance._stageData.Difficulty-1;

		bool newDiff = false;
		// 새로운 난이도
		if( (MNUserData.instance.last_stage % 80 == 0 && diff != 3) || test == 1 )
		{
			// Example: last_stage 160 with diff 1 takes option 2's text as the name of the
			// unlocked difficulty.
			string strDiff = _diffDropDown.options[diff+1].text;
			_txtUnlock.text = string.Format( MNSpecData.instance.GetText( 1695 ), strDiff );
			newDiff = true;
		}
		// 새로운 에피소드
		else if( diff != 3 || MNUserData.instance.last_stage % 80 != 0 || test == 2 )
		{
			string strEpi = string.Format("<size=25><color=Orange>{0}. </color></size>{1}", Util.ConvertRomaNumber(epi+1), MNSpecData.instance.GetText("Episode_" + (epi+1)) );
			_txtUnlock.text = string.Format( MNSpecData.instance.GetText( 1711 ), strEpi );
		}

		

		float delay = 2.5500002f;
		float pauseTime = 1f;


		_cgUnlock.alpha = 1f;
		// SetUpdate(true) makes these tweens run on unscaled time, so they still play when
		// Time.timeScale is zero.
		_tsUnlock.DOLocalMoveY( _tsStartPos.localPosition.y + 50f, delay ).SetUpdate(true);
		// The banner rises 50 units over 2.55 s. Its alpha holds at 1 for 1 s, then fades to 0
		// over 2.65 s, ending at 3.65 s.
		DOTween.To(()=> _cgUnlock.alpha, x=> _cgUnlock.alpha = x, 0f, delay + 0.1f ).SetDelay(pauseTime).OnComplete(()=>
		{
			_goBlind.SetActive( false );
			_tsUnlock.gameObject.SetActive( false );


			if( newDiff == true )
			{
				_diffDropDown.Show();

				// The list stays open for 0.5 s. Then the new difficulty is selected, the list
				// closes and input is unlocked.
				DOTween.Sequence().InsertCallback(0.5f, ()=>
				{
					_diffDropDown.value = diff+1;
					_diffDropDown.RefreshShownValue();
					_diffDropDown.Hide();
					_goTouchLock.SetActive(false);
				}).SetUpdate(true);
			}
			else
			{
				_goTouchLock.SetActive(false);
			}
		}).SetUpdate(true);

	}

	public override void Awake()
	{
		instance = this;

		_goTouchLock.SetActive(false);

		_goBlind.SetActive( false );
		_tsUnlock.gameObject.SetActive( false );



		base.Awake();

		// 셋업이 안되어 있으면
		if( _diffDropDown.options.Count == 0 )
		{
			Dropdown.OptionData option1 = new Dropdown.OptionData( MNSpecData.instance.GetText("challenge_004") );
			Dropdown.OptionData option2 = new Dropdown.OptionData( MNSpecData.instance.GetText("challenge_005") );
			Dropdown.OptionData option3 = new Dropdown.OptionData( MNSpecData.instance.GetText("challenge_006") );
			Dropdown.OptionData option4 = new Dropdown.OptionData( MNSpecData.instance.GetText("challenge_007") );



			_diffDropDown.options.Add( option1 );
			_diffDropDown.options.Add( option2 );
			_diffDropDown.options.Add( option3 );
			_diffDropDown.options.Add( option4 );
			

			// Registered only in this branch, where the options are first built, so the listener
			// is attached just once.
			_diffDropDown.onValueChanged.AddListener(DiffDropDownValueChanged);	


			// 가장 높은 스테이지에 따라 드롭다운 설정

			int maxDiff = (MNSpecData.instance._stageRewardList.Count-1) / (GameUtils.LEVELBALL_CNT * _cellEpiList.Count);
			int curDiff = MNUserData.instance.last_stage / (GameUtils.LEVELBALL_CNT * _cellEpiList.Count);

			if( maxDiff < curDiff )
			{
				// Setting value after the listener is attached can fire DiffDropDownValueChanged
				// when the new value differs from the current one.
				_diffDropDown.value = maxDiff;
			}
			else
			{
				_diffDropDown.value = curDiff;
			}




			RefreshCells();
		}


	}

	private void DiffDropDownValueChanged( int index )
	{
		int maxDiff = (MNSpecData.instance._stageRewardList.Count-1) / (GameUtils.LEVELBALL_CNT * _cellEpiList.Count);

		print( maxDiff );

		// 아직 해금 안됨
		if( maxDiff < index )
		{
			// Reassigning value re-enters this handler with maxDiff, which passes the check and
			// refreshes the cells.
			_diffDropDown.value = maxDiff;
			MNRes.instance.ShowSimpleAlert( string.Format( MNSpecData.instance.GetText(1724), _diffDropDown.options[index].text ), 850f );
			return;
		}

		_diffDropDown.value = index;
		RefreshCells();


	}

}
