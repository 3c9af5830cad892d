/*
 * Reuses the wooden wall behaviour with only its destroy effect swapped.
 */
using DG.Tweening;
using UnityEngine;
using Spine;
using Spine.Unity;

public class CharIronedWall : CharWoodenWall
{
    public override void Start()
    {
        base.Start();
        _destroyFxName = "FX_Ironed_Destroy";
    }
}
