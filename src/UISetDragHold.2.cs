/*
 * Sets the EventSystem drag threshold from a physical distance: centimetres times the screen dpi,
 * divided by inchToCm, gives pixels, truncated to an int.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public partial class UISetDragHold : MonoBehaviour
{
	private void Awake()
	{
		UISetDragHold.instance = this;
		this.SetDragThreshold(this.dragThresholdCM);
	}

	public void SetDragThreshold(float dragCM)
	{
		if (this.eventSystem != null)
		{
			this.eventSystem.pixelDragThreshold = (int)(dragCM * Screen.dpi / UISetDragHold.inchToCm);
		}
	}
}
