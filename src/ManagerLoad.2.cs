using UnityEngine;

public partial class ManagerLoad : MonoBehaviour
{
    /// <summary>
    /// Only the first loader survives. Later copies destroy themselves before the loop, so the
    /// managers are created once and never duplicated across scene loads.
    /// </summary>
    void Awake()
    {
        if( instance ) //이미 만들어 졌으니 자기 자신을 파괴해요
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this; //만들어 지기 시작했다는 표시 입니다
        DontDestroyOnLoad(gameObject); //이녀석은 파괴하지 마세요

        // 최초 1회만 실행
        for (int i = 0; i < _managerPrefab.Length; i++)
        {
            GameObject obj = Instantiate(_managerPrefab[i]);
            // Parenting under this persistent object keeps each manager alive across scene loads.
            obj.transform.SetParent(this.transform);
            obj.transform.localPosition = new Vector3(0, 0, 0);
        }
    }

    public void DestroyMe()
    {
        DestroyImmediate(this.gameObject, true);
    }
}
