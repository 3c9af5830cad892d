/*
 * Keeps one UI group alive across scene loads: any later instance destroys itself in Awake, and
 * DestroyMe removes the one kept.
 */
using UnityEngine;

public class UIGroup : MonoBehaviour
{
    public static UIGroup instance;

    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void DestroyMe()
    {
        DestroyImmediate(gameObject, true);
    }
}
