/*
 * Keeps a single instance alive across scene loads, and Awake destroys any later duplicate at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UICamera : MonoBehaviour
{
    void Awake()
    {
        if ( instance )
        {
            DestroyImmediate( this.gameObject );
            return;
        }

        instance = this;
        DontDestroyOnLoad( this.gameObject );
    }

    public void DestroyMe()
    {
        DestroyImmediate( this.gameObject, true );
    }
}
