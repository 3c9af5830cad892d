/*
 * Exposes the Text field that shows a tutorial alert's description.
 */
using UnityEngine;
using UnityEngine.UI;



public class UITutorialAlert : MonoBehaviour
{
	public Text TxtDescription;
}
