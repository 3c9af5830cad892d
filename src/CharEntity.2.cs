/*
 * Sets up and runs one battle character on a Unity object. Awake runs first and caches the child
 * transforms, the Spine animation and the size-based hit range and HP bar width. Init then resets
 * per-spawn state from the card data, sets facing and skin, and creates or re-inits the HP bar; it
 * relies on the fields Awake filled. The getters combine base stats in _myStats with the
 * multipliers in _myStatsPer. Subclasses override the virtual hit, heal, death and skill hooks.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using Spine.Unity.Examples;

public partial class CharEntity : MonoBehaviour
{
    /// <summary>
    /// The spec table entry for _eCard wins, and the current _myStats are returned only when the
    /// table has none.
    /// </summary>
    public CardBasic GetCardData()
    {
        if (MNSpecData.instance.GetCardData(_eCard) != null)
        {
            return MNSpecData.instance.GetCardData(_eCard);
        }

        return _myStats;
    }

    void Awake()
    {
        // Uses whatever _myAnimation holds before the "Spine" child lookup below replaces it;
        // Initialize(true) rebuilds the skeleton from the new data asset.
        if (MNRes.instance.GetUnitSkeletonDataAsset(_eCard) != null && _myAnimation != null)
        {
            _myAnimation.skeletonDataAsset = MNRes.instance.GetUnitSkeletonDataAsset(_eCard);
            _myAnimation.Initialize(true);
        }

        _gameObject = gameObject;

        _transform = transform;

        if (_transform.Find("BaseSprite") != null)
        {
            _baseSprite = _transform.Find("BaseSprite").GetComponent<SpriteRenderer>();
        }

        // An AttackPos assigned beforehand is kept, and the child is searched only when none is
        // set.
        if (_attackPos == null) { _attackPos = _transform.Find("AttackPos"); }
        _centerPos = _transform.Find("CenterPos");

        Transform spine = _transform.Find("Spine");

        if(spine != null)
        {
            _myAnimation = spine.GetComponent<SkeletonAnimation>();
        }
        else
        {
            _myAnimation = null;
        }

        if(_myAnimation != null)
        {
            _spineMesh = _myAnimation.GetComponent<MeshRenderer>();
        }        

        // Snapshot of HP, taken again in Init after stats are reloaded.
        _beforeHp = _myStats.hp;

        // The integer value of eUnitSize indexes the GlobalNew tables, so None skips them and
        // leaves hit range and bar width unchanged.
        if (_eUnitSize != eUnitSize.None)
        {
            int sizeNum = (int)_eUnitSize;
            _hpBarSizeX = GlobalNew.hpBarSizeX[sizeNum];

            //히트박스를 크기에 따라 조절함
            _myStats.hitRange = GlobalNew.hitRange[sizeNum];

            if (_centerPos != null)
            {
                // A single table value gives a uniform scale on all three axes.
                _centerPos.localScale = new Vector3(GlobalNew.unitCenterScale[sizeNum], GlobalNew.unitCenterScale[sizeNum], GlobalNew.unitCenterScale[sizeNum]);
            }
        }
    }

    public void SetTeamType(eTeamType teamType)
    {
        _teamTypeTemp = teamType;
        _teamType = teamType;
    }

    public virtual void Start()
    {
    }

    /// <summary>
    /// Only Unit and Object types get a bar. An existing bar is re-inited in place, otherwise one
    /// is cloned from the resource prefab and parented under this character.
    /// </summary>
    public void CreateHpBar()
    {
        //성,유닛만 체력바 생성 (마법은 안됨)
        if(_myStats.type == eUnitType.Unit || _myStats.type == eUnitType.Object)
        {
            if(_hpBar != null)
            {
                if (_hpBarSizeX != 0)
                {
                    _hpBar.Init(this, _hpBarSizeX);
                }
                else
                {
                    _hpBar.Init(this);
                }
            }
            else
            {
                GameObject goClone = GameObject.Instantiate(MNRes.instance._hpBarClone);
                Transform myTransform = goClone.transform;
                _hpBar = goClone.GetComponent<HpBar>();
                myTransform.SetParent(_transform);
                goClone.SetActive(true);

                // A nonzero _hpBarPosY overrides the default height, which is 2.5 above the Spine
                // child's local Y, or 2.5 when there is no Spine.
                if(_hpBarPosY != 0)
                {
                    myTransform.localPosition = new Vector2(0,_hpBarPosY);
                }
                else
                {
                    if (_myAnimation != null)
                    {
                        myTransform.localPosition = new Vector2(0, _myAnimation.transform.localPosition.y + 2.5f);
                    }
                    else
                    {
                        myTransform.localPosition = new Vector2(0, 2.5f);
                    }
                }

                // A width of 0 means Awake set no size, so the bar's own default width is used.
                if (_hpBarSizeX != 0)
                {
                    _hpBar.Init(this, _hpBarSizeX);
                }
                else
                {
                    _hpBar.Init(this);
                }
            }
        }
    }

    /// <summary>
    /// Resets per-spawn state, so the object can be reused. Percent modifiers are cleared before
    /// the stats are reloaded from the card and refreshed for the team.
    /// </summary>
    public virtual void Init()
    {
        if (_ccPig != null)
        {
            // Any "CCPig" object still attached goes back to the pool instead of being destroyed.
            MNObjectPool.Instance.PushToPool("CCPig", _ccPig.gameObject);
            _ccPig = null;
        }

        if (_goShaodw != null)
        {
            _goShaodw.SetActive(true);
        }

        if (_centerPos != null)
        {
            // Unity defers Destroy to the end of the frame, so the children stay in place and
            // indexing by i up to childCount reaches each one.
            for (int i = 0; i < _centerPos.childCount; i++)
            {
                Destroy(_centerPos.GetChild(i).gameObject);
            }
        }
        
        // Undoes any change to _teamTypeTemp made since the last SetTeamType.
        _teamTypeTemp = _teamType;
        _provTarget = null;

        _myStatsPer.ResetData();

        _isDeath = false;
        
        _myStats.CopyData(GetCardData());
        _myStats.RefreshMergeStats(_teamType);

        if (_isUnit)
        {
            _myStats.type = eUnitType.Unit;
        }

        // An empty name falls back to the card enum's name.
        if (_name.Length == 0)
        {
            _name = _myStats.eCard.ToString();
        }

        // Magic units, and those without skeleton data or an "Attack" animation, get an attack
        // duration of 0.
        if (_myAnimation != null && _myAnimation.skeletonDataAsset != null && _myStats.type != eUnitType.Magic)
        {
            if (_myAnimation.skeleton.Data.FindAnimation(eState.Attack.ToString()) != null)
            {
                _aniAttackDuration = _myAnimation.skeleton.Data.FindAnimation(eState.Attack.ToString()).Duration;
            }
            else
            {
                _aniAttackDuration = 0;
            }
        }
        else
        {
            _aniAttackDuration = 0;
        }

        _beforeHp = _myStats.hp;

        //방향 설정
        if (_teamType == eTeamType.Enemy)
        {
            // Enemies face -1, which SetDirection and this block show as a 180° Y rotation of the
            // Spine child.
            _direction = -1;
        }
        else
        {
            _direction = 1;
        }

        if (_myAnimation != null)
        {
            if (_direction == -1)
            {
                _myAnimation.transform.rotation = Quaternion.Euler(0, 180, 0);
            }
            else
            {
                _myAnimation.transform.rotation = Quaternion.Euler(0, 0, 0);
            }

            RefreshSkin();
        }


        //유닛이고 스파인이 존재한다면 단위에 크기 조절
        if(_myStats.type == eUnitType.Unit)
        {
            if(_myAnimation != null)
            {
                if(_eUnitSize == eUnitSize.Small)
                {
                    // star is 1-based, so star 1 reads index 0 of the size table for the unit's
                    // size class.
                    _myAnimation.transform.localScale = new Vector2(MNSpecData.instance._smallUnitSize[_myStats.star-1], MNSpecData.instance._smallUnitSize[_myStats.star-1]);
                }
                else if(_eUnitSize == eUnitSize.Middle)
                {
                    _myAnimation.transform.localScale = new Vector2(MNSpecData.instance._middleUnitSize[_myStats.star-1], MNSpecData.instance._middleUnitSize[_myStats.star-1]);
                }
                else if(_eUnitSize == eUnitSize.Large)
                {
                    _myAnimation.transform.localScale = new Vector2(MNSpecData.instance._largeUnitSize[_myStats.star-1], MNSpecData.instance._largeUnitSize[_myStats.star-1]);
                }
            }            
        }

        //체력바 생성
        CreateHpBar();
    }

    public void RefreshSkin()
    {
        if (_myAnimation == null)
            return;

        // The skin name is "0" followed by star, so star 3 gives "03"; if the skeleton has no such
        // skin, the current one stays.
        string skin = string.Format("0{0}", _myStats.star);
        if (_myAnimation.skeleton != null && _myAnimation.skeleton.Data.FindSkin(skin) != null)
        {
            _myAnimation.skeleton.SetSkin(skin);
        }
    }

    public virtual bool OnHeroSkill()
    {
        return false;
    }

    public virtual void BeHeal(CharEntity healer, int healValue = 0)
    {
        //회복 받음
    }

    public virtual bool BeHit(CharEntity enemyEntity, CCData ccData = null, int plusAttackDamage = 0, string hitEffectName = "")
    {
        //피해 받음

        return false;
    }

    public virtual void Death()
    {
        //죽음
    }

    public void SetDirection(int direction)
    {
        _direction = direction;

        if (_myAnimation != null)
        {
            if (_direction == -1)
            {
                _myAnimation.transform.rotation = Quaternion.Euler(0, 180, 0);
            }
            else
            {
                _myAnimation.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
        }
    }

    /// <summary>
    /// hitRange comes from the size table in Awake, so larger units reach further. For example,
    /// attackRange 1.5 plus hitRange 0.5 gives 2.
    /// </summary>
    public float GetAttackRange()
    {
        return _myStats.attackRange + _myStats.hitRange;
    }

    /// <summary>
    /// The result is truncated toward zero: attack 15 with _attackPer 1.1 gives 16.5, which becomes
    /// 16.
    /// </summary>
    public int GetAttackDamage()
    {
        return (int)(_myStats.attack * _myStatsPer._attackPer);
    }

    public float GetMoveSpeed()
    {
        // Any positive _moveLock stops movement, whatever the multiplier.
        if (_moveLock > 0)
            return 0;

        return _myStats.moveSpeed * _myStatsPer._moveSpeedPer;
    }

    public float GetAttackSpeed()
    {
        // Divides rather than multiplies: attackSpeed 2 with _attackSpeed 1.25 gives 1.6, so a
        // larger modifier gives a smaller value.
        return _myStats.attackSpeed / _myStatsPer._attackSpeed;
    }

    public float GetSummonRange(eTeamType teamType)
    {
        // The battle's team-specific bonus is added only while a battle instance exists.
        if (MNBattle.instance != null)
        {
            if (teamType == eTeamType.User)
            {
                return _myStats.summonRange + MNBattle.instance._addVayneUnitSummonRange;
            }
            else
            {
                return _myStats.summonRange + MNBattle.instance._addEnemyVayneUnitSummonRange;
            }
        }
        else
        {
            return _myStats.summonRange;
        }
        
    }
}
