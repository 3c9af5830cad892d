/*
 * Draws one stage button on the stage map. Refresh stores the stage number, classifies it as bonus
 * or normal, then picks locked, opened or cleared from the user's progress and the viewed mode and
 * episode. It then derives the reward state, rebinds the click handler and updates the sprite,
 * animator trigger, stars and label. The set steps must run in their shown order, because
 * SetRewardState and the refresh steps read _levelBallType and _levelBallState. The static
 * CvsStage.newClearedLevel is shared across buttons: a nonzero value picks the opening animations
 * and star reveal, and the last star callback resets it to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SpriteEnum;
using DG.Tweening;

public partial class LevelBall : MonoBehaviour
{

	public void Refresh( int stage, UnityAction call )
	{
		_stage = stage;

		SetLevelBallType();
		SetLevelBallState();
		SetRewardState();
		// Clearing first means a reused button invokes only the newest callback instead of one
		// more per Refresh call.
		_btnLevelBall.onClick.RemoveAllListeners();
		_btnLevelBall.onClick.AddListener( call );
		RefreshLevelBall();
		RefreshStars();
		RefreshText( stage );
	}

	void SetRewardState()
	{
		UserEpisode userEpisode = MNUserData.instance.GetCurrentUserEpisode();
		// The state is reset on each call, so it stays None for normal stages and when there is no
		// current episode.
		_rewardState = RewardState.None;

		if( userEpisode == null ) return;

		int number = _stage % 10;
		if( _levelBallType == LevelBallType.Bonus )
		{
			_rewardType = EpisodeRewardType.Bonus;
			// A nonzero bonus gives Rewarded, but the next line overrides any result to Disable
			// unless the ball is Cleared; for example, bonus 1 on an Opened ball ends as Disable.
			if( userEpisode.bonus == 0 ) _rewardState = RewardState.Disable;
			else _rewardState = RewardState.Rewarded;
			if( _levelBallState != LevelBallState.Cleared ) _rewardState = RewardState.Disable;
		}
	}

	void SetLevelBallType()
	{
		// Only the last digit counts, so stages 6, 16 and 26 are bonus balls while 15 and 17 are
		// normal.
		int number = _stage % 10;
		if( number == 6 ) // 보너스 스테이지는 무조건 빨간 스테이지, 클리어 상태에 상관 없음
		{
			_levelBallType = LevelBallType.Bonus;
		}
		else
		{
			_levelBallType = LevelBallType.Normal;
		}
	}

	/// <summary>
	/// Branches that find no UserStage record leave _levelBallState at whatever value it already
	/// held.
	/// </summary>
	void SetLevelBallState()
	{
		int number = _stage % 10;
		int episodeStageNum_last_stage = MNUserData.instance.last_stage % 10;
		// While an earlier mode than the user's last one is viewed, the stored record alone
		// decides the state.
		if( CvsStage.currentViewMode < MNUserData.instance.GetLastModeIndex() )
		{
			UserStage userStage = MNUserData.instance.GetUserStageInfo( _stage ); // 클리어가 된 경우는 무조건 user data가 있음
			if( userStage != null )
			{
				if( userStage.clear == 1 ) _levelBallState = LevelBallState.Cleared;
				else _levelBallState = LevelBallState.Opened;
			}
			return; // 가져온 값으로 판단할 수 있기 때문에 넘어감
		}

		// This case applies when the last stage digit is 5, the previous episode's last stage is
		// cleared and the viewed episode is the next one: stage digits 0 and 1 open, and higher
		// digits lock.
		if( MNUserData.instance.CheckIfLastStageInPrevEpisodeCleared() && episodeStageNum_last_stage == 5 
			&& MNUserData.instance.GetLastEpisodeIndex() + 1 == CvsStage.currentViewEpisode )//= 현재 스테이지가 다음 에피소드의 첫 번째 레벨버튼
		{
			if( number > 1 ) _levelBallState = LevelBallState.Lock; //두번째 스테이지부터는 Lock
			else _levelBallState = LevelBallState.Opened;
		}
		else if( MNUserData.instance.GetLastEpisodeIndex() < CvsStage.currentViewEpisode )
		{
			_levelBallState = LevelBallState.Lock;
		}
		else if( MNUserData.instance.GetLastEpisodeIndex() > CvsStage.currentViewEpisode ) //클리어는 무조건 뷰 에피소드보다 시스템 에피소드가 더 높음
		{
			UserStage userStage = MNUserData.instance.GetUserStageInfo( _stage ); // 클리어가 된 경우는 무조건 user data가 있음
			if( userStage != null )
			{
				if( userStage.clear == 1 ) _levelBallState = LevelBallState.Cleared;
				else _levelBallState = LevelBallState.Opened;
			}
		}
		else//지금 보는 에피소드가 3이고, 시스템 에피소드가 3일 경우
		{
			if( _levelBallType == LevelBallType.Normal )
			{
				// Example: last_stage 13 gives digit 3 and Min(5, 4) = 4, so normal digits 0 to 4
				// are opened or cleared, while 5 and 7 to 9 lock.
				if( number <= Mathf.Min( 5, episodeStageNum_last_stage + 1 ) ) //시스템 스테이지가 4일 때 19, 20 스테이지는 unlock이어야 됨
				{
					UserStage userStage = MNUserData.instance.GetUserStageInfo( _stage ); // 클리어가 된 경우는 무조건 user data가 있음
					if( userStage != null )
					{
						if( userStage.clear == 1 ) _levelBallState = LevelBallState.Cleared;
						else _levelBallState = LevelBallState.Opened;
					}
					else
					{
						_levelBallState = LevelBallState.Opened;
					}
				}
				else
				{
					_levelBallState = LevelBallState.Lock;
				}
			}
			if( _levelBallType == LevelBallType.Bonus )
			{
				// Example: with last_stage 32 the digit is 2, so stage 36's bonus ball opens as
				// long as the viewed episode is not ahead of the last one.
				if( ( 2 <= episodeStageNum_last_stage && number == 6 && MNUserData.instance.GetLastEpisodeIndex() >= CvsStage.currentViewEpisode ) //2스테이지부터는 Unlock
					|| CvsStage.currentViewMode < MNUserData.instance.GetLastModeIndex() )
				{
					UserStage userStage = MNUserData.instance.GetUserStageInfo( _stage ); // 클리어가 된 경우는 무조건 user data가 있음
					if( userStage != null )
					{
						if( userStage.clear == 1 ) _levelBallState = LevelBallState.Cleared;
						else _levelBallState = LevelBallState.Opened;
					}
					else
					{
						_levelBallState = LevelBallState.Opened;
					}
				}
				else
				{
					_levelBallState = LevelBallState.Lock;
				}

			}
		}
		

	}

	/// <summary>
	/// This depends on isOpenEffect, which RefreshLevelBall sets, so call it after Refresh; it
	/// fires only for Opened balls, red for bonus and blue for normal.
	/// </summary>
	public void ShowOpenEffect()
	{
		if (isOpenEffect)
		{
			if ( _levelBallState == LevelBallState.Opened)
			{
				if (_levelBallType == LevelBallType.Bonus)
				{
					_aniLevelBallTotal.SetTrigger("RedNormalOpen");
				}
				else
				{
					_aniLevelBallTotal.SetTrigger("BlueNormalOpen");
				}
			}
        }
	}

	void RefreshLevelBall()
	{
		// The flag and the animated object are reset on each refresh; locked balls keep the object
		// hidden, and the other states re-enable it.
		isOpenEffect = false;
		_objLevelBallTotal.SetActive(false);

		if( _levelBallState == LevelBallState.Lock )
		{
			_lockObj.SetActive( true );
			if( _levelBallType == LevelBallType.Bonus )
			{
				_levelBallImg.sprite = ResourceLoader.LoadSprite( SpriteName.img_btn_lvball_hard_lock );
			}
			else if( _levelBallType == LevelBallType.Normal )
			{
				_levelBallImg.sprite = ResourceLoader.LoadSprite( SpriteName.img_btn_lvball_default_lock );
			}
		}
		else if( _levelBallState == LevelBallState.Opened )
		{
			_lockObj.SetActive( false );
			if( _levelBallType == LevelBallType.Bonus )
			{
				_levelBallImg.sprite = ResourceLoader.LoadSprite( SpriteName.img_btn_lvball_hard_unlock );
				_objLevelBallTotal.SetActive(true);
				// Example: a newly cleared stage 12 has last digit 2, which marks the opened bonus
				// ball for the opening effect, matching the bonus unlock rule of digit 2 or more.
				if (CvsStage.newClearedLevel % 10 == 2 && CvsStage.newClearedLevel != 0)
				{
					isOpenEffect = true;
					_aniLevelBallTotal.SetTrigger("RedNormalIdle");
				}
				else
				{
					_aniLevelBallTotal.SetTrigger("RedNormalIdle");
				}
				
			}
			else if( _levelBallType == LevelBallType.Normal )
			{
				_levelBallImg.sprite = ResourceLoader.LoadSprite( SpriteName.img_btn_lvball_default_unlock );
				_objLevelBallTotal.SetActive(true);
				// An opened normal ball gets the opening effect whenever any stage has just been
				// cleared; 0 means none.
				if (CvsStage.newClearedLevel != 0)
                {
					isOpenEffect = true;
					_aniLevelBallTotal.SetTrigger("BlueNormalIdle");
				}
                else
                {
					_aniLevelBallTotal.SetTrigger("BlueNormalIdle");
				}
			}
			
		}
		else if( _levelBallState == LevelBallState.Cleared )
		{
			_lockObj.SetActive( false );
			if( _levelBallType == LevelBallType.Bonus )
			{
				_levelBallImg.sprite = ResourceLoader.LoadSprite( SpriteName.img_btn_lvball_hard_clear );
				_objLevelBallTotal.SetActive(true);
				// Only the stage that was just cleared plays the clear-opening animation; every
				// other cleared ball idles.
				if (_stage == CvsStage.newClearedLevel && CvsStage.newClearedLevel != 0)
				{
					_aniLevelBallTotal.SetTrigger("RedClearOpen");
				}
				else
				{
					_aniLevelBallTotal.SetTrigger("RedClearIdle");
				}
			}
			else if( _levelBallType == LevelBallType.Normal )
			{
				_levelBallImg.sprite = ResourceLoader.LoadSprite( SpriteName.img_btn_lvball_default_clear );
				_objLevelBallTotal.SetActive(true);
				if (_stage == CvsStage.newClearedLevel && CvsStage.newClearedLevel != 0)
				{
					_aniLevelBallTotal.SetTrigger("BlueClearOpen");
				}
				else
				{
					_aniLevelBallTotal.SetTrigger("BlueClearIdle");
				}
			}
			
		}

	}



	private void OnDisable()
	{
		// Stops any coroutines started on this component when the ball is disabled.
		StopAllCoroutines();
	}


	void RefreshStars()
	{
		// All stars and effects are hidden first, because a reused button may have shown more
		// stars for an earlier stage, and a stage with no record shows none.
		for( int i=0; i < _starObjs.Length; i++ )
		{
			_starObjs[i].SetActive( false );
			_starEffObjs[i].SetActive(false);
		}

		UserStage userStage = MNUserData.instance.GetUserStageInfo( _stage );
		if( userStage != null )
		{
			// starSum is used as a count into _starObjs and _starEffObjs, so it must not exceed
			// their length.
			int starSum = userStage.star_1 + userStage.star_2 + userStage.star_3;

			// The animated reveal runs only for the just-cleared stage when lastStageResult is 1;
			// if the object is inactive in the hierarchy, this branch leaves all stars hidden.
			if(_stage == CvsStage.newClearedLevel && CvsStage.newClearedLevel != 0 && MNUserData.instance.lastStageResult == 1)
            {
				if (gameObject.activeInHierarchy)
				{
					processActiveStars(starSum);
				}
			}
			else
            {
				for (int i = 0; i < starSum; i++)
				{
					_starObjs[i].SetActive(true);
				}
			}		
		}
	}

    /// <summary>
    /// For star i (from 0), the effect appears at (i+1)*0.27 s and its sound plays at
    /// (i+1)*0.31+0.525 s; with 3 stars the effects appear at 0.27, 0.54 and 0.81 s and the sounds
    /// play at 0.835, 1.145 and 1.455 s, with suffixes 01 to 03.
    /// </summary>
    private void processActiveStars(int starSum)
    {
		for (int i = 0; i < starSum; i++)
		{
			_starObjs[i].SetActive(false);
			// Each closure needs its own copy, because a lambda that captured the for variable
			// would see its final value.
			int idx = i;
			DOTween.Sequence().InsertCallback((idx + 1) * 0.27f, () =>
			{
				_starEffObjs[idx].SetActive(true);
			});
			DOTween.Sequence().InsertCallback((idx + 1) * 0.31f + 0.525f, () =>
			{
				MGSound.instance.playEff("tws_sfx_common_rating_0" + (idx + 1), 1f, false);
				if (idx == starSum - 1)
				{
					// Resetting after the last star's sound makes later refreshes show static
					// stars and idle animations.
					CvsStage.newClearedLevel = 0;
				}
			});
		}
	}

    void RefreshText( int stage )
	{
		// The label is a fixed prefix followed by the stage number.
		string txt = "스테이지 " + stage.ToString();
		_textLevelBall.text = txt;
	}
}
