/*
 * Each Awake points the static instance at the newest component.
 */
using UnityEngine;


public class CVS_Common : MonoBehaviour
{
    public static CVS_Common instance;

    private void Awake()
    {
        instance = this;
    }

}
