/*
 * Awake stores this component in the shared instance field.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class CVS_Common : MonoBehaviour
{    
    private void Awake() {
        instance = this;
    }
}
