using UnityEngine;

// 부모의 로테이션과 무관하게 고정하기 위한 컴포넌트
public class RotateLock : MonoBehaviour
{
    Transform _transform;

    void Awake()
    {
        // Cached once so Update avoids the transform lookup each frame.
        _transform = transform;
    }

    void Update()
    {
        // Resets the world rotation every frame, cancelling any rotation inherited from parents.
        _transform.rotation = Quaternion.Euler(0, 0, 0);
    }
}
