/*
 * Implements the split-off pieces of a dark slime. When a B-variant body dies at star 3 or higher,
 * it plays its Death_02 clip and spawns two C-variant children through Create. Each child gets
 * half the parent's attack and half its pre-death HP. Create copies the parent's stats, offsets
 * the child's position, draw order and _rNo, sets a back-step distance, then runs Init, which
 * applies a C-variant HP bonus and computes _explosionDmg. From star 2, Death triggers
 * ExplosionAttack.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharDarkSlimeParts : CharCharacter {

    // 변이 번호
    //--------------------------------------
    // 돼지의 B변이 : 분열, 폭발
    // 돼지의 C변이 : 폭발
    //--------------------------------------
    private int _reSeparationLv = 3;
    /// <summary>
    /// Star thresholds. The death explosion needs _explosionLv (2). Splitting on death and the
    /// C-variant HP bonus in Init need _reSeparationLv (3).
    /// </summary>
    private int _explosionLv = 2;
    private float _backStep = 0;
    private float _explosionDmg = 0;

    /// <summary>
    /// This counter is static, so it is shared by every instance. It is only incremented, so each
    /// Create call adds a larger offset to the child's _rNo than the call before it.
    /// </summary>
    private static int _rNoCount = 1;

    public static CharDarkSlimeParts Create(CharCharacter baseBody, int childOrder) {

        // A DarkSlimeB parent yields DarkSlimeC. A DarkSlime parent, or any other card, yields
        // DarkSlimeB.
        eCard parts_card = eCard.DarkSlimeB;

        // 돼지의 C변이 : 폭발
        if (baseBody._myStats.eCard == eCard.DarkSlimeB)
        {
            parts_card = eCard.DarkSlimeC;
        }
        else if (baseBody._myStats.eCard == eCard.DarkSlime)
        {
            parts_card = eCard.DarkSlimeB;
        }

        var go = MNObjectPool.Instance.PopFromPool(parts_card.ToString());
        var pos = baseBody.transform.position;
        pos.y = pos.y - (childOrder * 0.05f);
        go.transform.position = pos;
        CharDarkSlimeParts slimePartsComponent = go.GetComponent<CharDarkSlimeParts>();

        // Higher sorting orders draw on top, so the children draw above the parent and child 2
        // draws above child 1. A parent at 10 gives 12 and 13.
        slimePartsComponent._spineMesh.sortingOrder = baseBody._spineMesh.sortingOrder + childOrder + 1;
        // Example: a parent with _rNo 10 and _rNoCount 1 gives child 1 the number 12. The counter
        // then becomes 2, so child 2 gets 10 + 2 + 2 = 14.
        slimePartsComponent._rNo = baseBody._rNo + childOrder + _rNoCount;

        slimePartsComponent._myStats.CopyData(baseBody._myStats);

        slimePartsComponent._myStats.eCard = parts_card;

        slimePartsComponent._myStats.attackRange = baseBody._myStats.SkPer1;        // SkPer1 : 부식 (범위), 돼지
        slimePartsComponent._myStats.detectRange = baseBody._myStats.SkPer1 - 1.5f;
        slimePartsComponent._myStats.attack = baseBody._myStats.attack / 2;
        // HP is half of the parent's _beforeHp rather than of _myStats.hp.
        slimePartsComponent._myStats.hp = baseBody._beforeHp / 2;
        slimePartsComponent._myStats.star = baseBody._myStats.star;

        // 변이 로직
        slimePartsComponent._myStats.UserAbilLv1 = baseBody._myStats.UserAbilLv1;
        slimePartsComponent._myStats.UserAbilLv2 = baseBody._myStats.UserAbilLv2;
        slimePartsComponent.SetTeamType(baseBody._teamTypeTemp);

        // Only the second child backs off, by a random distance between hitRange and twice
        // hitRange, multiplied by childOrder - 1 (which is 1 for child 2).
        if (childOrder > 1) {
            //사이로 들어갈때 뒤에 조금 붙터 나올 수 있게 한다.
            slimePartsComponent._backStep = Random.Range(slimePartsComponent._myStats.hitRange, slimePartsComponent._myStats.hitRange * 2) * (childOrder - 1);
        }

        slimePartsComponent.Init();
        _rNoCount++;
        return slimePartsComponent;
    }

    // 돼지의 B변이 : 분열, 폭발
    public override void Init() {

        // 돼지의 B변이 : 분열, 폭발
        if (_eCard == eCard.DarkSlimeC && _myStats.star >= _reSeparationLv)
        {
            // The C-variant bonus is a percentage of current HP. For example, hp 200 with LvAy2V 5
            // and UserAbilLv2 2 gives 200 × 0.10 = 20, so hp becomes 220 before base.Init runs.
            int hp3Ay1V = Util.RoundToInt(_myStats.hp * (_myStats.LvAy2V * _myStats.UserAbilLv2 * 0.01f));
            _myStats.hp += hp3Ay1V;
        }

        base.Init();
        // This is computed after base.Init because it scales GetAttackDamage(). Mg2AyV 30 plus
        // LvAy1V 5 × UserAbilLv1 2 gives 40, so the explosion deals 40% of attack damage.
        _explosionDmg = (_myStats.Mg2AyV + _myStats.LvAy1V * _myStats.UserAbilLv1) * 0.01f * GetAttackDamage();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0) {
        var go = MNObjectPool.Instance.PopFromPool("FX_DarkSlime_Shot");
        go.transform.SetParent(_attackPos);
        go.transform.localPosition = Vector3.zero;

        // 돼지의 B변이 : 분열, 폭발
        if (_eCard == eCard.DarkSlimeC)
        {
            go.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        else
        {
            go.transform.localScale = Vector3.one;
        }

        MGSound.instance.playEff("tws_sfx_human_archer_attack");
        MNUnitBehaviour.instance.ShootArcher(this, 1, 0, "DarkSlimeMucus");
        return 0;
    }

    public override void Death() {

        // 돼지의 B변이 : 분열, 폭발
        if (_myStats.star >= _explosionLv)
        {
            ExplosionAttack();
        }
        else
        {
            var go = MNObjectPool.Instance.PopFromPool("FX_DarkSlime_Dead");
            go.transform.position = _transform.position;

            // 돼지의 B변이 : 분열, 폭발
            if (_eCard == eCard.DarkSlimeC)
            {
                go.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }
            else
            {
                go.transform.localScale = Vector3.one;
            }
        }

        // 돼지의 B변이 : 분열, 폭발
        if (_eCard == eCard.DarkSlimeB && _myStats.star >= _reSeparationLv)
        {
            // A C variant never reaches this branch, so splitting stops after one generation: B
            // parents produce C children, and those die normally.
            Separate();
        }
        else
        {
            base.Death();
        }
    }

    public override void SetAnimation(eState state, bool? loop = null) {

        base.SetAnimation(state, loop);

        // Once the clip is set, _myState is rewritten from Death_02 to Death, so anything reading
        // the state sees Death while the split clip plays.
        if (_myState == eState.Death_02) {
            _myState = eState.Death;
        }
    }

    public override void Move() {

        if (null != _myAnimation) {
            _myAnimation.timeScale = 1;
        }

        if (EnemyCheck()) {
            Delay();
        } else {
            // While backing off, the child moves against _direction at twice its move speed and
            // subtracts the distance covered from _backStep. The value can end slightly below
            // zero, which ends the back-step.
            if (0 < _backStep) {

                var move = (GetMoveSpeed() * _direction * -2) * Time.deltaTime;
                _backStep -= Mathf.Abs(move);

                _transform.position = new Vector3(_transform.position.x + move, _transform.position.y, _transform.position.z);
            } else {
                _transform.position = new Vector3(_transform.position.x + GetMoveSpeed() * _direction * Time.deltaTime, _transform.position.y, _transform.position.z);
            }
        }
    }

    public override bool EnemyCheck() {

        // A backing-off child ignores enemies, so Move never calls Delay before the back-step
        // completes.
        if (0 < _backStep) {
            return false;
        } else {
            return base.EnemyCheck();
        }
    }

    // 돼지의 B변이 : 분열, 폭발
    private void Separate() {
        //돼지가 있을때는 처리하지 않는다.

        if (null != _ccPig && true == _ccPig._death) {
            return;
        }

        _isDeath = true;

        ResetObj(true);

        if (CvsBattle.instance != null) {
            GetHeroSkillSoul();
        }

        if (null != _ccPig) {
            _ccPig.DeathPig();
        } else {
            if (null != _myAnimation) {
                SetAnimation(eState.Death_02);
            } else {
                // Without a Spine animation there is no clip to time the split, so the object goes
                // straight back to the pool and no children are created.
                MNObjectPool.Instance.PushToPool(_name, _gameObject);
                return;
            }

            // Duration stays 0 if the skeleton data or the Death_02 clip is missing. In that case
            // the spawn and hide callbacks fire at the start of the sequence.
            float duration = 0;

            if (null != _myAnimation) {
                if (null != _myAnimation.skeleton) {
                    if (null != _myAnimation.skeleton.Data) {

                        Spine.Animation anim = _myAnimation.skeleton.Data.FindAnimation("Death_02");
                        if (null != anim) {
                            duration = anim.Duration;
                        }
                    }
                }
            }

            if (0 < duration) {
                // Children appear at 80% of the clip. A 1.25 s clip spawns them at 1.0 s, before
                // the parent's clip ends.
                duration *= 0.8f;
            }

            var seq = DOTween.Sequence();

            seq.InsertCallback(duration, () => {
                Create(this, 1);
                Create(this, 2);
            });

            // At the same instant the parent turns fully transparent and switches to a non-looping
            // Move clip, so it vanishes as the children appear.
            seq.InsertCallback(duration, () => {

                if (null != _myAnimation) {
                    SetSpineColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));

                    _myAnimation.state.SetAnimation(0, "Move", false);
                }
            });

            // Half a second later, the color is restored before the object is pushed back to the
            // pool, so the next unit popped from the pool is not invisible.
            seq.InsertCallback(duration + 0.5f, () => {
                if (null != _myAnimation) {
                    SetSpineColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
                }

                MNObjectPool.Instance.PushToPool(_name, _gameObject);
            });
        }
    }

    // 돼지의 B변이 : 분열, 폭발
    private void ExplosionAttack() {

        // 돼지의 C변이 : 폭발
        var go = MNObjectPool.Instance.PopFromPool("FX_DarkSlime_DeadExplosion");
		go.transform.position = _transform.position;

        // 돼지의 B변이 : 분열, 폭발
        if (_eCard == eCard.DarkSlimeC)
        {
            go.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        else
        {
            go.transform.localScale = Vector3.one;
        }

        CCData ccData = new CCData();
        ccData._value = _explosionDmg;
        ccData._type = eCCType.Attack;

        List<CharCharacter> enemyList = null;

        if (_teamType == eTeamType.My) {
            enemyList = MNBattle.instance._enemyList;
        } else if (_teamType == eTeamType.Enemy) {
            enemyList = MNBattle.instance._myList;
        }

        int attackCnt = 0;
        for (int i = 0; i < enemyList.Count; i++) {

            // Stops after TgtCnt hits. With TgtCnt 0 the loop breaks before hitting anyone.
            if (attackCnt == _myStats.TgtCnt) {
                break;
            }

            if (enemyList[i]._myStats.type == eUnitType.Unit) {
                if (HitTest(enemyList[i], _myStats.IptZone, true)) {
                    var die = enemyList[i].BeHit(this, ccData);
                    if (die) {
                        // Stepping i back after a kill means that, if the killed unit leaves this
                        // list, the unit that slides into its index is still checked.
                        i--;
                    }
                    attackCnt++;
                }
            }
        }
    }
}
