/*
 * Fires one ArrowTowerBom projectile, with no delay, each time Shoot runs.
 */
using UnityEngine;
using DG.Tweening;

public class CharArrowTower : CharCharacter
{
    public override void Shoot()
    {
        MNUnitBehaviour.instance.ShootArcher( this, 1, 0, "ArrowTowerBom" );
    }
}
