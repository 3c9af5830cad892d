using UnityEngine;

public partial class RotateLock : MonoBehaviour
{
    void Awake()
    {
        _transform = transform;
    }
    // Update is called once per frame
    void Update()
    {
        // Resets the world rotation every frame, so a rotating parent never tilts this object.
        _transform.rotation = Quaternion.Euler(0, 0, 0);
    }
}
