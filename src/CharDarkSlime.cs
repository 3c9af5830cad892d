/*
 * Runs a dark slime that splits when it dies. Death skips base.Death and calls Separate, which
 * marks the slime dead and plays Death_02 with a pooled effect. Separate then spawns two
 * CharDarkSlimeParts at 80% of that animation's length, hides the body at its end and returns it
 * to the pool 0.5 s later. SetAnimation maps the Death_02 state back to Death so state checks see
 * an ordinary death.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 다크슬라임
/// </summary>
public class CharDarkSlime : CharCharacter
{
    /// <summary>
	/// 최대 분해 수치
	/// </summary>
    private int _maxDivisionGrade = 2;
    /// <summary>
	/// 몬스터 분해 수치
	/// </summary>
    private int _divisionGrade;

    public override void Init()
    {
        base.Init();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        MGSound.instance.playEff("tws_sfx_orc_warrior_attack");

        return base.Attack(ccData, addDamage, hitEffectName);
    }

    public override void Death()
	{
		this.Separate();
	}

	public override void SetAnimation( eState state, bool? loop = null )
	{
		base.SetAnimation(state, loop);
        if( this._myState == eState.Death_02 )
        {
            this._myState = eState.Death;
        }
	}

	private void Separate()
	{
		// A pig-transformed slime whose pig is already dead is left as it is.
		if (this._ccPig != null)
		{
			if (this._ccPig._death)
			{
				return;
			}
		}
		this._isDeath = true;
		this.ResetObj(true);

		// The hero skill soul is granted only when CvsBattle.instance is set.
		if (CvsBattle.instance != null)
        this.GetHeroSkillSoul();
		if (this._ccPig != null)
		{
			// With a pig, DeathPig handles the death and no split happens.
			this._ccPig.DeathPig();
		}
		else
		{
			if (this._myAnimation != null)
			{
				this.SetAnimation( eState.Death_02 );
			}
			else
			{
				// Without an animation, the slime goes straight back to the pool with no split.
				MNObjectPool.Instance.PushToPool( this._name, this._gameObject );
				return;
			}

			GameObject gofx = MNObjectPool.Instance.PopFromPool( "FX_DarkSlime_Dead" );
			gofx.transform.position = this._transform.position;
			gofx.transform.localScale = new Vector3( 1f, 1f, 1f );
			// Duration stays 0 if Death_02 is missing, so all three callbacks fire almost at once.
			float duration = 0f;
			if ( this._myAnimation != null &&
				 this._myAnimation.skeleton != null &&
				 this._myAnimation.skeleton.Data != null )
			{
				Spine.Animation animation = this._myAnimation.skeleton.Data.FindAnimation( "Death_02" );
				if ( animation != null )
				{
					duration = animation.Duration;
				}
			}

			Sequence seq = DOTween.Sequence();

			// Example: a 1.5 s Death_02 spawns the parts at 1.2 s, hides the body at 1.5 s and
			// pools it at 2.0 s.
			seq.InsertCallback( duration * 0.8f, delegate() {
				CharDarkSlimeParts.Create( this, 1 );
				CharDarkSlimeParts.Create( this, 2 );
			} );

            seq.InsertCallback(duration, delegate() {
                if (this._myAnimation != null)
                {
                    // Alpha 0 hides the body while Move resets the pose.
                    this.SetSpineColor(new Color(1f, 1f, 1f, 0f));
                    this._myAnimation.state.SetAnimation(0, "Move", false);
                }
            });

            seq.InsertCallback( duration + 0.5f, delegate() {
				if ( this._myAnimation != null &&
					 this._myAnimation.skeleton != null )
				{
					// Full colour is restored before pooling so the object is not left
					// transparent.
					this.SetSpineColor( new Color( 1f, 1f, 1f, 1f ) );
				}
				MNObjectPool.Instance.PushToPool( this._name, this._gameObject );
			} );
		}
	}
}
