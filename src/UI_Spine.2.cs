/*
 * Binds the child SkeletonGraphic, when not already assigned, to the skeleton asset MNRes holds
 * for eCard, keeping the existing asset if none is found.
 */
using Spine.Unity;
using UnityEngine;

public partial class UI_Spine : MonoBehaviour
{
    private void Awake()
    {
        if (_spine == null)
        {
            _spine = transform.GetChild(0).GetComponent<SkeletonGraphic>();
            if (_spine != null)
            {
                if (MNRes.instance.GetUnitSkeletonDataAsset(eCard) == null)
                {
                    return;
                }
                _spine.skeletonDataAsset = MNRes.instance.GetUnitSkeletonDataAsset(eCard);
            }
        }
    }
}
