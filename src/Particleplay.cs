/*
 * Restarts the assigned particle system from a cleared state, or logs a warning when none is
 * assigned.
 */
using UnityEngine;

public class ParticlePlay : MonoBehaviour {

  /// <summary>
  /// Particel_instance를 추가합니다.
  /// </summary>
  public ParticleSystem _particle;

  /// <summary>
  /// Particle 플레이
  /// </summary>
  public void playPtcl()
  {
    if (_particle != null)
    {
      _particle.Stop();
      _particle.Clear();
      _particle.Play();
    }
    else
    {
      Debug.LogWarning(" ___ there isn't particlesystem __ ");
    }
  }
}
