using UnityEngine;
using System.ComponentModel;

/// <summary>
/// 파티클이 끝났을 때 처리를 하도록 만들어줌.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public partial class ParticleObserver : MonoBehaviour
{
    #region New
    private ParticleSystem _particle = null;
    // Set while the particle system is alive, so its end is seen once.
    private bool _doingParticle = false;

    /// <summary>
    /// 파티클이 끝났을 때 오브젝트를 비활성화 시킴
    /// </summary>
    [DefaultValue(false)]
    public bool InactiveOnEnd { get; set; }
    /// <summary>
    /// 파티클이 끝났을 때 오브젝트를 지워버림
    /// </summary>
    [DefaultValue(false)]
    public bool DestroyOnEnd { get; set; }

    void Awake()
    {
        this._particle = this.GetComponent<ParticleSystem>();
    }

    void LateUpdate()
    {
        // Arms only once the system has been seen alive, so an object that never played is not
        // hidden or destroyed.
        if( null != this._particle && this._particle.IsAlive() && !this._doingParticle )
            this._doingParticle = true;
        if( null != this._particle && !this._particle.IsAlive() && this._doingParticle )
        {
            this._doingParticle = false;
            // Destroy takes precedence when both flags are set.
            if( this.DestroyOnEnd )
                Destroy(this.gameObject);
            else if( this.InactiveOnEnd )
                this.gameObject.SetActive(false);
        }
    }
    #endregion
}
