/*
 * Base MonoBehaviour for battle entities. It holds their stats, facing, Spine animation and HP
 * bar. Awake caches child transforms found by name and applies the size-indexed tables from
 * GlobalNew, and Init resets the entity for each spawn. Init reloads stats from the spec table,
 * faces the entity by team, picks the skin and scale from the star level, and builds the HP bar
 * last. The getters and damage helpers combine the base stats in _myStats with the multipliers in
 * _myStatsPer. The static IsActiveDeckSetEffect counts matching cards in the player's deck or the
 * stage's enemy list against the card's synergy threshold.
 */
using DG.Tweening;
using System;
using Spine;
using Spine.Unity;
using UnityEngine;

public class CharEntity : MonoBehaviour
{
	//Stats
    public eMapSize _eUnitSize;
    public eCard _eCard;
    public eState _myState;
	public CardBasic _myStats;

	public string _name = string.Empty;
	public bool _isRangeAttacker;
    [HideInInspector]
    public CharCharacter _enemyCheckTarget;
    [HideInInspector]
    public CharCharacter _csCharTarget;
    [HideInInspector]
    public CharCharacter _provTarget;
    [HideInInspector]
    public MeshRenderer _spineMesh;

    [HideInInspector]
    public float _curTime;
    [HideInInspector]
    public SkeletonAnimation _myAnimation;
    public StatsPer _myStatsPer = new StatsPer();
    [HideInInspector]
    public GameObject _gameObject;
    [HideInInspector]
    public Transform _transform;

    [HideInInspector]
    public Transform _startTarget;
    [HideInInspector]
    public Transform _endTarget;
    [HideInInspector]
    public Transform _centerPos;
    public Transform _attackPos;

    public int _direction;
    public int _rNo;
    public int _beforeHp;

    [HideInInspector]
    public bool _isDeath;

    [HideInInspector]
    public int _moveLock;

    [HideInInspector]
    public SpriteRenderer _baseSprite;

    //Team
    public eTeamType _teamType;
    public eTeamType _teamTypeTemp;

    public float _aniAttackDuration;

    public HpBar _hpBar;
    [HideInInspector]
    public CoolTimeBar _coolTimeBar;
    public float _hpBarPosY;
    public float _hpBarSizeX;
    [HideInInspector]
    public GameObject _goShaodw;
    
    public bool _isUnit;

    [HideInInspector]
    public CCPig _ccPig;
    
    public bool _reservedSeduction;
    public int _originalBeforeHp;

    /// <summary>
    /// Divides current hp by _beforeHp, which holds the hp at spawn; the float cast prevents
    /// integer division, so 300 of 1200 gives 0.25 rather than 0.
    /// </summary>
    public float GetHpPercent()
    {
        return (_myStats.hp / (float)_beforeHp);
    }

    /// <summary>
    /// Prefers the spec-table entry for _eCard and falls back to the serialized _myStats only when
    /// the table has none.
    /// </summary>
    public CardBasic GetCardData()
    {
        if (null != MNSpecData.instance.GetCardData(_eCard))
        {
            return MNSpecData.instance.GetCardData(_eCard);
        }
        else
        {
            return _myStats;
        }
    }

    public virtual void OnEnable()
    {
    }

    /// <summary>
    /// Child objects are found by the names BaseSprite, AttackPos, CenterPos and Spine. _attackPos
    /// is searched only when the inspector left it empty, and _beforeHp taken here is overwritten
    /// in Init after spec stats are copied.
    /// </summary>
    public virtual void Awake()
    {
        _gameObject = gameObject;
        _transform = transform;

        if (null != _transform.Find("BaseSprite"))
        {
            _baseSprite = _transform.Find("BaseSprite").GetComponent<SpriteRenderer>();
        }

        if (null == _attackPos)
        {
            _attackPos = _transform.Find("AttackPos");
        }

        _centerPos = _transform.Find("CenterPos");

        var trAni = _transform.Find("Spine");
        if (null != trAni)
        {
            _myAnimation = trAni.GetComponent<SkeletonAnimation>();
        }
        else
        {
            _myAnimation = null;
        }

        if (null != _myAnimation)
        {
            _spineMesh = _myAnimation.GetComponent<MeshRenderer>();
        }

        _beforeHp = _myStats.hp;

        if (eMapSize.None != _eUnitSize)
        {
            // The enum value is used directly as an index into the GlobalNew tables, so their
            // order must follow eMapSize. The hitRange set here is added by GetDetectRange and
            // GetAttackRange.
            var i = (int)_eUnitSize;

            _hpBarSizeX = GlobalNew.hpBarSizeX[i];
            _myStats.hitRange = GlobalNew.hitRange[i];
            
            if (null != _centerPos)
            {
                _centerPos.localScale = new Vector3(GlobalNew.unitCenterScale[i], GlobalNew.unitCenterScale[i], GlobalNew.unitCenterScale[i]);
            }
        }
    }

    public void SetTeamType(eTeamType teamType)
    {
        // Init later copies _teamType into _teamTypeTemp again, so both start equal on every
        // spawn.
        _teamTypeTemp = teamType;
        _teamType = teamType;
    }

    public virtual void Start()
    {
    }

    public void CreateHpBar()
    {        
        //스폰 유닛, 건물만 HP바를 스폰 시킨다.
        if (_myStats.type == eUnitType.Unit || _myStats.type == eUnitType.Object
            || _myStats.type == eUnitType.Strongpoint && !Util.IsStrongPoint(GetComponent<CharCharacter>()))
        {
            // An existing bar is reused, so repeated Init calls on a pooled entity do not
            // instantiate another one.
            if (null == _hpBar)
            {
                var clone = Instantiate(MNRes.instance._hpBarClone) as GameObject;
                var t = clone.transform;
                _hpBar = clone.GetComponent<HpBar>();
                t.SetParent(_transform);
            }
            
            // Zero means no height was configured. The computed value then sticks, so a Spine
            // child at local y 1 gives 3.5 for this and every later spawn.
            if (_hpBarPosY == 0f)
            {
                if (_myAnimation != null)
                    _hpBarPosY = _myAnimation.transform.localPosition.y + 2.5f;
                else
                    _hpBarPosY = 2.5f;
            }

            Vector3 pos = new Vector2(0f, _hpBarPosY);

            if (null != _centerPos)
            {
                pos.x = _centerPos.localPosition.x;
            }

            _hpBar.Init(this, _hpBarSizeX, pos);
            _hpBar.gameObject.SetActive(true);
            // The cool time bar comes from the HP bar prefab and stays hidden until
            // CreateCoolTimeBar shows it.
            _coolTimeBar = _hpBar._coolTimeBar;
            _coolTimeBar.Show(false);
        }
    }
    
    public void CreateCoolTimeBar()
    {
        // Does nothing until CreateHpBar has assigned _coolTimeBar; the bar is placed at the same
        // offset as the HP bar.
        if (null == _coolTimeBar) return;
        _coolTimeBar.gameObject.SetActive(true);
        Vector3 pos = new Vector2(0f, _hpBarPosY);

        if (null != _centerPos)
        {
            pos.x = _centerPos.localPosition.x;
        }

        if (null != _coolTimeBar)
        {
            _coolTimeBar.Init(this, _hpBarSizeX, pos);
        }
        else
        {
            Debug.LogError("Can't create the cool time bar.");
        }
    }

    /// <summary>
    /// The order of steps matters: spec stats are copied before merge stats and the Unit override,
    /// and the star is needed by RefreshSkin and the scale tables. CreateHpBar runs last because it
    /// reads the final type, hp and bar width.
    /// </summary>
    public virtual void Init()
    {
        if (null != _transform)
        {
            _transform.localScale = new Vector3(1f, 1f, 1f);
            _transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        if(null != _ccPig)
        {
            // The pooled CCPig is returned under the key CCPig, so a reused entity does not carry
            // one over from its previous life.
            MNObjectPool.Instance.PushToPool("CCPig", _ccPig.gameObject);
            _ccPig = null;
        }

        if (null != _goShaodw)
        {
            _goShaodw.SetActive(true);
        }

        if (null != _centerPos)
        {
            // Unity's Destroy is deferred to the end of the frame, so childCount stays the same
            // during this loop and every child is reached.
            for (var i = 0; i < _centerPos.childCount; i++)
                Destroy(_centerPos.GetChild(i).gameObject);
        }

        _teamTypeTemp = _teamType;

        _provTarget = null;

        _myStatsPer.ResetData();
        _isDeath = false;

        var data = MNSpecData.instance.GetCardData(_eCard);
        // Without a spec entry, the stats left from the serialized data or the previous spawn are
        // kept.
        if (null != data)
        {
            _myStats.CopyData(data);
        }

        _myStats.RefreshMergeStats(_teamType);

        // _isUnit forces the Unit type even if the spec data says otherwise, which affects the
        // scaling and HP bar checks below.
        if (_isUnit)
            _myStats.type = eUnitType.Unit;

        if (string.IsNullOrEmpty(_name))
            _name = _myStats.eCard.ToString();

        // Magic entities and skeletons without an Attack animation get a duration of 0.
        if (_myAnimation != null && _myAnimation.skeletonDataAsset != null && _myStats.type != eUnitType.Magic
            && _myAnimation.skeleton.Data.FindAnimation(eState.Attack.ToString()) != null)
        {
            _aniAttackDuration = _myAnimation.skeleton.Data.FindAnimation(eState.Attack.ToString()).Duration;
        }
        else
        {
            _aniAttackDuration = 0f;
        }

        _beforeHp = _myStats.hp;

        // Enemies face -1 and their Spine child is turned 180 degrees on Y to mirror it; every
        // other team faces 1.
        if (eTeamType.Enemy == _teamType)
        {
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

        if (_myStats.type == eUnitType.Unit && null != _myAnimation)
        {
            if (eMapSize.Small == _eUnitSize)
            {
                // The tables are indexed by star - 1, so star 1 reads index 0, and star must lie
                // between 1 and the table length.
                _myAnimation.transform.localScale = new Vector2(MNSpecData.instance._smallUnitSize[_myStats.star - 1], MNSpecData.instance._smallUnitSize[_myStats.star - 1]);
            }
            else if (eMapSize.Middle == _eUnitSize)
            {
                _myAnimation.transform.localScale = new Vector2(MNSpecData.instance._middleUnitSize[_myStats.star - 1], MNSpecData.instance._middleUnitSize[_myStats.star - 1]);
            }
            else if (eMapSize.Large == _eUnitSize)
            {
                _myAnimation.transform.localScale = new Vector2(MNSpecData.instance._largeUnitSize[_myStats.star - 1], MNSpecData.instance._largeUnitSize[_myStats.star - 1]);
            }
        }
        
        CreateHpBar();

        _reservedSeduction = false;

        _isRangeAttacker = false;
    }

    public void RefreshSkin()
    {
        if (null == _myAnimation)
        {
            return;
        }

        // The skin name is 0 followed by the star, so star 3 gives "03". If the skeleton has no
        // such skin, the current skin is kept.
        var skinName = string.Format("0{0}", _myStats.star);

        if (null != _myAnimation.skeleton && null != _myAnimation.skeleton.Data.FindSkin(skinName))
        {
            _myAnimation.skeleton.SetSkin(skinName);
        }
    }

    public virtual bool OnHeroSkill()
    {
        return false;
    }
    
    public virtual void BeHeal(CharEntity healer, int healValue = 0, string healFxName = "FX_Heal")
    {
    }

    /// <summary>
    /// 치명타가 터졌을 떄 true 리턴
    /// </summary>
    public virtual bool BeHit(CharEntity enemyEntity, CCData ccData = null, int plusAttackDamage = 0, string hitEffectName = "")
    {
        return false;
    }

    public virtual void Death()
    {
        // Only stops the cool time bar; the hp and state changes of death are left to overrides.
        if (null != _coolTimeBar)
        {
            _coolTimeBar.ForceStop();
        }
    }

    public void SetDirection(int direction)
    {
        // -1 mirrors the Spine child and any other value faces it forward. Unlike Init, this does
        // not refresh the skin.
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

    public float GetDetectRange()
    {
        // Both ranges add hitRange from the size table, so attackRange 2 with hitRange 0.5 gives
        // 2.5.
        return _myStats.detectRange + _myStats.hitRange;
    }

    public float GetAttackRange()
    {
        return _myStats.attackRange + _myStats.hitRange;
    }

    public int GetAttackDamage()
    {
        // For example, attack 100 with _attackPer 1.2 gives 120, with any fraction truncated by
        // the cast.
        return (int)(_myStats.attack * _myStatsPer._attackPer);
    }

    public float GetMoveSpeed()
    {
        // Any positive lock count stops movement regardless of speed multipliers.
        if (0 < _moveLock)
        {
			return 0f;
		}

        return _myStats.moveSpeed * _myStatsPer._moveSpeedPer;
    }

    public float GetAttackSpeed()
    {
        // The base value is divided by the multiplier, so a larger multiplier gives a smaller
        // result: 1.0 with 1.25 gives 0.8.
        return (_myStats.attackSpeed / _myStatsPer._attackSpeed);
    }

    /// <summary>
    /// Starts from a fixed amount instead of the attacker's attack. A normal hit varies by up to
    /// ±5%, and a crit scales by criticalDamage percent plus the same ±5% of the base, so 100 at
    /// criticalDamage 150 gives about 145 to 155.
    /// </summary>
    public virtual int CalculateFixDamage(bool bCritical, CharEntity target, int fixDamage)
    {
        var dam = fixDamage;

        if (false == bCritical)
        {
            dam = (int)(dam + (dam * UnityEngine.Random.Range(-0.05f, 0.05f)));
        }
        else
        {
            dam = (int)(dam * (_myStats.criticalDamage * 0.01f) + (dam * UnityEngine.Random.Range(-0.05f, 0.05f)));
        }

        if (eUnitType.Magic == _myStats.type)
        {
            if (eUnitType.Strongpoint == target._myStats.type || eUnitType.General == target._myStats.type)
            {
                // The option value is a percentage, so 150 becomes a factor of 1.5 against
                // Strongpoint or General targets. Math.Round keeps two decimals, but the int cast
                // then truncates.
                var magicDeckEffect = float.Parse(MNSpecData.instance.GetOption(eOptionType.CastleDamMagic).option_value) * 0.01f;
                dam = (int)Math.Round(dam * magicDeckEffect, 2);
            }
        }

        // Dividing by the target's defence multiplier reduces damage when it exceeds 1, and the
        // result is truncated.
        return (int)(dam / target._myStatsPer._defencePer);
    }

    public virtual int CalculateDamage(bool bCritical, CharEntity target,int additiveDamage)
    {   
        // Adds an attack-based roll on top of additiveDamage. For attack 200, a normal hit rolls
        // 190 to 210, plus 10 additive gives 200 to 220, and a target _defencePer of 1.1 brings
        // 220 down to 200.
        var dam = additiveDamage;

        if (false == bCritical)
        {
            dam += (int)(_myStats.attack + (_myStats.attack * UnityEngine.Random.Range(-0.05f, 0.05f)));
        }
        else
        {
            dam += (int)(_myStats.attack * (_myStats.criticalDamage * 0.01f) + (_myStats.attack * UnityEngine.Random.Range(-0.05f, 0.05f)));
        }

        if (eUnitType.Magic == _myStats.type)
        {
            if (eUnitType.Strongpoint == target._myStats.type || eUnitType.General == target._myStats.type)
            {
                // Unlike CalculateFixDamage, the StatsAttribute bonus is added to the percentage
                // factor here.
                var magicDeckEffect = (float.Parse(MNSpecData.instance.GetOption(eOptionType.CastleDamMagic).option_value) * 0.01f)+StatsAttribute.Masic_Tower_Attack_AttributeLoad();
                dam = (int)Math.Round(dam * magicDeckEffect, 2);
            }
        }

        return (int)(dam / target._myStatsPer._defencePer);
    }

	public virtual bool CriticalTest()
	{
        // criticalRate is a percentage and is scaled to per mille; the integer Random.Range
        // excludes its upper bound, so rolls run from 1 to 1000. A rate of 12.5 gives 125 and a
        // 12.5% chance, 0 never crits, and 100 or more always does.
        int critRate = (int)(_myStats.criticalRate * 10);
        return UnityEngine.Random.Range(1, 1001) <= critRate;
    }

    public virtual string CriticalEffectName()
    {
        return "FX_Critical";
    }

    public static float GetMergeAbility(eMergeAbilType abilType, int abilLevel, float abilValue)
    {
        // Only CriticalDamage yields a bonus, namely level times value, so level 3 at 5 gives 15;
        // every other type gives 0.
        if (eMergeAbilType.CriticalDamage == abilType)
        {
            return abilLevel * abilValue;
        }

        return 0f;
    }

    /// <summary>
    /// Counts cards that share the spec card's race, or Ranged-trait cards for Deina, and compares
    /// the count with the card's synergy threshold.
    /// </summary>
    public static bool IsActiveDeckSetEffect(eTeamType teamType, CardBasic myStats)
    {
        var setCardData = MNSpecData.instance.GetCardData(myStats.eCard);
        if (null == setCardData)
            return false;

        var setCardCnt = 0;
        int totalCardCount;

        if (eTeamType.My == teamType)
        {
            // Decks with fewer than two slots count nothing. Any slot without user card data ends
            // the check with false, and the card itself counts if it sits in the deck.
            var userDeckData = MNUserData.instance.GetUserDeckData();

            totalCardCount = userDeckData.slotList.Count;

            if (2 <= userDeckData.slotList.Count)
            {
                for (int i = 0; i < totalCardCount; i++)
                {
                    var userCardData = MNUserData.instance.GetUserCardData(userDeckData.slotList[i]);
                    if (null == userCardData)
                        return false;

                    var cardData = MNSpecData.instance.GetCardData(userDeckData.slotList[i]);

                    // setCardData is null-checked before counting starts.
                    if ((myStats.eCard != eCard.Deina && userCardData.race == (int)setCardData.race) 
                        || (myStats.eCard == eCard.Deina && cardData.trait == eUnitTrait.Ranged)
                        )
                    {
                        setCardCnt++;
                    }
                }
            }
        }
        else
        {
            // Without stage data the count stays 0, so the result then depends only on the synergy
            // value.
            var stageData = MNSpecData.instance._stageData;
            if (null != stageData)
            {
                //-1은 내 자신을 제외하기 위함.
                totalCardCount = stageData.specStageData.enemyInfoList.Length - 1;

                // Index 0 is skipped and entries 1 to Length - 1 are read; a list of 4 gives a
                // count of 3 and reads indices 1, 2 and 3.
                if (2 <= totalCardCount)
                {
                    for (int i = 0; i < totalCardCount; i++)
                    {
                        var cardData = MNSpecData.instance.GetCardData(stageData.specStageData.enemyInfoList[i + 1].cardType);
                        if (null == cardData)
                            return false;

                        if ((myStats.eCard != eCard.Deina && cardData.race == setCardData.race)
                            || (myStats.eCard == eCard.Deina && cardData.trait == eUnitTrait.Ranged)
                            )
                        {
                            setCardCnt++;
                        }
                    }
                }
            }
        }

        // For example, synergy 3 is met once three matching cards are counted.
        return setCardCnt >= setCardData.synergy;
    }
}
