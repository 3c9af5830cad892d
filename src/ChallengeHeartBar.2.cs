/*
 * Toggles heart icons. Awake stores the latest instance in a static field.
 */
using UnityEngine;

public partial class ChallengeHeartBar : MonoBehaviour
{
    public static ChallengeHeartBar instance;

    private void Awake()
    { 
        ChallengeHeartBar.instance = this;
    }

    ///<summary>
    ///하트 개수만큼 활성화
    ///</summary> 
    public void SetHeart(int count)
    {
        // Icons below index count are shown and the rest are hidden. With 5 icons and count 3,
        // icons 0 to 2 show.
        for (int i = 0; i < _hearIcons.Length; i++)
        {
            if (i < count)
            {
                _hearIcons[i].SetActive(true);
            }
            else
            {
                _hearIcons[i].SetActive(false);
            }
        }
    }
}
