/*
 * Keeps one UIGroup alive across scene loads and immediately destroys any later copy.
 */
using UnityEngine;
public partial class UIGroup : MonoBehaviour
{
    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject);            
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    public void DestroyMe()
    {
        DestroyImmediate(this.gameObject, true);
    }
}
