/*
 * Cool time overlay for a merged card. StartCoolTimer activates the object and picks a duration.
 * Update drains a slider from 1 to 0 and deactivates the object when the time runs out.
 * RunningCoolTime reports the object's active state, and durations come from spec options chosen
 * by star and by whether a wild card made the merge.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMergeCoolTimer : MonoBehaviour
{

	/// <summary>
	/// The fill slider.
	/// </summary>
	[SerializeField]
	private Slider _fillSlider = null;
	/// <summary>
	/// The past time.
	/// </summary>
	private float _pastTime = 0f;
	/// <summary>
	/// The cool time max.
	/// </summary>
	private float _mergedCoolTimeMax = 0f;

	private bool _mergedByWildcard;

	/// <summary>
	/// Starts the cool timer.
	/// </summary>
	/// <param name="star">Star.</param>
	public void StartCoolTimer(int star, bool mergedByWildcard)
	{
		_pastTime = 0f;
		_fillSlider.value = 1f;
		_mergedByWildcard = mergedByWildcard;
		gameObject.SetActive(true);

		// Normal merges subtract the attribute-based reduction from the spec value, while wild
		// card merges use the spec value as is. Missing options fall back to 4 s for star 2 and 8
		// s for star 3 and log an error. Any other star keeps the previous duration.
		if(star == 2 && !_mergedByWildcard)
		{
			SpecOption mergeDelay = MNSpecData.instance.GetOption(eOptionType.MergeDelay2);
			if(mergeDelay != null)
				_mergedCoolTimeMax = float.Parse(mergeDelay.option_value) - StatsAttribute.Merge_CoolDown_AttributeLoad(AttributeType.TWO_MERGE_DELAY);
			else
			{
				_mergedCoolTimeMax = 4 - StatsAttribute.Merge_CoolDown_AttributeLoad(AttributeType.TWO_MERGE_DELAY);
				Debug.LogError("Can't find spec option data.(eOptionType.MergeDelay2)");
			}
		}
		else if(star == 3 && !_mergedByWildcard)
		{
			SpecOption mergeDelay = MNSpecData.instance.GetOption(eOptionType.MergeDelay3);
			if(mergeDelay != null)
				_mergedCoolTimeMax = float.Parse(mergeDelay.option_value) - StatsAttribute.Merge_CoolDown_AttributeLoad(AttributeType.THREE_MERGE_DELAY);
			else
			{
				_mergedCoolTimeMax = 8 - StatsAttribute.Merge_CoolDown_AttributeLoad(AttributeType.THREE_MERGE_DELAY);
				Debug.LogError("Can't find spec option data.(eOptionType.MergeDelay3)");
			}
		}
		else if(star == 2 && _mergedByWildcard)
		{
			SpecOption mergeDelay = MNSpecData.instance.GetOption(eOptionType.WildCardMergeDelay2);
			if(mergeDelay != null)
				_mergedCoolTimeMax = float.Parse(mergeDelay.option_value);
			else
			{
				_mergedCoolTimeMax = 4;
				Debug.LogError("Can't find spec option data.(eOptionType.WildcardMergeDelay2)");
			}
		}
		else if(star == 3 && _mergedByWildcard)
		{
			SpecOption mergeDelay = MNSpecData.instance.GetOption(eOptionType.WildCardMergeDelay3);
			if(mergeDelay != null)
				_mergedCoolTimeMax = float.Parse(mergeDelay.option_value);
			else
			{
				_mergedCoolTimeMax = 8;
				Debug.LogError("Can't find spec option data.(eOptionType.WildcardMergeDelay3)");
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		_pastTime += Time.deltaTime;

		if (_pastTime > _mergedCoolTimeMax)
		{
			gameObject.SetActive(false);
			return;
		}

		// Example: with a 4 s duration, 1 s elapsed gives 1 - 0.25, leaving the slider at 0.75.
		_fillSlider.value = 1f - Mathf.Min(1f, _pastTime / _mergedCoolTimeMax);
	}

	public bool RunningCoolTime()
    {
		// activeInHierarchy is also false when a parent is inactive, which reads here as not
		// running.
		if (gameObject.activeInHierarchy)
			return true;

		return false;
    }
}
