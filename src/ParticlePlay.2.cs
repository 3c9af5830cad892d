/*
 * Restarts the assigned particle system from an empty state, or logs a warning when none is
 * assigned.
 */
using UnityEngine;
public partial class ParticlePlay : MonoBehaviour
{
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
