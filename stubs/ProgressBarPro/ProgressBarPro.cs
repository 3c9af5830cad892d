// Stand-in for Progress Bar Pro (the Asset Store progress bar component, global MonoBehaviour), as
// MNNetwork.cs uses it: Value, the filled fraction, kept between 0 and 1. No rendering here, so
// there is no bar to draw.
using UnityEngine;

public class ProgressBarPro : MonoBehaviour
{
    [SerializeField]
    private float m_value;

    public float Value
    {
        get { return m_value; }
        set { m_value = Mathf.Clamp01(value); }
    }
}
