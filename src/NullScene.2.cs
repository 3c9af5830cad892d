using UnityEngine;

/// <summary>
/// Has no behaviour; Start does nothing.
/// </summary>
public class NullScene : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
       
    }
}
