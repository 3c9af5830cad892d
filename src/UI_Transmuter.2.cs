/*
 * Shows a transmuter's star count: every star is hidden first, then one, two or three stars
 * appear; any other value leaves all hidden.
 */
using DG.Tweening;
using UnityEngine;

public partial class UI_Transmuter : MonoBehaviour
{
    public void Init(int star)
    {
        _star1.SetActive(false);
        for(int i = 0; i < _star2.Length; i++)
        {
            _star2[i].SetActive(false);
        }
        for (int i = 0; i < _star3.Length; i++)
        {
            _star3[i].SetActive(false);
        }

        if (star == 1)
        {
            _star1.SetActive(true);
        }
        else if (star == 2)
        {
            for (int i = 0; i < _star2.Length; i++)
            {
                int idx = i;
                // Each star turns on at idx * (2 / star) seconds: 0 and 1 s for two stars, 0, 0.67
                // and 1.33 s for three; entries past star stay off.
                DOTween.Sequence()
                    .InsertCallback(idx * (2f / star),
                    () =>
                    {
                        _star2[idx].SetActive(idx + 1 <= star);
                    });
            }
        }
        else if (star == 3)
        {
            for (int i = 0; i < _star3.Length; i++)
            {
                int idx = i;
                DOTween.Sequence()
                    .InsertCallback(idx * (2f / star),
                    () =>
                    {
                        _star3[idx].SetActive(idx + 1 <= star);
                    });
            }
        }
    }
}
