/*
 * Controls the visual layers of a reward item by rank. Reset hides every frame, particle and glow,
 * ShowFrame and ShowParticle light the single entry for a 1-based rank, and ShowGlow lights all
 * glows from rank 4 up. PushObj returns the object to the shared pool under _name.
 */
using UnityEngine;
using DG.Tweening;

public class RewardItemFX : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _frames;
    [SerializeField]
    private GameObject[] _particles;
    [SerializeField]
    private GameObject[] _glowes;

    [SerializeField]
    private string _name;

    public void Reset()
    {
        for (var i = 0; i < _frames.Length; i++)
        {
            if (null != _frames[i])
            {
                _frames[i].SetActive(false);
            }
        }

        for (var i = 0; i < _particles.Length; i++)
        {
            if (null != _particles[i])
            {
                _particles[i].SetActive(false);
            }
        }

        for (var i = 0; i < _glowes.Length; i++)
        {
            if (null != _glowes[i])
            {
                _glowes[i].SetActive(false);
            }
        }
    }

    public void ShowFrame(int rank)
    {
        // Rank is 1-based, so rank 3 uses index 2; null slots are skipped.
        if (null != _frames[rank - 1])
        {
            _frames[rank -1].SetActive(true);
        }
    }

    public void ShowParticle(int rank)
    {
        if (null != _particles[rank - 1])
        {
            _particles[rank - 1].SetActive(true);
        }
    }

    public void ShowGlow(int rank)
    {
        // Ranks below 4 get no glow; rank 4 and above light every glow slot rather than one per
        // rank.
        if (rank < 4)
        return;

        for (var i = 0; i < _glowes.Length; i++)
        {
            if (null != _glowes[i])
            {
                _glowes[i].SetActive(true);
            }
        }
    }

    public void PushObj()
    {
        // Cancels a pending delayed PushObj so a manual call does not lead to a second push later.
        if (IsInvoking("PushObj"))
        {
            CancelInvoke("PushObj");
        }

        MNObjectPool.Instance.PushToPool(_name, this.gameObject, null);
    }
}
