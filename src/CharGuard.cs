/// <summary>
/// A unit whose star level unlocks a move speed bonus at 2 and, at exactly 3, a recurring one-hit
/// shield. Init grants the first shield, and BeHit spends it to absorb a hit and restarts the
/// cooldown bar. UpdateFSM grants a new shield whenever the bar's elapsed time reaches the
/// cooldown.
/// </summary>
public class CharGuard : CharCharacter {

    private int mergeLvMoveSpeedUp = 2; //이동속도 증가 적용 레벨
    private int mergeLvShield = 3; //쉴드 적용 레벨
    public bool isShield;

    private float _coolTimeInvincibility; //무적 쿨타임

    public override void Init() {

        base.Init();

        // The cooldown bar is hidden only at star 1.
        if (_myStats.star == 1) {
            if (null != _coolTimeBar) {
                _coolTimeBar.gameObject.SetActive(false);
            }
        }

        if (_myStats.star >= mergeLvMoveSpeedUp) {
            _myStats.moveSpeed += (_myStats.Mg2AyV + _myStats.LvAy1V * _myStats.UserAbilLv1);
        }

        //3성 보호막 무적효과 (쿨타임마다 재생)
        if (this._myStats.star == mergeLvShield) {
            // The cooldown shrinks with the second ability level: Mg3AyV 10 - LvAy2V 0.5 ×
            // UserAbilLv2 4 = 8.
            _coolTimeInvincibility = _myStats.Mg3AyV - _myStats.LvAy2V * _myStats.UserAbilLv2;
            CreateCoolTimeBar();
            SetInvincibility();
        }

    }

    public override void UpdateFSM() {

        if (_myStats.star == mergeLvShield) {
            if (null != _coolTimeBar && _coolTimeBar.GetCurPastTime() >= _coolTimeInvincibility) {
                SkillEffect(0.25f, null);
                SetInvincibility();
                _coolTimeBar.StartCoolTime(_coolTimeInvincibility, true);
            }
        }
    }

    public override bool BeHit(CharEntity enemyEntity, CCData ccData = null, int plusAttackDamage = 0, string hitEffectName = "") {

        if (_protected) {
            return false;
        }

        // An active OneProtect absorbs the whole hit. Its count drops by one, and at zero the
        // shield is removed and the cooldown bar restarts. False is returned either way.
        if (null != _ccSkill && _ccSkill._oneProtect != null && _ccSkill._oneProtect._type == eCCType.OneProtect) {
            _ccSkill._oneProtect._value--; //가드 방어횟수 없음
            if (_ccSkill._oneProtect._value <= 0) {
                _ccSkill.OffOneProtect();
                if (null != _coolTimeBar) {
                    _coolTimeBar.StartCoolTime(_coolTimeInvincibility, true);
                }
            }
            return false;
        }

        return base.BeHit(enemyEntity, ccData, plusAttackDamage, hitEffectName);
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0) {
        MGSound.instance.playEff("tws_sfx_human_guard_attack");
        return base.Attack(ccData, addDamage, hitEffectName);
    }

    //스킬 CC 생성
    private void SetInvincibility() {
        CCData ccData = new CCData();
        ccData._type = eCCType.OneProtect;
        ccData._effName = _name;
        // _value is the number of hits BeHit lets this shield absorb.
        ccData._value = 1;
        ccData._time = 999;
        _ccSkill.AddCC(ccData, false);
    }
}
