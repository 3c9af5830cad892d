using UnityEngine;

public partial class CMDontDestroyOnLoad : MonoBehaviour
{
    public static CMDontDestroyOnLoad instance;

    void Awake()
    {
        // Keeps only the first copy. Any later copy is destroyed at once while instance is set.
        if( instance ) //이미 만들어 졌으니 자기 자신을 파괴해요
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject); //이녀석은 파괴하지 마세요
    }
}
