/*
 * Zeroing the trail time before restoring 0.4 clears old trail points each time the object is
 * re-enabled.
 */
using UnityEngine;

public partial class TrailReset : MonoBehaviour
{
	private void OnEnable()
	{
		_trail.time = 0;
		_trail.time = 0.4f;
	}
}
