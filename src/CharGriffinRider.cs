/// <summary>
/// A ranged unit that recomputes its target count on each SetAttack and, from star 2, adds SkPer2
/// extra targets on a chance roll. Attack fires a GriffinHammer through the _griffinRider reference
/// that SetAttack sets, so SetAttack must run first.
/// </summary>
public class CharGriffinRider : CharCharacter {

    private int mergeLvAddAtkUnit = 2;

    public override void Init() {

        base.Init();

        _isRangeAttacker = true;
    }

    private int addAtkCount;
    private CharCharacter _griffinRider;

    public override void SetAttack() {

        // The chance is in thousandths: (Mg2AyV 15 + LvAy1V 1 × UserAbilLv1 5) × 10 = 200. A roll
        // from 1 to 1000 at or below 200 succeeds, which is a 20% chance.
        int tgt2Ay1P = (int)((_myStats.Mg2AyV + _myStats.LvAy1V * _myStats.UserAbilLv1) * 10);
        int sk_per2_target_random_pick = UnityEngine.Random.Range(1, 1001);
        addAtkCount = 0;

        //2성 이상 & 랜덤으로 타겟 pick 됐을 때
        if (this._myStats.star >=  mergeLvAddAtkUnit && sk_per2_target_random_pick <= tgt2Ay1P)
        {
            addAtkCount = (int)this.GetCardData().SkPer2;   // 추가 타격 인원 수
        }

        _griffinRider = this;
        // TgtCnt is reset from card data on each attack, so the bonus never accumulates across
        // attacks.
        _griffinRider._myStats.TgtCnt = this.GetCardData().TgtCnt;
        _griffinRider._myStats.TgtCnt += addAtkCount;   // 기본 타격 수에 추가 타격 수 추가

        base.SetAttack();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0) {
        MGSound.instance.playEff("tws_sfx_human_griffon_attack");
        MNUnitBehaviour.instance.ShootArcher(_griffinRider, 1, 0, "GriffinHammer");
        return 0;
    }
}
