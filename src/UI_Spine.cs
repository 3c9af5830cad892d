/*
 * Uses the first child's SkeletonGraphic when no spine reference was assigned.
 */
using Spine.Unity;
using UnityEngine;

public class UI_Spine : MonoBehaviour
{
	public eCard eCard;

	public SkeletonGraphic _spine;

	private void Awake()
	{
		if (_spine == null)
		{
			_spine = transform.GetChild(0).GetComponent<SkeletonGraphic>();
		}
	}
}
