/*
 * Stores the last instance to run Awake in a static field. SetHeart activates icons below count
 * and hides the rest, so count 2 shows icons 0 and 1.
 */
using UnityEngine;

public class ChallengeHeartBar : MonoBehaviour
{
	public static ChallengeHeartBar instance;

	[SerializeField]
	private GameObject[] _hearIcons;

	private void Awake()
	{
		instance = this;
	}

	public void SetHeart(int count)
	{
		for (int i = 0; i < _hearIcons.Length; i++)
		{
			if (i < count)
			{
				_hearIcons[i].SetActive(value: true);
			}
			else
			{
				_hearIcons[i].SetActive(value: false);
			}
		}
	}
}
