/*
 * Shows one, two or three star objects for a star count. Init hides them all, then shows _star1
 * directly for 1. For 2 or 3 it schedules each star in the matching array to switch on after index
 * × (2 / star) seconds with DOTween sequences. For example, star 3 gives 0, 0.67 and 1.33 s. Any
 * other value leaves every star hidden.
 */
using UnityEngine;
using DG.Tweening;

public class UI_Transmuter : MonoBehaviour
{
    public GameObject _star1;
    public GameObject[] _star2;
    public GameObject[] _star3;

    public void Init(int star)
    {
        _star1.SetActive(false);
        for (int i = 0; i < _star2.Length; i++)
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
                // Copies the loop index so each delayed callback uses its own position.
                int index = i;

                Sequence sequence = DOTween.Sequence();
                sequence.InsertCallback(index * (2.0f / star), () =>
                {
                   // index + 1 <= star keeps any array entries beyond the star count hidden.
                   _star2[index].SetActive(index + 1 <= star);
                });
            }
        }
        else if (star == 3)
        {
            for (int i = 0; i < _star3.Length; i++)
            {
                int index = i;
                Sequence sequence = DOTween.Sequence();
                sequence.InsertCallback(index * (2.0f / star), () =>
                {
                    _star3[index].SetActive(index + 1 <= star);
                });
            }
        }
    }
}
