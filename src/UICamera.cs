/*
 * Keeps one camera object alive across scene loads: any later copy destroys itself in Awake, and
 * OnGUI forwards each GUI call to PMT.
 */
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static UICamera instance;

    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void DestroyMe()
    {
        DestroyImmediate(gameObject, true);
    }

    public void OnGUI()
    {
        PMT.OnGUI();
    }
}
